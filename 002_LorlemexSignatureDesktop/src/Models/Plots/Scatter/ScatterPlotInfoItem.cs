/*
 * Carries one sample's scatter-plot inputs: its RunUnitId and WellIndex, name and type, IncCtrl
 * and DetCtrl deviations from the median with their above-threshold flags, a NaN display value,
 * and fail and warn flags. All values come from the primary constructor and are exposed as
 * get-only properties, so an item cannot change once built.
 */
namespace Lorlemex.Signature.Desktop.Models.Plots.Scatter;

using Lorlemex.Signature.Common;

public class ScatterPlotInfoItem(
    RunUnitId runUnitId,
    WellIndex wellIndex,
    string sampleName,
    string sampleType,
    double incCtrlDevFromMedian,
    double detCtrlDevFromMedian,
    bool incCtrlDevAboveThreshold,
    bool detCtrlDevAboveThreshold,
    double naNValuesToDisplay,
    bool hasFail,
    bool hasWarn
)
{
    public RunUnitId RunUnitId { get; } = runUnitId;
    public WellIndex WellIndex { get; } = wellIndex;
    public string SampleName { get; } = sampleName;
    public string SampleType { get; } = sampleType;
    public double IncCtrlDevFromMedian { get; } = incCtrlDevFromMedian;
    public double DetCtrlDevFromMedian { get; } = detCtrlDevFromMedian;
    public bool IncCtrlDevAboveThreshold { get; } = incCtrlDevAboveThreshold;
    public bool DetCtrlDevAboveThreshold { get; } = detCtrlDevAboveThreshold;
    public double NaNValuesToDisplay { get; } = naNValuesToDisplay;
    public bool HasFail { get; } = hasFail;
    public bool HasWarn { get; } = hasWarn;
}
