/*
 * Extension methods that copy plate-level and panel-level metrics into a RecordDto for export.
 * Every value the metrics lack, such as an absent internal-control assay, a missing range entry,
 * or a sample control type missing from a CV dictionary, is written as NaN rather than 0. ANOVA
 * fields take each result's AssayCount, and the total-column fields take TotalAssays from the
 * column NPX result.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.DataModel;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Core.Export;

public static class ExportConverters
{
    /// <summary>
    /// The panel decides which assay ids are looked up as internal controls; a null assay from any
    /// of these lookups maps to NaN, and metrics.InternalControlCtRanges must be non-null.
    /// </summary>
    public static void PlateMetricConverter(this RecordDto record, PlateMetrics metrics, Lorlemex.Signature.Common.domain.DataModel.Panel panel)
    {
        // Plate level memoized Internal Control calculations
        record.ExtensionCtrlCtRange = MapperInternalControlCtRange(panel.ExtCtrl(), metrics);
        record.DetectionCtrlCtRange = MapperInternalControlCtRange(panel.DetCtrl(), metrics);
        record.IncubationCtrlCtRange = MapperInternalControlCtRange(panel.IncCtrl(), metrics);
        record.IncubationCtrl2CtRange = MapperInternalControlCtRange(panel.IncCtrl2OrDefault(), metrics);

        // Sample Control intra CV
        record.AverageIntraCvSc1Plate = metrics.AverageIntraCv.GetValueOrDefault(SampleControlType.SampleControl1, double.NaN);
        record.AverageIntraCvSc2Plate = metrics.AverageIntraCv.GetValueOrDefault(SampleControlType.SampleControl2, double.NaN);
        record.AverageIntraCvSc3Plate = metrics.AverageIntraCv.GetValueOrDefault(SampleControlType.SampleControl3, double.NaN);
        record.AverageIntraCvSc4Plate = metrics.AverageIntraCv.GetValueOrDefault(SampleControlType.SampleControl4, double.NaN);

        // Anova
        record.AnovaFlaggedColCt = metrics.ColumnAnovaCt.AssayCount;
        record.AnovaFlaggedColNpx = metrics.ColumnAnovaNpx.AssayCount;
        record.AnovaFlaggedRowCt = metrics.RowAnovaCt.AssayCount;
        record.AnovaFlaggedRowNpx = metrics.RowAnovaNpx.AssayCount;
        // Only the column NPX result supplies a total; no separate totals are written for rows or
        // Ct.
        record.AnovaTotalColNpx = metrics.ColumnAnovaNpx.TotalAssays;
    }

    /// <summary>
    /// Panel-level counterpart of PlateMetricConverter, adding the plate-axis ANOVA counts and
    /// inter CV averages that a single plate does not carry.
    /// </summary>
    public static void PanelMetricConverter(this RecordDto record, PanelMetrics metrics)
    {
        // Sample control INTER
        record.AverageInterCvSc1 = MapperInterCv(metrics, SampleControlType.SampleControl1);
        record.AverageInterCvSc2 = MapperInterCv(metrics, SampleControlType.SampleControl2);
        record.AverageInterCvSc3 = MapperInterCv(metrics, SampleControlType.SampleControl3);
        record.AverageInterCvSc4 = MapperInterCv(metrics, SampleControlType.SampleControl4);

        // Sample control INTRA per project
        record.AverageIntraCvSc1Panel = MapperPanelIntraCv(metrics, SampleControlType.SampleControl1);
        record.AverageIntraCvSc2Panel = MapperPanelIntraCv(metrics, SampleControlType.SampleControl2);
        record.AverageIntraCvSc3Panel = MapperPanelIntraCv(metrics, SampleControlType.SampleControl3);
        record.AverageIntraCvSc4Panel = MapperPanelIntraCv(metrics, SampleControlType.SampleControl4);

        // Anova
        record.AnovaFlaggedColCtProject = metrics.ColumnAnovaCt.AssayCount;
        record.AnovaFlaggedRowCtProject = metrics.RowAnovaCt.AssayCount;
        record.AnovaFlaggedPlateCtProject = metrics.PlateAnovaCt.AssayCount;
        record.AnovaFlaggedColNpxProject = metrics.ColumnAnovaNpx.AssayCount;
        record.AnovaFlaggedRowNpxProject = metrics.RowAnovaNpx.AssayCount;
        record.AnovaFlaggedPlateNpxProject = metrics.PlateAnovaNpx.AssayCount;
        record.AnovaTotalColNpxProject = metrics.ColumnAnovaNpx.TotalAssays;
    }

    /// <summary>
    /// Two-step lookup: a null assay, or an assay id with no InternalControlRange entry, both give
    /// NaN; a found entry can still yield NaN when its plate had no non-NaN Ipc CtCap values. E.g.
    /// an entry holding CtRange 1.8 returns 1.8.
    /// </summary>
    private static double MapperInternalControlCtRange(Lorlemex.Signature.Common.domain.DataModel.Assay? assay, PlateMetrics metrics)
    {
        if (assay == null)
        {
            return double.NaN;
        }

        return metrics.InternalControlCtRanges.TryGetValue(assay.LorlemexId, out var x) ? x.CtRange : double.NaN;
    }

    /// <summary>
    /// Returns the stored AverageInterCv value for the control type, or NaN when it has no entry.
    /// </summary>
    private static double MapperInterCv(PanelMetrics panelMetrics, SampleControlType scType)
    {
        return panelMetrics.AverageInterCv.GetValueOrDefault(scType, double.NaN);
    }

    /// <summary>
    /// Same lookup as MapperInterCv, but over AverageIntraCv.
    /// </summary>
    private static double MapperPanelIntraCv(PanelMetrics panelMetrics, SampleControlType scType)
    {
        return panelMetrics.AverageIntraCv.GetValueOrDefault(scType, double.NaN);
    }
}
