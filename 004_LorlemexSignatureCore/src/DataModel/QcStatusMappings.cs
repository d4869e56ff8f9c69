/*
 * Holds fixed lookup tables that pair run and assay QC status codes with the sample control or
 * normalizer they concern, so a status can be resolved to its control type or the reverse. Each
 * property is expression-bodied, so it builds a fresh list on every read. Callers can therefore
 * change a returned list without affecting later reads.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core.DataModel;

public static class QcStatusMappings
{
    /// <summary>
    /// Sample control tables have four entries, SampleControl1 to SampleControl4 in that order, and
    /// the number at the end of each status matches its control number.
    /// </summary>
    public static List<(RunQcWarn Status, SampleControlType ControlType)> QcRunValidRepScMappings => new()
        {
            (RunQcWarn.QcRunValidRepSc1, SampleControlType.SampleControl1),
            (RunQcWarn.QcRunValidRepSc2, SampleControlType.SampleControl2),
            (RunQcWarn.QcRunValidRepSc3, SampleControlType.SampleControl3),
            (RunQcWarn.QcRunValidRepSc4, SampleControlType.SampleControl4),
        };

    /// <summary>
    /// Normalizer tables cover only A, B and C, yet the tuple element is still named ControlType,
    /// so callers read the normalizer through that name.
    /// </summary>
    public static List<(RunQcWarn Status, NormalizerType ControlType)> QcRunValidRepPcMappings => new()
        {
            (RunQcWarn.QcRunValidRepPcA, NormalizerType.A),
            (RunQcWarn.QcRunValidRepPcB, NormalizerType.B),
            (RunQcWarn.QcRunValidRepPcC, NormalizerType.C),
        };

    public static List<(AssayQcWarn Status, SampleControlType ControlType)> QcAssayValidRepScMappings => new()
        {
            (AssayQcWarn.QcAssayValidRepSc1, SampleControlType.SampleControl1),
            (AssayQcWarn.QcAssayValidRepSc2, SampleControlType.SampleControl2),
            (AssayQcWarn.QcAssayValidRepSc3, SampleControlType.SampleControl3),
            (AssayQcWarn.QcAssayValidRepSc4, SampleControlType.SampleControl4),
        };

    public static List<(AssayQcWarn Status, SampleControlType ControlType)> QcAssayCvScMappings => new()
        {
            (AssayQcWarn.QcAssayCvSc1, SampleControlType.SampleControl1),
            (AssayQcWarn.QcAssayCvSc2, SampleControlType.SampleControl2),
            (AssayQcWarn.QcAssayCvSc3, SampleControlType.SampleControl3),
            (AssayQcWarn.QcAssayCvSc4, SampleControlType.SampleControl4),
        };

    public static List<(AssayQcWarn Status, SampleControlType ControlType)> QcAssayAccuracyScMappings =>
        new()
        {
            (AssayQcWarn.QcAssayAccuracySc1, SampleControlType.SampleControl1),
            (AssayQcWarn.QcAssayAccuracySc2, SampleControlType.SampleControl2),
            (AssayQcWarn.QcAssayAccuracySc3, SampleControlType.SampleControl3),
            (AssayQcWarn.QcAssayAccuracySc4, SampleControlType.SampleControl4),
        };

    /// <summary>
    /// Unlike the other assay tables, this one pairs AssayQcFail codes rather than AssayQcWarn
    /// codes, so its statuses come from the failure enum.
    /// </summary>
    public static List<(AssayQcFail Status, NormalizerType ControlType)> QcAssayValidRepPcMappings => new()
        {
            (AssayQcFail.QcAssayValidRepPcA, NormalizerType.A),
            (AssayQcFail.QcAssayValidRepPcB, NormalizerType.B),
            (AssayQcFail.QcAssayValidRepPcC, NormalizerType.C),
        };

    public static List<(AssayQcWarn Status, NormalizerType ControlType)> QcAssayCvPcMappings => new()
        {
            (AssayQcWarn.QcAssayCvPcA, NormalizerType.A),
            (AssayQcWarn.QcAssayCvPcB, NormalizerType.B),
            (AssayQcWarn.QcAssayCvPcC, NormalizerType.C),
        };
}
