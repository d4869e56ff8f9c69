/*
 * Backs a sample scatter plot with a tooltip model that starts with placeholder dashes and is
 * rebuilt from the scatter item at a given x position. A status link appears for failed or warned
 * samples. ShowSampleQcStatusOverlay sends a message to open the sample QC status overlay for the
 * tooltip's run unit and well.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models.Plots.Scatter;
using Lorlemex.Signature.Desktop.Models.SampleQc;
using System.Globalization;
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class SamplePlotViewModel : ViewModelBase
{
    public readonly ScatterPlotInfo SampleScatterPlotInfo;

    [ObservableProperty]
    private SamplePlotTooltipInfoModel _tooltipInfo;

    public SamplePlotViewModel(ScatterPlotInfo data): base()
    {
        SampleScatterPlotInfo = data;

        InitTooltipInfo();
    }

    private void InitTooltipInfo()
    {
        // RunUnitId and WellIndex keep their defaults until SetTooltipInfo picks an item, and
        // those defaults are what the overlay message would carry.
        TooltipInfo = new SamplePlotTooltipInfoModel()
        {
            SampleId = "-",
            SampleType = "-",
            IncCtrlValue = "-",
            DetCtrlValue = "-",
            SampleQcStatus = "",
            ShowSampleQcStatusLink = false
        };
    }

    public void SetTooltipInfo(int xCoordinate)
    {
        // An empty item list leaves the current tooltip unchanged. Otherwise xCoordinate is used
        // directly as the list index, so it must lie between 0 and Count minus 1.
        if (SampleScatterPlotInfo.SampleScatterItems.Count == 0)
        {
            return;
        }

        var item = SampleScatterPlotInfo.SampleScatterItems[xCoordinate];

        // Deviations are formatted with five decimals in the invariant culture, so 0.5 becomes
        // 0.50000 on any locale. Fail takes precedence: HasFail and HasWarn both true give
        // "Failed. ", and only when neither is set does the status read "Pass".
        TooltipInfo = new SamplePlotTooltipInfoModel
        {
            RunUnitId = item.RunUnitId,
            WellIndex = item.WellIndex,
            SampleId = item.SampleName,
            SampleType = item.SampleType,
            IncCtrlValue = item.IncCtrlDevFromMedian.ToString("0.00000", CultureInfo.InvariantCulture),
            DetCtrlValue = item.DetCtrlDevFromMedian.ToString("0.00000", CultureInfo.InvariantCulture),
            SampleQcStatus = item.HasFail ? "Failed. " : item.HasWarn ? "Warned. " : "Pass",
            ShowSampleQcStatusLink = (item.HasFail || item.HasWarn)
        };
    }

    public void ShowSampleQcStatusOverlay()
    {
        WeakReferenceMessenger.Default.Send(
            new ToggleOverlayMessage(
                OverlayView.SampleQcStatus,
                new SampleQcStatusReasonIdentifier()
                {
                    RunUnitId = TooltipInfo.RunUnitId,
                    WellIndex = TooltipInfo.WellIndex
                }
            )
        );
    }
}
