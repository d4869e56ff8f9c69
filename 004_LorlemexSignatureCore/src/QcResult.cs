/*
 * Accumulates QC flags for one run at four levels: data point, sample, assay and run. The
 * constructor seeds zero-valued warn and fail entries for every sample and panel assay. Callers
 * then fill the public metric dictionaries and counters and invoke DataPointQc, SampleQc, AssayQc
 * for each assay, the manual methods and RunQc, and these OR flag bits into the stored values.
 * Dictionary-based checks whose key was never filled are skipped, while NaN metrics raise their
 * flag. Sample results are copied onto each Sample by SampleQc and SampleQcManual; assay and run
 * results stay on this object.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Core
{
    /// <summary>
    /// QC flags for the NPX run
    /// </summary>
    public class QcResult
    {
        public Panel Panel { get; }
        /// <summary>
        /// Every later method enumerates this sequence again and indexes the dictionaries with each
        /// item, so it must yield the same sample objects each time or the indexers throw
        /// KeyNotFoundException.
        /// </summary>
        private IEnumerable<Sample> Samples { get; }
        /// <summary>
        /// Keyed by the sample objects given to the constructor; values only gain bits through the
        /// OR operations below and are never reset.
        /// </summary>
        public Dictionary<Sample, SampleQcWarn> SampleQcWarn { get; } = new Dictionary<Sample, SampleQcWarn>();
        public Dictionary<Sample, SampleQcFail> SampleQcFail { get; } = new Dictionary<Sample, SampleQcFail>();
        /// <summary>
        /// Keyed by LorlemexId rather than by Assay, so two panel assays sharing an id make the
        /// constructor throw on the duplicate Add.
        /// </summary>
        public Dictionary<LorlemexId, AssayQcWarn> AssayQcWarn { get; } = new Dictionary<LorlemexId, AssayQcWarn>();
        public Dictionary<LorlemexId, AssayQcFail> AssayQcFail { get; } = new Dictionary<LorlemexId, AssayQcFail>();
        /// <summary>
        /// Starts at the enum's zero value; RunQc ORs bits into it and never clears them, so
        /// calling RunQc twice keeps the earlier flags.
        /// </summary>
        public RunQcWarn RunQcStatus { get; private set; }

        /// <summary>
        /// Median absolute deviation per sample, based on internal control results
        /// </summary>
        public Dictionary<Sample, double> IncCtrlMedianDeviation { get; } = new Dictionary<Sample, double>();
        /// <summary>
        /// Per-sample deviation for the Det control, checked by SampleQc exactly like
        /// IncCtrlMedianDeviation and raising QcSampleAbsDevDet.
        /// </summary>
        public Dictionary<Sample, double> DetCtrlMedianDeviation { get; } = new Dictionary<Sample, double>();

        /// <summary>
        /// Interation Control Customer Samples Median Absolute Deviation 
        /// </summary>
        public double IncCtrlMedianAbsoluteDeviationCustomerSamples { get; set; }
        /// <summary>
        /// Compared by RunQcMedianAbsoluteDeviation; the customer-sample values use the customer
        /// threshold and the two control-sample values use the control threshold, and NaN always
        /// raises the flag.
        /// </summary>
        public double DetCtrlMedianAbsoluteDeviationCustomerSamples { get; set; }
        public double IncCtrlMedianAbsoluteDeviationControlSamples { get; set; }
        public double DetCtrlMedianAbsoluteDeviationControlSamples { get; set; }
        /// <summary>
        /// Left at its default of 0 unless the caller sets it; RunQcNumberOfValidNegativeControls
        /// compares it with the minimum replicate count.
        /// </summary>
        public int NegativeControlCount { get; set; }
        public double IncCtrlCustomerSamplesMedian { get; set; }
        public double DetCtrlCustomerSamplesMedian { get; set; }
        public double IncCtrlControlSamplesMedian { get; set; }
        public double DetCtrlControlSamplesMedian { get; set; }
        /// <summary>
        /// When true, AssayQc skips the sample control CV check but still runs the sample control
        /// accuracy check.
        /// </summary>
        public bool IsUsingSampleControlPrecisionFallback { get; set; }
        /// <summary>
        /// The count and threshold are compared strictly, so a count equal to its threshold does
        /// not flag the run.
        /// </summary>
        public int WarnedOrFailedSampleCount { get; set; }
        public int WarnedOrFailedSampleThreshold { get; set; }
        public int WarnedOrFailedAssaysCount { get; set; }
        public int WarnedOrFailedAssaysThreshold { get; set; }

        /// <summary>
        /// Assay cv metrics for each sample control type relevant for precision qc
        /// </summary>
        public Dictionary<(Assay, SampleControlType), double> SampleControlMedianConcentration { get; } = new Dictionary<(Assay, SampleControlType), double>();
        /// <summary>
        /// Read by AssayQc; an (assay, control type) pair with no entry gets no replicate check at
        /// all.
        /// </summary>
        public Dictionary<(Assay, SampleControlType), int> ValidSampleControlReplicates { get; } = new Dictionary<(Assay, SampleControlType), int>();
        public Dictionary<Assay, int> ValidNegativeControlReplicates { get; } = new Dictionary<Assay, int>();
        /// <summary>
        /// A shortage here raises an AssayQcFail bit, whereas sample and negative control shortages
        /// only raise AssayQcWarn bits.
        /// </summary>
        public Dictionary<(Assay, NormalizerType), int> ValidPlateControlReplicates { get; } = new Dictionary<(Assay, NormalizerType), int>();
        public Dictionary<(Assay Assay, SampleControlType SampleControlType), double> SampleControlCv { get; } = new Dictionary<(Assay, SampleControlType), double>();
        /// <summary>
        /// Each CV, accuracy and threshold pair is only checked when both the value and its
        /// threshold exist for the same (assay, type) key.
        /// </summary>
        public Dictionary<(Assay, SampleControlType), double> SampleControlCvThreshold { get; } = new Dictionary<(Assay, SampleControlType), double>();
        public Dictionary<(Assay, SampleControlType), double> SampleControlAccuracyThreshold { get; } = new Dictionary<(Assay, SampleControlType), double>();
        public Dictionary<(Assay, SampleControlType), double> SampleControlAccuracy { get; } = new Dictionary<(Assay, SampleControlType), double>();
        public Dictionary<(Assay, NormalizerType), double> PlateControlCv { get; } = new Dictionary<(Assay, NormalizerType), double>();
        public Dictionary<(Assay, NormalizerType), double> PlateControlCvThreshold { get; } = new Dictionary<(Assay, NormalizerType), double>();
        /// <summary>
        /// Run-level replicate counts per control type, checked by RunQc; a control type with no
        /// entry is not checked.
        /// </summary>
        public Dictionary<SampleControlType, int> SampleControlCount { get; } = new Dictionary<SampleControlType, int>();
        public Dictionary<NormalizerType, int> PlateControlCount { get; } = new Dictionary<NormalizerType, int>();

        /// <summary>
        /// Seeds every sample and every panel assay with a zero flag value so the indexers used by
        /// later methods find an entry.
        /// </summary>
        public QcResult(Panel panel, IEnumerable<Sample> samples)
        {
            Samples = samples;
            // Dictionary.Add throws ArgumentException on a duplicate key, so the sample sequence
            // must not repeat a sample; the literal 0 converts implicitly to the enum value types.
            Samples.ToList().ForEach(sample =>
                {
                    SampleQcWarn.Add(sample, 0);
                    SampleQcFail.Add(sample, 0);
                });
            Panel = panel;
            // Both internal control and other assays are seeded, though AssayQcManual only touches
            // the non-internal ones.
            Panel.Assays.ForEach(assay => AssayQcWarn.Add(assay.LorlemexId, 0));
            Panel.Assays.ForEach(assay => AssayQcFail.Add(assay.LorlemexId, 0));
        }

        /// <summary>
        /// QC sample fail logic for data point readouts
        /// </summary>
        public void DataPointQc(ManualQcState state)
        {
            foreach (var sample in Samples)
            {
                foreach (var dp in sample.GetAllDataPoints(false))
                {
                    // Overwriting with Na drops any flags from an earlier call, so rerunning
                    // DataPointQc recomputes each data point from scratch.
                    dp.DataPointQcFail = DataPointQcFail.Na;

                    DataPointQcInstrumentFail(dp);
                    DataPointQcValueFail(dp);
                    // The manual check runs after the automatic ones and ORs its bit in, so a data
                    // point can carry instrument, value and manual bits together.
                    DataPointQcManualFail(sample, dp, state);

                    // Applied last so it sees every bit set by the three checks above.
                    dp.DataPointQcFail = dp.DataPointQcFail.MarkAsPassedIfOk();
                }
            }
        }

        public void SampleQcManual(ManualQcState state)
        {
            foreach (var sample in Samples)
            {
                // Nothing is reset first, so manual flags are added to whatever SampleQc has
                // already stored, and the combined value is then copied onto the sample.
                SampleQcManualFail(sample, state);
                SampleQcManualWarn(sample, state);

                sample.SampleQcWarn = SampleQcWarn[sample];
                sample.SampleQcFail = SampleQcFail[sample];
            }
        }

        public void AssayQcManual(ManualQcState state)
        {
            // Internal control assays never receive manual assay flags.
            foreach (var assay in Panel.Assays.Where(ass => !ass.InternalControl))
            {
                AssayQcManualFail(assay, state);
                AssayQcManualWarn(assay, state);
            }
        }

        /// <summary>
        /// QC sample fail and warn logic that has to be done before normalization
        /// </summary>
        /// <param name="preNormalization">The pre normalization calculator containing metrics used during qc</param>
        public void SampleQc(PreNormalizationCalculator preNormalization)
        {
            // Both are sets of samples the pre-normalization step rejected; a sample gets the fail
            // bit only when it is a member.
            var lineInChipFailedSamples = preNormalization.LineInChipFailedSamples;
            var extensionControlNaFailedSamples = preNormalization.ExtensionControlNaFailedSamples;

            foreach (var sample in Samples)
            {
                SampleFailQc(lineInChipFailedSamples, sample, Common.domain.enumerations.SampleQcFail.QcSampleLineInChip);
                SampleFailQc(extensionControlNaFailedSamples, sample, Common.domain.enumerations.SampleQcFail.QcSampleExtNa);

                // The deviation dictionaries must be filled before this call; a sample with no
                // entry gets no deviation warning.
                SampleInternalControlMedianDeviationQc(IncCtrlMedianDeviation, sample, Common.domain.enumerations.SampleQcWarn.QcSampleAbsDevInc);
                SampleInternalControlMedianDeviationQc(DetCtrlMedianDeviation, sample, Common.domain.enumerations.SampleQcWarn.QcSampleAbsDevDet);
                
                // Runs after all four checks so it sees the complete warn and fail bits for the
                // sample.
                SampleQcWarn[sample] = SampleQcWarn[sample].MarkAsPassedIfOk();
                SampleQcFail[sample] = SampleQcFail[sample].MarkAsPassedIfOk();

                sample.SampleQcWarn = SampleQcWarn[sample];
                sample.SampleQcFail = SampleQcFail[sample];
            }
        }

        /// <summary>
        /// QC run logic
        /// </summary>
        public void RunQc()
        {
            // Each check only ORs a bit into RunQcStatus, so their order does not change the
            // result; MarkAsPassedIfOk must stay last so it sees all of them.
            RunQcMedianAbsoluteDeviation();
            RunQcNumberOfWarnedSamples();
            RunQcNumberOfWarnedAssays();

            RunQcNumberOfValidSampleControls();
            RunQcNumberOfValidPlateControls();
            RunQcNumberOfValidNegativeControls();

            RunQcStatus = RunQcStatus.MarkAsPassedIfOk();
        }

        public void AssayQc(Assay assay)
        {
            // Called once per assay; the (Assay, type) keys must use the same Assay objects that
            // were used when the metric dictionaries were filled.
            AssayQcValidSampleControlReplicates(assay);
            AssayQcValidNegativeControlReplicates(assay);
            AssayQcValidPlateControlReplicates(assay);
            AssayQcPlateControlCv(assay);
            AssayQcSampleControlCv(assay);
            AssayQcSampleControlAccuracy(assay);
            AssayQcWarn[assay.LorlemexId] = AssayQcWarn[assay.LorlemexId].MarkAsPassedIfOk();
            AssayQcFail[assay.LorlemexId] = AssayQcFail[assay.LorlemexId].MarkAsPassedIfOk();
        }

        #region SampleQc
        private void DataPointQcInstrumentFail(DataPoint dp)
        {
            // Either a Critical or a Fail quality result raises the same instrument-fail bit; any
            // other result ORs in Na.
            dp.DataPointQcFail |= (dp.QualityResult == Common.QualityResult.Critical ||
                                                             dp.QualityResult == Common.QualityResult.Fail)
                                                             ? DataPointQcFail.QcDataPointInstrumentFail : DataPointQcFail.Na;
        }

        private void DataPointQcValueFail(DataPoint dp)
        {
            // An exact equality test on the raw value 999; any other value, however close, ORs in
            // Na.
            dp.DataPointQcFail |= dp.CtRaw == 999d
                                    ? DataPointQcFail.QcDataPointValue999 : DataPointQcFail.Na;
        }

        private void DataPointQcManualFail(Sample sample, DataPoint dp, ManualQcState state)
        {
            // Looked up by the sample's well index and the assay id, so the manual state must use
            // the same well numbering as the samples.
            dp.DataPointQcFail = state.IsDataPointFailed(sample.WellIndex, dp.Assay.LorlemexId)
                ? dp.DataPointQcFail | DataPointQcFail.QcDataPointManualFail : dp.DataPointQcFail;
        }

        private void SampleFailQc(ISet<Sample> samples, Sample sample, SampleQcFail sampleQcFail)
        {
            // Samples not in the set keep their current fail bits.
            if (samples.Contains(sample))
            {
                SampleQcFail[sample] |= sampleQcFail;
            }
        }

        private void SampleInternalControlMedianDeviationQc(Dictionary<Sample, double> dict, Sample sample, SampleQcWarn sampleQcWarn)
        {
            // Math.Abs makes the test symmetric: a deviation of -0.4 warns exactly when 0.4
            // exceeds the allowed limit, just as +0.4 would, and NaN also warns.
            if (dict.TryGetValue(sample, out var medianDeviation))
            {
                //consider that the sample is a warn if the deviation is too high or not valid (critical, NaN)
                SampleQcWarn[sample] = Math.Abs(medianDeviation) > QcLimits.InternalControlAllowedMedianDeviation || double.IsNaN(medianDeviation)
                    ? SampleQcWarn[sample] | sampleQcWarn : SampleQcWarn[sample];
            }
        }
        
        private void SampleQcManualFail(Sample sample, ManualQcState state)
        {
            SampleQcFail[sample] = state.IsSampleFailed(sample.WellIndex)
                ? SampleQcFail[sample] | Common.domain.enumerations.SampleQcFail.QcSampleManualFail
                : SampleQcFail[sample];
        }
        
        private void SampleQcManualWarn(Sample sample, ManualQcState state)
        {
            SampleQcWarn[sample] = state.IsSampleWarned(sample.WellIndex)
                ? SampleQcWarn[sample] | Common.domain.enumerations.SampleQcWarn.QcSampleManualWarn
                : SampleQcWarn[sample];
        }
        #endregion

        #region AssayQc
        private void AssayQcManualFail(Assay assay, ManualQcState state)
        {
            AssayQcFail[assay.LorlemexId] = state.IsAssayFailed(assay.LorlemexId)
                ? AssayQcFail[assay.LorlemexId] | Common.domain.enumerations.AssayQcFail.QcAssayManualFail
                : AssayQcFail[assay.LorlemexId];
        }

        private void AssayQcManualWarn(Assay assay, ManualQcState state)
        {
            AssayQcWarn[assay.LorlemexId] = state.IsAssayWarned(assay.LorlemexId)
                ? AssayQcWarn[assay.LorlemexId] | Common.domain.enumerations.AssayQcWarn.QcAssayManualWarn : AssayQcWarn[assay.LorlemexId];
        }

        private void AssayQcValidSampleControlReplicates(Assay assay)
        {
            // Each mapping pairs a warn bit with a sample control type, so a shortage in one
            // control type raises only that type's bit.
            foreach (var (status, controlType) in QcStatusMappings.QcAssayValidRepScMappings)
            {
                if (ValidSampleControlReplicates.TryGetValue((assay, controlType), out var noControlSamples))
                {
                    AssayQcWarn[assay.LorlemexId] = noControlSamples < QcLimits.AssayMinimumNumberOfSampleControlReplicates ? AssayQcWarn[assay.LorlemexId] | status : AssayQcWarn[assay.LorlemexId];
                }
            }
        }

        private void AssayQcValidNegativeControlReplicates(Assay assay)
        {
            if (ValidNegativeControlReplicates.TryGetValue(assay, out var noControlSamples))
            {
                AssayQcWarn[assay.LorlemexId] = noControlSamples < QcLimits.AssayMinimumNumberOfNegativeControlReplicates ? AssayQcWarn[assay.LorlemexId] | Common.domain.enumerations.AssayQcWarn.QcAssayValidRepNc : AssayQcWarn[assay.LorlemexId];
            }
        }

        private void AssayQcValidPlateControlReplicates(Assay assay)
        {
            foreach (var (status, controlType) in QcStatusMappings.QcAssayValidRepPcMappings)
            {
                if (ValidPlateControlReplicates.TryGetValue((assay, controlType), out var noControlSamples))
                {
                    // A count below the minimum fails the assay, for example 1 valid replicate
                    // against a minimum of 2.
                    AssayQcFail[assay.LorlemexId] = noControlSamples < QcLimits.AssayMinimumNumberOfPlateControlReplicates ? AssayQcFail[assay.LorlemexId] | status : AssayQcFail[assay.LorlemexId];
                }
            }
        }

        //asserts Sample control cv is below threshold for the given assay
        private void AssayQcSampleControlCv(Assay assay)
        {
            // With the fallback active, no sample control CV bit is raised for any assay, whatever
            // the stored CVs.
            if (IsUsingSampleControlPrecisionFallback) return;

            foreach (var (status, scType) in QcStatusMappings.QcAssayCvScMappings)
            {
                if (SampleControlCvThreshold.TryGetValue((assay, scType), out var scCvThreshold) &&
                    SampleControlCv.TryGetValue((assay, scType), out var scCv))
                {
                    // A CV equal to its threshold passes; for example a CV of 12 against a
                    // threshold of 10 warns, as does a NaN CV from too few values.
                    AssayQcWarn[assay.LorlemexId] = double.IsNaN(scCv) || scCv > scCvThreshold ? AssayQcWarn[assay.LorlemexId] | status : AssayQcWarn[assay.LorlemexId];
                }
            }
        }
        
        //asserts Sample control accuracy is within threshold for the given assay
        private void AssayQcSampleControlAccuracy(Assay assay)
        {
            foreach (var (status, scType) in QcStatusMappings.QcAssayAccuracyScMappings)
            {
                if (SampleControlAccuracyThreshold.TryGetValue((assay, scType), out var scAccuracyThreshold) &&
                    SampleControlAccuracy.TryGetValue((assay, scType), out var scAccuracy)
                   )
                {
                    // Accuracy can be negative, so its magnitude is compared: -8 against a
                    // threshold of 5 warns, and +5 exactly does not.
                    AssayQcWarn[assay.LorlemexId] = double.IsNaN(scAccuracy) || Math.Abs(scAccuracy) > scAccuracyThreshold
                        ? AssayQcWarn[assay.LorlemexId] | status
                        : AssayQcWarn[assay.LorlemexId];
                }
            }
        }

        //asserts Plate control cv is below threshold for the given assay
        private void AssayQcPlateControlCv(Assay assay)
        {
            foreach (var (status, npcType) in QcStatusMappings.QcAssayCvPcMappings)
            {
                if (PlateControlCvThreshold.TryGetValue((assay, npcType), out var npcCvThreshold) &&
                    PlateControlCv.TryGetValue((assay, npcType), out var npcCv))
                {
                    AssayQcWarn[assay.LorlemexId] = double.IsNaN(npcCv) || npcCv > npcCvThreshold ? AssayQcWarn[assay.LorlemexId] | status : AssayQcWarn[assay.LorlemexId];
                }
            }
        }
        #endregion

        #region RunQc
        private void RunQcMedianAbsoluteDeviation()
        {
            // A property never set stays 0.0; NaN is tested separately because a comparison with
            // NaN is always false.
            RunQcStatus = IncCtrlMedianAbsoluteDeviationCustomerSamples > QcLimits.MedianAbsoluteDeviationCustomerSamplesThreshold || double.IsNaN(IncCtrlMedianAbsoluteDeviationCustomerSamples)
                ? RunQcStatus | RunQcWarn.QcRunMadIncSamples : RunQcStatus;
            RunQcStatus = DetCtrlMedianAbsoluteDeviationCustomerSamples > QcLimits.MedianAbsoluteDeviationCustomerSamplesThreshold || double.IsNaN(DetCtrlMedianAbsoluteDeviationCustomerSamples)
                ? RunQcStatus | RunQcWarn.QcRunMadDetSamples : RunQcStatus;
            
            RunQcStatus = IncCtrlMedianAbsoluteDeviationControlSamples > QcLimits.MedianAbsoluteDeviationControlSamplesThreshold || double.IsNaN(IncCtrlMedianAbsoluteDeviationControlSamples)
                ? RunQcStatus | RunQcWarn.QcRunMadIncCtrlStrip : RunQcStatus;
            RunQcStatus = DetCtrlMedianAbsoluteDeviationControlSamples > QcLimits.MedianAbsoluteDeviationControlSamplesThreshold || double.IsNaN(DetCtrlMedianAbsoluteDeviationControlSamples)
                ? RunQcStatus | RunQcWarn.QcRunMadDetCtrlStrip : RunQcStatus;
        }

        private void RunQcNumberOfWarnedSamples()
        {
            // With a threshold of 5, five flagged samples pass and six raise QcRunFlaggedSamples.
            RunQcStatus = WarnedOrFailedSampleCount > WarnedOrFailedSampleThreshold ? RunQcStatus | RunQcWarn.QcRunFlaggedSamples : RunQcStatus;
        }

        private void RunQcNumberOfWarnedAssays()
        {
            RunQcStatus = WarnedOrFailedAssaysCount > WarnedOrFailedAssaysThreshold ? RunQcStatus | RunQcWarn.QcRunFlaggedAssays : RunQcStatus;
        }

        private void RunQcNumberOfValidSampleControls()
        {
            foreach (var (status, controlType) in QcStatusMappings.QcRunValidRepScMappings)
            {
                if (SampleControlCount.TryGetValue(controlType, out var noControlSamples))
                {
                    // Strict less-than: a count equal to the minimum passes, and one below it
                    // raises the mapped run warn bit.
                    RunQcStatus = noControlSamples < QcLimits.MinimumNumberOfSampleControlReplicates ? RunQcStatus | status : RunQcStatus;
                }
            }
        }

        private void RunQcNumberOfValidPlateControls()
        {
            foreach (var (status, controlType) in QcStatusMappings.QcRunValidRepPcMappings)
            {
                if (PlateControlCount.TryGetValue(controlType, out var noControlSamples))
                {
                    RunQcStatus = noControlSamples < QcLimits.MinimumNumberOfPlateControlReplicates ? RunQcStatus | status : RunQcStatus;
                }
            }
        }

        private void RunQcNumberOfValidNegativeControls()
        {
            // Unlike the sample and plate control checks this one has no presence test, so an
            // unset count is compared as zero.
            RunQcStatus = NegativeControlCount < QcLimits.MinimumNumberOfNegativeControlReplicates ? RunQcStatus | RunQcWarn.QcRunValidRepNc : RunQcStatus;
        }
        #endregion
    }
}
