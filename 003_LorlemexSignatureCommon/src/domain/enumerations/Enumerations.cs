using System;
using System.ComponentModel.DataAnnotations;

namespace Lorlemex.Signature.Common.domain.enumerations {

    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum DataPointQcFail : long
    {
        /// <summary>
        /// Each flag is a separate bit, so one long can hold several failures at once; Na is 0 and
        /// means no bit is set.
        /// </summary>
        Na = 0,
        /// <summary>
        /// Pass is its own bit, not the absence of failures, so a value can carry Pass and failure
        /// bits together.
        /// </summary>
        Pass = 1 << 0,
        QcDataPointInstrumentFail = 1 << 1,
        QcDataPointManualFail = 1 << 2,
        /// <summary>
        /// Any new flag takes the next free bit; reusing or moving a bit changes how stored values
        /// are read.
        /// </summary>
        QcDataPointValue999 = 1 << 3,
    }

    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum SampleQcFail : long
    {
        /// <summary>
        /// Bit values are stored in the database; add new reasons only at the next free bit.
        /// </summary>
        Na = 0,
        Pass = 1 << 0,
        QcSampleExtNa = 1 << 1,
        QcSampleLineInChip = 1 << 2,
        QcSampleManualFail = 1 << 3,
    }
    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum SampleQcWarn: long
    {
        /// <summary>
        /// Warning bits are kept apart from SampleQcFail, so one sample can carry both.
        /// </summary>
        Na = 0,
        Pass = 1 << 0,
        QcSampleAbsDevDet = 1 << 1,
        QcSampleAbsDevInc = 1 << 2,
        QcSampleManualWarn = 1 << 3,
    }


    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum AssayQcFail : long
    {
        /// <summary>
        /// Bits 1 to 3 cover Calibrators A to C, bit 4 is manual failure.
        /// </summary>
        Na = 0,
        Pass = 1 << 0,
        QcAssayValidRepPcA = 1 << 1,
        QcAssayValidRepPcB = 1 << 2,
        QcAssayValidRepPcC = 1 << 3,
        QcAssayManualFail = 1 << 4,
    }
    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum AssayQcWarn : long
    {
        /// <summary>
        /// Bits run up to 1 &lt;&lt; 20, well inside a long; bit 1 to 4 sample-control replicates,
        /// 5 Negative Control, then accuracy, CV and calibrator groups.
        /// </summary>
        Na = 0,
        Pass = 1 << 0,
        QcAssayValidRepSc1 = 1 << 1,
        QcAssayValidRepSc2 = 1 << 2,
        QcAssayValidRepSc3 = 1 << 3,
        QcAssayValidRepSc4 = 1 << 4,
        QcAssayValidRepNc = 1 << 5,
        QcAssayAccuracySc1 = 1 << 6,
        QcAssayAccuracySc2 = 1 << 7,
        QcAssayAccuracySc3 = 1 << 8,
        QcAssayAccuracySc4 = 1 << 9,
        QcAssayCvSc1 = 1 << 10,
        QcAssayCvSc2 = 1 << 11,
        QcAssayCvSc3 = 1 << 12,
        QcAssayCvSc4 = 1 << 13,
        QcAssayAccuracyPcA = 1 << 14,
        QcAssayAccuracyPcB = 1 << 15,
        QcAssayAccuracyPcC = 1 << 16,
        QcAssayCvPcA = 1 << 17,
        QcAssayCvPcB = 1 << 18,
        QcAssayCvPcC = 1 << 19,
        QcAssayManualWarn = 1 << 20,
    }

    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum RunQcWarn : long
    {
        /// <summary>
        /// Run-level warnings; bits 7 to 14 match the replicate checks of sample controls,
        /// calibrators and Negative Control.
        /// </summary>
        Na = 0,
        Pass = 1 << 0,
        QcRunMadIncSamples = 1 << 1,
        QcRunMadDetSamples = 1 << 2,
        QcRunMadIncCtrlStrip = 1 << 3,
        QcRunMadDetCtrlStrip = 1 << 4,
        QcRunFlaggedSamples = 1 << 5,
        QcRunFlaggedAssays = 1 << 6,
        QcRunValidRepSc1 = 1 << 7,
        QcRunValidRepSc2 = 1 << 8,
        QcRunValidRepSc3 = 1 << 9,
        QcRunValidRepSc4 = 1 << 10,
        QcRunValidRepPcA = 1 << 11,
        QcRunValidRepPcB = 1 << 12,
        QcRunValidRepPcC = 1 << 13,
        QcRunValidRepNc = 1 << 14,
    }

    /// <summary>
    /// Below Flag Enumeration must match the enumeration int database. DO NOT change order
    /// </summary>
    [Flags]
    public enum CtQcStatus: long
    {
        /// <summary>
        /// Pass and Flag are separate bits; Na 0 means no status set.
        /// </summary>
        Na = 0,
        Pass = 1 << 0,
        Flag = 1 << 1
    }

    /// <summary>
    /// Below Enumeration is only used internaly in code - values from Minstar is mapped onto this enumeration
    /// </summary>
    public enum QcStatus
    {
        /// <summary>
        /// Display names are the upper-case tokens written in SampleQC and AssayQC output columns;
        /// they must match the values described in the report text.
        /// </summary>
        [Display(Name = "MANUAL_FAIL")]
        ManualFail,
        [Display(Name = "FAIL")]
        Fail,
        [Display(Name = "MANUAL_WARN")]
        ManualWarn,
        [Display(Name = "WARN")]
        Warn,
        [Display(Name = "PASS")]
        Pass,
        [Display(Name = "NA")]
        Na
    }

    public static class QcLimits
    {
        /// <summary>
        /// 0.3 NPX; the report text tells readers a sample is warned past 0.3 NPX from its median.
        /// </summary>
        public const double InternalControlAllowedMedianDeviation = 0.3; // in NPX;  50% more than the allowed SD for Ext Control
        /// <summary>
        /// At least 2 valid replicates; the report text says fewer than two gives a warning or
        /// failure.
        /// </summary>
        public const int MinimumNumberOfSampleControlReplicates = 2;
        public const int MinimumNumberOfPlateControlReplicates = 2;
        public const int MinimumNumberOfNegativeControlReplicates = 2;
        public const int AssayMinimumNumberOfSampleControlReplicates = 2;
        public const int AssayMinimumNumberOfNegativeControlReplicates = 2;
        public const int AssayMinimumNumberOfPlateControlReplicates = 2;

        /// <summary>
        /// Thresholds for the scaled median absolute deviation of controls in customer samples and
        /// external controls.
        /// </summary>
        public const double MedianAbsoluteDeviationCustomerSamplesThreshold = 0.23;
        public const double MedianAbsoluteDeviationControlSamplesThreshold = 0.25;
        /// <summary>
        /// 1/6 is about 0.167, so for example 16 of 96 samples stays under the limit and 17 goes
        /// over it.
        /// </summary>
        public const double MaximumFractionFlaggedSamples = 1 / 6.0; //In total max 16% samples fail
        /// <summary>
        /// 1/9 is about 0.111, so for example 10 of 92 assays stays under the limit and 11 goes
        /// over it.
        /// </summary>
        public const double MaximumFractionFlaggedAssays = 1 / 9.0; //In total max 11% assays fail
    }

    public static class QcConstants
    {
        /// <summary>
        /// 1.4826 times the MAD estimates the standard deviation for normal data; MAD 0.2 gives
        /// about 0.30.
        /// </summary>
        public const double MedianAbsoluteDeviationConstant = 1.4826; // Used to rescale the MAD to be equal to SD for a normal distribution
    } 

    public enum AnovaType {
        Row,
        Column
    }

    public enum CvStatus {
        Pass,
        Warning,
        Error
    }

    public enum DataStatus {
        Unknown,
        Partial,
        All
    }
}
