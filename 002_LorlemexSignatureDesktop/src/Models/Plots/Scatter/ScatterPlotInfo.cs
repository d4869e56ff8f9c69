/*
 * Turns per-sample IncCtrl and DetCtrl deviations from the median into parallel value lists for a
 * scatter plot, with one list per point category and control. Every list has one entry for each
 * item in SampleScatterItems, in the same order, and holds NaN where a sample is not in that
 * category, so indexes line up with SampleNames. Each property builds a new list on every read.
 */
namespace Lorlemex.Signature.Desktop.Models.Plots.Scatter;

public class ScatterPlotInfo(List<ScatterPlotInfoItem> sampleScatterItems, int numCustomerSamples)
{
    public readonly int NumCustomerSamples = numCustomerSamples;

    public readonly List<ScatterPlotInfoItem> SampleScatterItems = sampleScatterItems;

    /// <summary>
    /// A sample passes for a control when its above-threshold flag is false; its deviation is then
    /// kept unchanged.
    /// </summary>
    public List<double> PassedIncCtrlValues =>
        [.. SampleScatterItems.Select(s => s.IncCtrlDevAboveThreshold ? double.NaN : s.IncCtrlDevFromMedian)];

    public List<double> PassedDetCtrlValues =>
        [.. SampleScatterItems.Select(s => s.DetCtrlDevAboveThreshold ? double.NaN : s.DetCtrlDevFromMedian)];

    /// <summary>
    /// Flagged samples are kept only when strictly between -1 and 1: flagged 0.4 stays 0.4, while
    /// flagged 1.6 becomes NaN here.
    /// </summary>
    public List<double> WarnedIncCtrlDisplayValues =>
        [
            .. SampleScatterItems
                .Select(s => s.IncCtrlDevAboveThreshold ? s.IncCtrlDevFromMedian : double.NaN)
                .Select(v => v is < 1 and > -1 ? v : double.NaN)
        ];

    public List<double> WarnedDetCtrlDisplayValues =>
        [
            .. SampleScatterItems
                .Select(s => s.DetCtrlDevAboveThreshold ? s.DetCtrlDevFromMedian : double.NaN)
                .Select(v => v is < 1 and > -1 ? v : double.NaN)
        ];

    public List<double> PositiveOutlierIncCtrlDisplayValues =>
        GetPositiveOutlierDisplayValues([.. SampleScatterItems.Select(s => s.IncCtrlDevFromMedian)]);

    public List<double> NegativeOutlierIncCtrlDisplayValues =>
        GetNegativeOutlierDisplayValues([.. SampleScatterItems.Select(s => s.IncCtrlDevFromMedian)]);

    public List<double> PositiveOutlierDetCtrlDisplayValues =>
        GetPositiveOutlierDisplayValues([.. SampleScatterItems.Select(s => s.DetCtrlDevFromMedian)]);
    public List<double> NegativeOutlierDetCtrlDisplayValues =>
        GetNegativeOutlierDisplayValues([.. SampleScatterItems.Select(s => s.DetCtrlDevFromMedian)]);

    /// <summary>
    /// Values beyond ±1 are pinned just outside the range, so 1.6 and 25 both become 1.01; the
    /// threshold flag is not checked, so any value above 1 lands here.
    /// </summary>
    private static List<double> GetPositiveOutlierDisplayValues(IEnumerable<double> values) =>
        [.. values.Select(d => d > 1 ? 1.01 : double.NaN)];

    private static List<double> GetNegativeOutlierDisplayValues(IEnumerable<double> values) =>
        [.. values.Select(d => d < -1 ? -1.01 : double.NaN)];

    public List<double> NaNValuesToDisplay =>
        [
            .. SampleScatterItems.Select(
                s => s.NaNValuesToDisplay
            )
        ];

    public List<string> SampleNames =>
        [.. SampleScatterItems.Select(s => s.SampleName)];
}
