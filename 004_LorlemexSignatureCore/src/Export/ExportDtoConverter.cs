/*
 * Flattens a project into one export record per data point of every included plate, sample and
 * assay. The constructor first recomputes project metrics over the used panels and included
 * plates, then converts; that order matters because the conversion looks up plate and panel
 * metrics by key and would throw on stale or missing entries. Each record mixes raw and normalized
 * values, limits of detection and quantification, missing frequencies and QC results, and the
 * private mappers turn enums and nullable flags into export strings. Missing per-assay or
 * per-sample values are written as NaN rather than failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core.DataModel;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Core.Export;

/// <summary>
/// Converts the domain data structure, Project, to a flat Dto data structure meant for exporting. Only plates which are CheckedForAnalysis are included. To guarantee a valid Dto, runs Metrics.UpdateProjectMetrics first. 
/// </summary>
public class ExportDtoConverter
{

    /// <summary>
    /// Set once in the constructor and holds the complete flattened result; there is no way to
    /// rebuild it afterwards from this instance.
    /// </summary>
    public RecordList Records { get; }
    
    /// <param name="project">The project to convert. Only plates which are CheckedForAnalysis are included in conversion.</param>
    public ExportDtoConverter(IProject project, string version)
    {
        // The cast throws InvalidCastException if another IProject implementation is passed,
        // because both metric calculation and conversion need the concrete Project members.
        var proj = (Project)project;
        
        // Must run before Convert, which reads proj.PlateMetrics and proj.PanelMetrics by plate
        // and panel key; metrics are computed over the same included-plate filter that Convert
        // iterates.
        Metrics.UpdateProjectMetrics(proj,proj.GetAllUsedPanelsInProject().ToList(), proj.GetPlates(PlateFilter.IncludedPlates).ToList() );
        // version is copied unchanged into every record's SoftwareVersion.
        Records = Convert(proj, proj.PlateMetrics, proj.PanelMetrics, version);
    }
    
    /// <summary>
    /// Nesting is plate, then sample, then data point, so the record count equals the total number
    /// of data points across included plates. For example, 2 plates with 88 samples each and 92
    /// data points per sample give 2 × 88 × 92 = 16192 records.
    /// </summary>
    private static RecordList Convert(Project project, Dictionary<RunUnitId, PlateMetrics> plateMetrics, Dictionary<PanelId, PanelMetrics> panelMetrics, string version)
    {
        var recordList = new RecordList
        {
            Records = new List<RecordDto>()
        };
        
        // Same filter as the metrics update, so every plate here should have an entry in
        // plateMetrics.
        var plates = project.GetPlates(PlateFilter.IncludedPlates);
        
        foreach (var plate in plates)
        {
            // Hoisted per plate because these values are shared by every sample and data point of
            // the plate; the panel metric lookups throw KeyNotFoundException if the plate's panel
            // has no metrics entry.
            var product = project.ProductType;
            var qcResult = plate.QcResult;
            var panel = project.GetSelectedPanel(plate.PanelId);
            // Materialized once per plate so the per-data-point SingleOrDefault search below does
            // not re-enumerate the source.
            var missingFrequencies = panelMetrics[panel.PanelId].MissingFrequencies.ToList();
            var proteinsWithinLoq = panelMetrics[panel.PanelId].ProteinsWithinLoq;
            var proteinsAboveLod = panelMetrics[panel.PanelId].ProteinsAboveLod;
            // Reads project.PanelMetrics directly; in the constructor this is the same dictionary
            // passed in as panelMetrics.
            var nCustomerSamplesValid = project.PanelMetrics[panel.PanelId].NumberOfValidCustomerSamples;
            var nAssaysValid = project.PanelMetrics[panel.PanelId].NumberOfValidAssays;
            foreach (var sample in plate.Samples)
            {
                // Sample QC label comes from qcResult's per-sample dictionaries, while the numeric
                // SampleQcWarn/SampleQcFail fields below come from the sample's own properties.
                var sampleQC = MapperSampleQc(qcResult, sample);
                // Samples without a median deviation entry get NaN instead of throwing.
                var deviationInc = qcResult.IncCtrlMedianDeviation.GetValueOrDefault(sample, double.NaN);
                var deviationDet = qcResult.DetCtrlMedianDeviation.GetValueOrDefault(sample, double.NaN);
                
                foreach (var dp in sample.GetAllDataPoints())
                {
                    
                    // Per-assay plate limits keyed by assay ID; an assay absent from a plate's
                    // limit dictionary exports NaN for that limit.
                    var lod = plate.Lod.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);
                    var lodQuant = plate.LodQuant.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);
                    var lodIpc = plate.LodPcNorm.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);
                    var lqlIpc = plate.LqlPcNormNpx.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);
                    var lqlQuant = plate.LqlQuant.GetValueOrDefault(dp.Assay.LorlemexId, double.NaN);
                    
                    // Null when the panel has no missing-frequency entry for this assay, which
                    // later turns all MissingFreq fields into NaN; SingleOrDefault throws if two
                    // entries share the assay ID.
                    var missingFreqAssay = missingFrequencies.SingleOrDefault(mf => mf.Assay.LorlemexId == dp.Assay.LorlemexId);
                    var assay = (Assay)dp.Assay;
                    // AssayQcWarn and AssayQcFail use the dictionary indexer and so require an
                    // entry for every assay ID, whereas AssayQcStatusHuman falls back to Pass.
                    // IPC-normalized columns are NaN unless the product is Target96.
                    // SampleControlAccuracy, SampleControlCv and PlateControlCv are keyed by
                    // (assay, control type), with NaN for any pair not present.
                    var record = new RecordDto
                    {
                        PlateId = plate.PlateId.Value,
                        SampleId = sample.SampleId.Value,
                        WellId = sample.WellIndex.WellId,
                        ColumnMajorWellIndex = sample.WellIndex.ColumnMajorIndex,
                        Index = sample.WellIndex.Value,
                        SampleType = sample.Type,
                        LorlemexId = assay.LorlemexId.Value,
                        UniProt = assay.UniprotId,
                        Assay = assay.ShortName,
                        AssayType = assay.AssayType,
                        AssayCategory = assay.Category,
                        AssayIndex = dp.Assay.Index,
                        SequenceNumber = assay.Sequence,
                        Panel = panel.Name,
                        PanelVersion = panel.PanelVersion.Value,
                        Product = product,
                        Ct = dp.CtRaw,
                        CtCap = dp.CtCap,
                        dCt = dp.ExtNorm,
                        ddCt = dp.PcNorm,
                        RawDataFlag = MapperQualityResult(
                            dp.QualityResult),
                        Instrument = plate.InstrumentName,
                        RunBarcode = plate.ChipBarcode,
                        RunName = plate.RunName,
                        Npx = dp.NpxValue,
                        PcNormNpx = dp.NpxPcNorm,
                        IntNormNpx = dp.NpxIntNorm,
                        IpcNormalizedNpx = MapperIpcNormNpx(product, dp.NpxPcNorm),
                        LodIpcNormalizedNpx = MapperLodIpcNormNpx(product, lodIpc),
                        SoftwareVersion = version,
                        SoftwareName = "NPX Signature",
                        LodNpx = lod,
                        BelowLod = MapperThreeValuedBool(dp.BelowLod()),
                        Normalization = MapperNormalization(
                            product,
                            project.NormalizationMethod, assay.Bimodal),
                        MissingFreq = missingFreqAssay?.Value ?? double.NaN,
                        CtQc = MapperCtQc(dp.CtQcStatus),
                        SampleQc = sampleQC,
                        AssayQc = MapperAssayQc(qcResult, assay),
                        RunQc = MapperRunQc(qcResult),
                        
                        AccuracySampleControl1 = qcResult.SampleControlAccuracy.GetValueOrDefault((assay, SampleControlType.SampleControl1), double.NaN),
                        AccuracySampleControl2 = qcResult.SampleControlAccuracy.GetValueOrDefault((assay, SampleControlType.SampleControl2), double.NaN),
                        AccuracySampleControl3 = qcResult.SampleControlAccuracy.GetValueOrDefault((assay, SampleControlType.SampleControl3), double.NaN),
                        AccuracySampleControl4 = qcResult.SampleControlAccuracy.GetValueOrDefault((assay, SampleControlType.SampleControl4), double.NaN),
                        CvSampleControl1 = qcResult.SampleControlCv.GetValueOrDefault((assay, SampleControlType.SampleControl1), double.NaN),
                        CvSampleControl2 = qcResult.SampleControlCv.GetValueOrDefault((assay, SampleControlType.SampleControl2), double.NaN),
                        CvSampleControl3 = qcResult.SampleControlCv.GetValueOrDefault((assay, SampleControlType.SampleControl3), double.NaN),
                        CvSampleControl4 = qcResult.SampleControlCv.GetValueOrDefault((assay, SampleControlType.SampleControl4), double.NaN),
                        CvPlateControlA = qcResult.PlateControlCv.GetValueOrDefault((assay, NormalizerType.A), double.NaN),
                        CvPlateControlB = qcResult.PlateControlCv.GetValueOrDefault((assay, NormalizerType.B), double.NaN),
                        CvPlateControlC = qcResult.PlateControlCv.GetValueOrDefault((assay, NormalizerType.C), double.NaN),
                        
                        QcDeviationIncCtrl = deviationInc,
                        QcDeviationDetCtrl = deviationDet,
                        WarnedOrFailedSampleCount = qcResult.WarnedOrFailedSampleCount,
                        WarnedOrFailedAssayCount = qcResult.WarnedOrFailedAssaysCount,
                        DataPointQcFail = (long)dp.DataPointQcFail,
                        AssayQcWarn = (long)qcResult.AssayQcWarn[dp.Assay.LorlemexId],
                        AssayQcFail = (long)qcResult.AssayQcFail[dp.Assay.LorlemexId],
                        RunQcWarn = (long)qcResult.RunQcStatus,
                        SampleQcWarn = (long)sample.SampleQcWarn,
                        SampleQcFail = (long)sample.SampleQcFail,
                        AssayQcStatusHuman = qcResult.AssayQcWarn.GetValueOrDefault(dp.Assay.LorlemexId, AssayQcWarn.Pass).ToString() + qcResult.AssayQcFail.GetValueOrDefault(dp.Assay.LorlemexId, AssayQcFail.Pass).ToString(),
                        RunQcStatusHuman = qcResult.RunQcStatus.ToString(),
                        SampleQcStatusFlagsHuman = MapperSampleQcHuman(sample.SampleQcWarn, sample.SampleQcFail),
                        IncCtrlMadControlSamples = qcResult.IncCtrlMedianAbsoluteDeviationControlSamples,
                        DetCtrlMadControlSamples = qcResult.DetCtrlMedianAbsoluteDeviationControlSamples,
                        IncCtrlMadCustomerSamples = qcResult.IncCtrlMedianAbsoluteDeviationCustomerSamples,
                        DetCtrlMadCustomerSamples = qcResult.DetCtrlMedianAbsoluteDeviationCustomerSamples,
                        NCat0Assays50PCtInLoq = proteinsWithinLoq.Value,
                        NCat0Assays75PCtGtLod = proteinsAboveLod.Value,
                        NCat0AssaysInLoq = proteinsWithinLoq.NumberOfAssays,
                        NCat0AssaysGtLod = proteinsAboveLod.NumberOfAssays,
                        QcMedianDetCtrl = MapperDetMedian(qcResult, sample),
                        QcMedianIncCtrl = MapperIncMedian(qcResult, sample),
                        PanelShortName = panel.ShortName,
                        NCat0AssaysProjectPass = nAssaysValid,
                        NCustomerSamplesProjectPass = nCustomerSamplesValid,
                        QuantifiedValue = dp.QuantifiedValue,
                        AboveUloq = MapperThreeValuedBool(dp.AboveUloq()),
                        Unit = assay.Unit,
                        LqlQuant = lqlQuant,
                        LodQuant = lodQuant,
                        BelowLql = MapperThreeValuedBool(dp.BelowLql()),
                        LloqQuant = assay.QuantifiedLloq,
                        UloqQuant = assay.QuantifiedUloq,
                        LloqNpx = assay.Lloq,
                        UloqNpx = assay.Uloq,
                        LqlPcNormNpx = lqlIpc,
                        MissingFreqNoData = missingFreqAssay?.MissingData ?? double.NaN,
                        MissingFreqOutsideLoq = missingFreqAssay?.OutsideLoq ?? double.NaN,
                        MissingFreqLoqUndefined = missingFreqAssay?.LoqUndefined ?? double.NaN,
                    };
                    
                    // Called after the initializer, so anything these converters write to the
                    // record is applied on top of the values set above; both lookups throw if the
                    // plate or panel has no metrics entry.
                    ExportConverters.PlateMetricConverter(record, plateMetrics[plate.Id], panel);
                    ExportConverters.PanelMetricConverter(record,panelMetrics[panel.PanelId]);
                    
                    recordList.Records.Add(record);
                    
                }

            }
        }
        
        
        return recordList;
    }

    /// <summary>
    /// Null means the comparison could not be made and exports as "NA"; otherwise bool.ToString
    /// gives "True" or "False".
    /// </summary>
    private static string MapperThreeValuedBool(bool? b) => b.HasValue ? b.Value.ToString() : "NA";

    /// <summary>
    /// Every sample type other than SampleType.Sample, i.e. all controls, gets the control-sample
    /// median; only customer samples get the customer-sample median.
    /// </summary>
    private static double MapperDetMedian(QcResult qcResult, Sample sample) => 
        sample.Type != SampleType.Sample ? qcResult.DetCtrlControlSamplesMedian : qcResult.DetCtrlCustomerSamplesMedian;

    private static double MapperIncMedian(QcResult qcResult, Sample sample) => 
        sample.Type != SampleType.Sample ? qcResult.IncCtrlControlSamplesMedian : qcResult.IncCtrlCustomerSamplesMedian;

    /// <summary>
    /// Only Target96 exports this limit; every other product gets NaN.
    /// </summary>
    private static double MapperLodIpcNormNpx(ProductType product, double lodIpc) => 
        product == ProductType.Target96 ? lodIpc : double.NaN;

    /// <summary>
    /// Same Target96-only rule as the LOD column above, so the value and its limit are always both
    /// present or both NaN.
    /// </summary>
    private static double MapperIpcNormNpx(ProductType product, double dpNpxPcNorm) => 
        product == ProductType.Target96 ? dpNpxPcNorm : double.NaN;
    
    /// <summary>
    /// A bimodal assay always overrides the project method with plate-control normalization.
    /// Examples: Target96 with IntensityNormalized but bimodal true gives "IPC Normalized"; a
    /// non-default, non-Target96 product with IntensityNormalized and bimodal false gives
    /// "Intensity Normalized (v.3)".
    /// </summary>
    public static string MapperNormalization(ProductType product, NormalizationMethod method, bool bimodal)
    {
        var normMethod = bimodal ? NormalizationMethod.PlateControlNormalized : method;
        if (product == ProductType.Target96 && normMethod == NormalizationMethod.PlateControlNormalized)
        {
            return "IPC Normalized";
        }
        // The default ProductType and any normalization method other than the two listed throw
        // SignatureException, which aborts the whole export.
        return product != default(ProductType) ? normMethod switch
        {
            NormalizationMethod.PlateControlNormalized => "Calibrator Normalized",
            NormalizationMethod.IntensityNormalized => "Intensity Normalized (v.3)",
            _ => throw new SignatureException("Could not map normalization method to export.")
        } : throw new SignatureException("Could not map normalization method to export.");
    }

    /// <summary>
    /// Concatenates the enum names of both values with no separator, so the warn part always comes
    /// first.
    /// </summary>
    private static string MapperSampleQcHuman(SampleQcWarn sampleQcWarn, SampleQcFail sampleQcFail)
    {
        var warn = $"{sampleQcWarn}"; 
        var fail = $"{sampleQcFail}";
        return warn + fail;
    }

    /// <summary>
    /// Only Pass and Weak count as usable raw data; every other QualityResult, including values
    /// added to the enum later, maps to false.
    /// </summary>
    private static bool MapperQualityResult(QualityResult result)
    {
        bool qualityResultToBoolean;
        switch (result)
        {
            case QualityResult.Pass:
            case QualityResult.Weak:
                qualityResultToBoolean = true;
                break;
            default:
                qualityResultToBoolean = false;
                break;
        }

        return qualityResultToBoolean;
    }

    private static string MapperCtQc(CtQcStatus status)
    {
        // Relies on the enum's underlying order: any status whose value is at or below Pass is
        // exported as "Pass", everything above as "Flag".
        return status <= CtQcStatus.Pass ? "Pass" : "Flag";
    }

    /// <summary>
    /// Checks in priority order: manual fail, any other fail value, manual warn, any other warn
    /// value, then Pass; a sample missing from either dictionary is treated as Pass for that
    /// dictionary.
    /// </summary>
    public static string MapperSampleQc(QcResult qcResult, Sample sample)
    {
        var sampleQcFail = qcResult.SampleQcFail.GetValueOrDefault(sample, SampleQcFail.Pass);
        if (sampleQcFail.HasFlag(SampleQcFail.QcSampleManualFail))
        {
            return QcStatus.ManualFail.GetDisplayName();
        }

        // Compares the raw enum value, so only values greater than 1 count as an automatic
        // failure; a value of exactly 1 falls through to the warn checks.
        var sampleQcFailFlagsSet = (long)sampleQcFail > 1;
        if (sampleQcFailFlagsSet)
        {
            return QcStatus.Fail.GetDisplayName();
        }

        var sampleStatusWarn = qcResult.SampleQcWarn.GetValueOrDefault(sample, SampleQcWarn.Pass);
        if (sampleStatusWarn.HasFlag(SampleQcWarn.QcSampleManualWarn))
        {
            return QcStatus.ManualWarn.GetDisplayName();
        }

        var sampleQcWarnFlagsSet = (long)sampleStatusWarn > 1;
        if (sampleQcWarnFlagsSet)
        {
            return QcStatus.Warn.GetDisplayName();
        }
        // Reached when neither value exceeds 1 and no manual flag is set; anything other than both
        // being Pass, such as a value of exactly 1, is exported as NA.
        var noFlagsSet = sampleQcFail == SampleQcFail.Pass && sampleStatusWarn == SampleQcWarn.Pass;
        return noFlagsSet ? QcStatus.Pass.GetDisplayName() : QcStatus.Na.GetDisplayName();
    }

    /// <summary>
    /// Same priority order and "greater than 1" rule as the sample mapper, applied to the assay's
    /// fail and warn values keyed by assay ID, with missing entries read as Pass.
    /// </summary>
    private static string MapperAssayQc(QcResult qcResult, Assay assay)
    {
        var assayQcFail = qcResult.AssayQcFail.GetValueOrDefault(assay.LorlemexId, AssayQcFail.Pass);
        if (assayQcFail.HasFlag(AssayQcFail.QcAssayManualFail))
        {
            return QcStatus.ManualFail.GetDisplayName();
        }

        var assayQcFailFlagsSet = (long)assayQcFail > 1;
        if (assayQcFailFlagsSet)
        {
            return QcStatus.Fail.GetDisplayName();
        }

        var assayStatusWarn = qcResult.AssayQcWarn.GetValueOrDefault(assay.LorlemexId, AssayQcWarn.Pass);
        if (assayStatusWarn.HasFlag(AssayQcWarn.QcAssayManualWarn))
        {
            return QcStatus.ManualWarn.GetDisplayName();
        }

        var assayQcWarnFlagsSet = (long)assayStatusWarn > 1;
        if (assayQcWarnFlagsSet)
        {
            return QcStatus.Warn.GetDisplayName();
        }
        var assayQcFlagsSet = assayQcFail == AssayQcFail.Pass && assayStatusWarn == AssayQcWarn.Pass;
        return assayQcFlagsSet ? QcStatus.Pass.GetDisplayName() : QcStatus.Na.GetDisplayName();
    }

    /// <summary>
    /// Run status only has a warn level, so a value above 1 maps to Warn rather than Fail; Pass
    /// maps to Pass, and any other value, such as exactly 1 when that is not Pass, maps to NA.
    /// </summary>
    private static string MapperRunQc(QcResult qcResult)
    {
        var runQcFail = qcResult.RunQcStatus;
        if ((long)runQcFail > 1)
        {
            return QcStatus.Warn.GetDisplayName();
        }
        var noFlagsSet = runQcFail == RunQcWarn.Pass;
        return noFlagsSet ? QcStatus.Pass.GetDisplayName() : QcStatus.Na.GetDisplayName();
    }
}
