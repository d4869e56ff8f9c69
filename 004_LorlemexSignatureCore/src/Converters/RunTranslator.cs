/*
 * Converts a plate and its samples and data points into run view models. GetRunVmFromLorlemex
 * builds the run model and works out replicate lists by comparing sample IDs with the project's
 * other plates of the same panel. It maps each sample, and its data points when asked, through the
 * private helpers. Well annotations come from the project's plate layout whose plate ID matches.
 */
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Common.domain.legacy;
using Lorlemex.Signature.DataImport;

namespace Lorlemex.Signature.Core.Converters;

public static class RunTranslator
{
    private static SampleVM GetSampleVmFromLorlemex(this Sample sample, PlateLayout plateLayout, bool includeDatapoints)
    {

        var vm = new SampleVM
        {
            SampleId = sample.SampleId,
            SampleType = sample.Type,
            Failed = sample.Failed,
            Warned = sample.Warned,
            PlateColumn = sample.WellIndex.Column,
            PlateRow = sample.WellIndex.Row,
            PlateWell = sample.WellIndex.WellId
        };

        // Data points are mapped only when requested and the collection is non-null. They are
        // ordered by assay index so the view-model list follows assay order.
        if (includeDatapoints && sample.GetAllDataPoints(false) != null)
        {
            foreach (var dp in sample.GetAllDataPoints(false).OrderBy(x => x.Assay.Index))
            {
                var dpVm = dp.GetDataPointVmFromLorlemex();
                vm.DataPoints.Add(dpVm);
            }
        }

        // A null layout, or a layout without this sample's well, leaves Annotations unset.
        var well = plateLayout?.Wells.FirstOrDefault(x => x.WellIndex == sample.WellIndex);
        if (well is not null)
        {
            vm.Annotations = well.SampleAnnotations;
        }
        return vm;
    }

    private static DataPointVM GetDataPointVmFromLorlemex(this DataPoint dp)
    {
        var vm = new DataPointVM();

        if (dp.Assay is not null)
        {
            // Example: assay index 0 becomes 1. Without an assay, AssayIndex keeps its default
            // value.
            vm.AssayIndex = dp.Assay.Index + 1;  // +1 Make assayIndex a 1-based index (V1.X was 1-based)
        }

        // A data point flagged with QcDataPointValue999 reports NaN instead of its raw Ct. Any
        // other flags pass CtRaw through unchanged.
        vm.CtValue = dp.DataPointQcFail.HasFlag(DataPointQcFail.QcDataPointValue999) ? double.NaN : dp.CtRaw;  // V1.X would set Ct to NaN for DataPointQcFail.QcDataPointValue999
        vm.NpxValue = dp.NpxValue;
        vm.LinearNpxValue = dp.LinearNpxValue;
        vm.QuantifiedValue = dp.QuantifiedValue;
        return vm;
    }

    public static RunVM GetRunVmFromLorlemex(this Plate plate, Project project, bool includeDatapoints)
    {
        var vm = new RunVM
        {
            Guid = plate.Id.Value,
            PlateId = plate.PlateId,
            RerunOf = plate.RerunOf.Value,
            PanelLotID = plate.PanelLotId,
            ChipBarcode = plate.ChipBarcode,
            PanelId = plate.PanelId,
            UserExcluded = plate.UserExcluded,
            UserExcludedReason = plate.UserExcludedReason,
            ChipRun = plate.GetChipRunVMFromLorlemex(),
            QcReviewComplete = plate.QcReviewComplete,
            QcReviewCompletedBy = plate.QcReviewCompletedBy,
            QCResult = plate.GetQcResultVmFromLorleMex(),
            ReviewComments = plate.ReviewComments
        };
        
        // ReSharper disable once PossibleMultipleEnumeration
        var samplesOnOtherPlates = project.Plates.Where(x =>
            x.Id != plate.Id && x.PanelId == plate.PanelId).SelectMany(x => x.Samples).Where(x => x.Type == SampleType.Sample).Select(x => x.SampleId).Distinct();

        // Cross-plate replicates are the sample-type IDs on this plate that also occur on another
        // plate of the same panel, and Intersect yields each ID once. Example: IDs A and B here,
        // with B and C elsewhere, give [B].
        vm.CrossPlateReplicates = plate.Samples.Where(x => x.Type == SampleType.Sample).Select(x => x.SampleId).Intersect(samplesOnOtherPlates).ToList();
        // Within-plate replicates are the sample IDs found in more than one well of this plate.
        // Controls are left out of both replicate lists.
        vm.SamplePlateReplicates = plate.Samples.Where(x => x.Type == SampleType.Sample).GroupBy(x => x.SampleId).Where(x => x.Count() > 1).Select(x => x.Key).ToList();

        vm.Lod = plate.Lod;
        var plateAnnotations = project.PlateLayouts.FirstOrDefault(x => x.PlateId == plate.PlateId);
        // Samples are added row by row, and by column within each row.
        foreach (var sample in plate.Samples.OrderBy(x => x.WellIndex.Row).ThenBy(x => x.WellIndex.Column))
        {
            vm.Samples.Add(sample.GetSampleVmFromLorlemex(plateAnnotations, includeDatapoints));
        }

        vm.HasAmplificationData = false;

        return vm;
    }

    /// <summary>
    /// Rekeys both control median-deviation maps from sample objects to their sample IDs.
    /// </summary>
    private static QCResultVM GetQcResultVmFromLorleMex(this Plate plate)
    {
        var vm = new QCResultVM();
        foreach (var (k, v) in plate.QcResult.IncCtrlMedianDeviation)
        {
            var sample = k;
            double median = v;
            vm.IncCtrlMedianDeviation.Add(sample.SampleId, median);
        }
        foreach (var (k, v) in plate.QcResult.DetCtrlMedianDeviation)
        {
            var sample = k;
            double median = v;
            vm.DetCtrlMedianDeviation.Add(sample.SampleId, median);
        }

        return vm;
    }

}
