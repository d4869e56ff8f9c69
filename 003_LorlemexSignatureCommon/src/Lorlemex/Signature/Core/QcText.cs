/*
 * Readable reasons for QC outcomes at datapoint, sample, assay and run level. Each reason constant
 * below the control names has the same name as a flag in DataPointQcFail, SampleQcFail,
 * SampleQcWarn, AssayQcFail, AssayQcWarn or RunQcWarn, which gives a one-to-one naming link
 * between a flag bit and its text. Some first-of-group entries take a {0} placeholder for the
 * control name, while their siblings spell the name out.
 */
namespace Lorlemex.Signature.Core;

public static class QcText
{
    /// <summary>
    /// Control names that can fill the {0} slots below; formatting QcAssayValidRepPcA with
    /// CalibratorA gives "Too few passed datapoints for Calibrator A".
    /// </summary>
    public const string Calibrator = "Calibrator";
    public const string CalibratorA = "Calibrator A";

    public const string Ipc = "Interplate Control";
    public const string SampleControl = "Sample Control";
    public const string SampleControl1 = "Sample Control 1";

    public const string QcSampleExtNa = "Extension Control data not available";
    public const string QcSampleLineInChip = "Too many failed datapoints in Sample (line in chip)";
    /// <summary>
    /// QcSampleManualFail, QcAssayManualFail and QcDataPointManualFail all read "Manually failed",
    /// so the text alone does not show which level failed.
    /// </summary>
    public const string QcSampleManualFail = "Manually failed";

    public const string QcSampleAbsDevDet = "Detection Control too far from median value";
    public const string QcSampleAbsDevInc = "Incubation Control 1 too far from median value";
    public const string QcSampleManualWarn = "Manually set warning";

    /// <summary>
    /// Takes the calibrator name, while the B and C variants that follow are fixed text.
    /// </summary>
    public const string QcAssayValidRepPcA = "Too few passed datapoints for {0}";
    public const string QcAssayValidRepPcB = "Too few passed datapoints for Calibrator B";
    public const string QcAssayValidRepPcC = "Too few passed datapoints for Calibrator C";
    public const string QcAssayManualFail = "Manually failed";

    public const string QcAssayValidRepSc1 = "Too few passed datapoints for {0}";
    public const string QcAssayValidRepSc2 = "Too few passed datapoints for Sample Control 2";
    public const string QcAssayValidRepSc3 = "Too few passed datapoints for Sample Control 3";
    public const string QcAssayValidRepSc4 = "Too few passed datapoints for Sample Control 4";
    public const string QcAssayValidRepNc = "Too few passed datapoints for Negative Control";

    /// <summary>
    /// Among the sample-control accuracy and CV reasons, only the Sc1 entries take a name argument.
    /// </summary>
    public const string QcAssayAccuracySc1 = "{0} median too far from expected value";
    public const string QcAssayAccuracySc2 = "Sample Control 2 median too far from expected value";
    public const string QcAssayAccuracySc3 = "Sample Control 3 median too far from expected value";
    public const string QcAssayAccuracySc4 = "Sample Control 4 median too far from expected value";

    public const string QcAssayCvSc1 = "Intra-plate CV of {0} higher than expected";
    public const string QcAssayCvSc2 = "Intra-plate CV of Sample Control 2 higher than expected";
    public const string QcAssayCvSc3 = "Intra-plate CV of Sample Control 3 higher than expected";
    public const string QcAssayCvSc4 = "Intra-plate CV of Sample Control 4 higher than expected";

    /// <summary>
    /// Has no placeholder and always names Calibrator A, unlike QcAssayCvPcA, which takes {0}.
    /// </summary>
    public const string QcAssayAccuracyPcA = "Calibrator A median too far from expected value";
    public const string QcAssayAccuracyPcB = "Calibrator B median too far from expected value";
    public const string QcAssayAccuracyPcC = "Calibrator C median too far from expected value";

    public const string QcAssayCvPcA = "Intra-plate CV of {0} higher than expected";
    public const string QcAssayCvPcB = "Intra-plate CV of Calibrator B higher than expected";
    public const string QcAssayCvPcC = "Intra-plate CV of Calibrator C higher than expected";

    public const string QcAssayManualWarn = "Manually set warning";

    /// <summary>
    /// The run-level texts contain no figures, so they give no threshold values.
    /// </summary>
    public const string QcRunMadIncSamples = "Variability in incubation control for samples is above threshold";
    public const string QcRunMadDetSamples = "Variability in detection control for samples is above threshold";
    public const string QcRunMadIncCtrlStrip = "Variability in incubation control for external controls is above threshold";
    public const string QcRunMadDetCtrlStrip = "Variability in detection control for external controls is above threshold";
    public const string QcRunFlaggedSamples = "Too few samples passed QC";
    public const string QcRunFlaggedAssays = "Too few assays passed QC";
    /// <summary>
    /// Takes the control name, as QcRunValidRepPcA does.
    /// </summary>
    public const string QcRunValidRepSc1 = "Too few {0} passed QC";
    public const string QcRunValidRepSc2 = "Too few Sample Control 2 passed QC";
    public const string QcRunValidRepSc3 = "Too few Sample Control 3 passed QC";
    public const string QcRunValidRepSc4 = "Too few Sample Control 4 passed QC";
    public const string QcRunValidRepPcA = "Too few {0} passed QC";
    public const string QcRunValidRepPcB = "Too few Calibrator B passed QC";
    public const string QcRunValidRepPcC = "Too few Calibrator C passed QC";
    public const string QcRunValidRepNc = "Too few Negative Control passed QC";

    public const string QcDataPointInstrumentFail = "Failed by instrument";
    /// <summary>
    /// Refers to a Ct value of 999 and has the same name as DataPointQcFail.QcDataPointValue999.
    /// </summary>
    public const string QcDataPointValue999 = "Ct value is 999";
    public const string QcDataPointManualFail = "Manually failed";
}
