using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core.DataModel;

/// <summary>
/// Each pairing ties one quality-control warning or failure to the control sample type or
/// normalizer type it concerns; a code that appears in no list has no such link.
/// </summary>
public static class QcStatusMappings
{
    /// <summary>
    /// Expression-bodied, so every read builds a fresh list; changing the returned list never
    /// alters the table, and each access allocates.
    /// </summary>
    public static List<(RunQcWarn runQcWarn, SampleControlType sampleControlType)> QcRunValidRepScMappings => new()
        {
            (RunQcWarn.BelowLodPc, SampleControlType.Invalid),
            (RunQcWarn.BelowLodSc, SampleControlType.Negative),
            (RunQcWarn.WarnPlatecorr, SampleControlType.Nonconformer),
            (RunQcWarn.WarnDrift, SampleControlType.Inclusion),
        };

    /// <summary>
    /// The second tuple element is named sampleControlType even though it holds a NormalizerType.
    /// </summary>
    public static List<(RunQcWarn runQcWarn, NormalizerType sampleControlType)> QcRunValidRepPcMappings => new()
        {
            (RunQcWarn.WarnAntibody, NormalizerType.Extension),
            (RunQcWarn.WarnAmp, NormalizerType.Incubation),
            (RunQcWarn.WarnDetection, NormalizerType.Detection),
        };

    /// <summary>
    /// The first tuple element is named runQcWarn although it holds an AssayQcWarn.
    /// </summary>
    public static List<(AssayQcWarn runQcWarn, SampleControlType sampleControlType)> QcAssayValidRepScMappings => new()
        {
            (AssayQcWarn.LoqInvalid, SampleControlType.Invalid),
            (AssayQcWarn.LoqNeg, SampleControlType.Negative),
            (AssayQcWarn.LoqNonconf, SampleControlType.Nonconformer),
            (AssayQcWarn.LoqIncl, SampleControlType.Inclusion),
        };

    public static List<(AssayQcWarn assayQcWarn, SampleControlType sampleControlType)> QcAssayCvScMappings => new()
        {
            (AssayQcWarn.CvWarnInvalid, SampleControlType.Invalid),
            (AssayQcWarn.CvWarnNeg, SampleControlType.Negative),
            (AssayQcWarn.CvWarnNonconf, SampleControlType.Nonconformer),
            (AssayQcWarn.CvWarnIncl, SampleControlType.Inclusion),
        };

    /// <summary>
    /// Each assay table keeps the same control-type order, Invalid, Negative, Nonconformer,
    /// Inclusion, so the sets line up entry by entry.
    /// </summary>
    public static List<(AssayQcWarn assayQcWarn, SampleControlType sampleControlType)> QcAssayAccuracyScMappings =>
        new()
        {
            (AssayQcWarn.AccWarnInvalid, SampleControlType.Invalid),
            (AssayQcWarn.AccWarnNeg, SampleControlType.Negative),
            (AssayQcWarn.AccWarnNonconf, SampleControlType.Nonconformer),
            (AssayQcWarn.AccWarnIncl, SampleControlType.Inclusion),
        };

    /// <summary>
    /// The only table keyed by AssayQcFail rather than a warning; these deviations count as
    /// failures.
    /// </summary>
    public static List<(AssayQcFail assayQcFail, NormalizerType sampleControlType)> QcAssayValidRepPcMappings => new()
        {
            (AssayQcFail.LoqDeviationPc, NormalizerType.Extension),
            (AssayQcFail.LoqDeviationIc, NormalizerType.Incubation),
            (AssayQcFail.LoqDeviationDc, NormalizerType.Detection),
        };

    public static List<(AssayQcWarn assayQcWarn, NormalizerType sampleControlType)> QcAssayCvPcMappings => new()
        {
            (AssayQcWarn.CvWarnPc, NormalizerType.Extension),
            (AssayQcWarn.CvWarnIc, NormalizerType.Incubation),
            (AssayQcWarn.CvWarnDc, NormalizerType.Detection),
        };
}
