/*
 * Pages of the main window's QC views; IMessageHub.ChangePage takes one to switch the shown page.
 */
namespace Lorlemex.Signature.Desktop.Enums;

public enum QcViews
{
    Overview,
    PlateAndPanelMetrics,
    PlateDetails,
    PlateVariation,
    PlateLayout,
    HeatMap,
    QcSummary,
    SampleQc,
    PlateData,
    Detectability,
    Workspace,
    AmpCurves,
    History,
    AboutView,
}
