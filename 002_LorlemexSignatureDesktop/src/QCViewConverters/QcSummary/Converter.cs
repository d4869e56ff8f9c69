/*
 * Recomputes metrics for every plate of the current project on a worker thread, then builds one QC
 * summary row per plate, ordered by panel name and then by sort order helper. Each row combines
 * plate fields, the panel the project has selected for that plate, and the metrics stored in
 * project.PlateMetrics under the plate's Id. Because the rows read those metrics, the metrics
 * update must finish before the rows are built. Counts are shown as "x/y" strings with matching
 * fractions, and run QC status flags mark which median absolute deviation values failed.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models.QcSummary;
using static Lorlemex.Signature.Common.domain.enumerations.RunQcWarn;

namespace Lorlemex.Signature.Desktop.QCViewConverters.QcSummary;

public static class Converter
{
    /// <summary>
    /// instanceId is copied unchanged into every row. The returned sequence is a lazy LINQ query,
    /// so rows are built each time the caller enumerates it, not when the await completes.
    /// </summary>
    public static async Task<IEnumerable<QcSummaryTableModel>> ToQcSummaryTable(this ProjectManager manager, Guid? instanceId)
    {
        var project = manager.CurrentProject as Project;
        // The plate list is built once so that the metrics pass and the row projection work on the
        // same plates.
        var plates = project.GetPlates(PlateFilter.All).ToList();
        // Awaiting here ensures every plate has an entry in project.PlateMetrics before the
        // projection looks it up by Id. Plates are processed one after another inside a single
        // Task.
        await Task.Run(() => { plates.ForEach(p => Metrics.UpdatePlateMetrics(project, p)); });

        // Sample counts include only SampleType.Sample, so 3 warned out of 40 such samples gives
        // "3/40" and 0.075. With no such samples, the double division gives NaN. Assay numerators
        // test every panel assay, using Na when the QC dictionary has no entry for it. Assay
        // denominators exclude internal controls. Control ranges are looked up by the LorlemexId
        // of the panel's control assays, and each lookup needs that key in the plate's metrics.
        return plates
            .OrderBy(p => p.PanelName)
            .ThenBy(p => p.SortOrderHelper)
            .Select(p => new { Plate = p, Panel = project.GetSelectedPanel(p.PanelId), PlateMetrics = project.PlateMetrics[p.Id] })
            .Select(
                val => new QcSummaryTableModel(manager, val.Plate.QcReviewComplete, val.Plate.UserExcluded, false)
                {
                    InstanceId = instanceId,
                    PlateName = val.Plate.RunName,
                    PlateId = val.Plate.PlateId,
                    RunUnitId = val.Plate.Id,
                    PanelName = val.Panel.Name,
                    UserExcluded = val.Plate.UserExcluded,
                    PanelVersion = project.SelectedPanels[val.Panel.PanelId].ToString(),
                    Instrument = val.Plate.InstrumentName,
                    ChipBarcode = val.Plate.ChipBarcode,
                    FilePath = val.Plate.FluidigmFile,
                    RunDate = val.Plate.RunDate,
                    Notes = val.Plate.ReviewComments,
                    WarnedSamples = $"{val.Plate.Samples.Count(s => s.Warned && s.Type == SampleType.Sample)}/{val.Plate.Samples.Count(s => s.Type == SampleType.Sample)}",
                    WarnedSamplesFraction = (double)val.Plate.Samples.Count(s => s.Warned && s.Type == SampleType.Sample) /
                                            val.Plate.Samples.Count(s => s.Type == SampleType.Sample),
                    FailedSamples = $"{val.Plate.Samples.Count(s => s.Failed && s.Type == SampleType.Sample)}/{val.Plate.Samples.Count(s => s.Type == SampleType.Sample)}",
                    FailedSamplesFraction = (double)val.Plate.Samples.Count(s => s.Failed && s.Type == SampleType.Sample) /
                                            val.Plate.Samples.Count(s => s.Type == SampleType.Sample),
                    WarnedAssays = $"{val.Panel.Assays.Count(a => val.Plate.QcResult.AssayQcWarn.GetValueOrDefault(a.LorlemexId, AssayQcWarn.Na) > AssayQcWarn.Pass)}/{val.Panel.Assays.Count(a => !a.InternalControl)}",
                    WarnedAssaysFraction =
                        (double)val.Panel.Assays.Count(a =>
                            val.Plate.QcResult.AssayQcWarn.GetValueOrDefault(a.LorlemexId, AssayQcWarn.Na) > AssayQcWarn.Pass) /
                        val.Panel.Assays.Count(a => !a.InternalControl),
                    FailedAssays = $"{val.Panel.Assays.Count(a => val.Plate.QcResult.AssayQcFail.GetValueOrDefault(a.LorlemexId, AssayQcFail.Na) > AssayQcFail.Pass)}/{val.Panel.Assays.Count(a => !a.InternalControl)}",
                    FailedAssaysFraction =
                        (double)val.Panel.Assays.Count(a =>
                            val.Plate.QcResult.AssayQcFail.GetValueOrDefault(a.LorlemexId, AssayQcFail.Na) > AssayQcFail.Pass) /
                        val.Panel.Assays.Count(a => !a.InternalControl),
                    ExtCtrlRange = val.PlateMetrics.InternalControlCtRanges[val.Panel.ExtCtrl().LorlemexId].CtRange.ToDisplayValue(),
                    IncCtrlMadControlSamples = val.Plate.QcResult.IncCtrlMedianAbsoluteDeviationControlSamples.ToDisplayValue(),
                    IncCtrlMadControlSamplesFailed = val.Plate.QcResult.RunQcStatus.HasFlag(QcRunMadIncCtrlStrip),
                    IncCtrlMadCustomerSamples = val.Plate.QcResult.IncCtrlMedianAbsoluteDeviationCustomerSamples.ToDisplayValue(),
                    IncCtrlMadCustomerSamplesFailed = val.Plate.QcResult.RunQcStatus.HasFlag(QcRunMadIncSamples),
                    DetCtrlMadControlSamples = val.Plate.QcResult.DetCtrlMedianAbsoluteDeviationControlSamples.ToDisplayValue(),
                    DetCtrlMadControlSamplesFailed = val.Plate.QcResult.RunQcStatus.HasFlag(QcRunMadDetCtrlStrip),
                    DetCtrlMadCustomerSamples = val.Plate.QcResult.DetCtrlMedianAbsoluteDeviationCustomerSamples.ToDisplayValue(),
                    DetCtrlMadCustomerSamplesFailed = val.Plate.QcResult.RunQcStatus.HasFlag(QcRunMadDetSamples),
                    IncCtrlRange = val.PlateMetrics.InternalControlCtRanges[val.Panel.IncCtrl().LorlemexId].CtRange.ToDisplayValue(),
                    DetCtrlRange = val.PlateMetrics.InternalControlCtRanges[val.Panel.DetCtrl().LorlemexId].CtRange.ToDisplayValue()
                });
    }
}
