/*
 * Which view is shown over the main window by the overlay view switcher.
 */
namespace Lorlemex.Signature.Desktop.Messages;

public enum OverlayView
{
    None,
    EmptyOverlay,
    ProgressBar,
    ProgressBarIndeterminate,
    ImportRunData,
    SetProjectVersion,
    AnalysisReportInput,
    SampleQcStatus,
}
