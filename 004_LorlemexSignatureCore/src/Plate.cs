/*
 * Holds one plate run: its samples, the panel that defines its assays, the limit-of-detection
 * tables and the QC result built from them. The pipeline works only in a fixed order, because each
 * step stores state the next one reads. SetPanel goes first, then CalculatePreNormalizationQc and
 * CalculatePcNormalization, with CalculateIntensityNormalization optionally after them. ManualQc
 * then creates a fresh QcResult, and CalculateQc fills it in three stages: sample, assay, then
 * run. CalculateLod averages valid negative-control NPX values per assay and pushes the resulting
 * limits onto every data point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Common.DataModel;

namespace Lorlemex.Signature.Core;

public class Plate : IDisposable
{
    /// <summary>
    /// Starts as an empty state rather than null, so ManualQc and GetManualQcState work before any
    /// state is supplied; a null argument to ManualQc keeps whatever is stored here.
    /// </summary>
    private ManualQcState? _manualQcState = new ();

    /// <summary>
    /// Created by CalculatePreNormalizationQc and read later by SampleQc, so pre-normalization QC
    /// must run before CalculateQc.
    /// </summary>
    private PreNormalizationCalculator _preNormalizationCalculator;
    /// <summary>
    /// Created by CalculatePcNormalization; CalculateIntensityNormalization dereferences it, so
    /// calling that method first throws NullReferenceException.
    /// </summary>
    private NormalizationCalculator _normalizationCalculator;

    public RunUnitId Id { get; init; } = RunUnitId.New();

    public string? AmpCurvesChecksum { get; set; }

    internal string? RawProbeFamChecksum { get; set; }
    
    /// <summary>
    /// Has no initializer and stays null until ManualQc assigns a new instance; every QC step
    /// writes into this object.
    /// </summary>
    public QcResult QcResult { get; private set; }
    public bool QcReviewComplete { get; private set; } = false;
    public string QcReviewCompletedBy { get; private set; } = string.Empty;
    public string ReviewComments { get; set; } = string.Empty;
    public bool UserExcluded { get; set; }
    public string UserExcludedReason { get; init; } = "";
    
    public string RunName { get; set; } = string.Empty;
    public string RunUser { get; init; } = string.Empty;

    public DataStatus HasAllDatapoints { get; init; }

    public PlateSplitType PlateSplitType { get; init; }

    /// <summary>
    /// Null until SetPanel is called; the three panel properties below and most calculations
    /// dereference it.
    /// </summary>
    private Panel _panel;
    public PanelId PanelId => _panel.PanelId;
    public string PanelName => _panel.Name;
    public string PanelShortName => _panel.ShortName;

    public string PanelLotId { get; init; }

    public PlateId PlateId { get; set; }
    public required RerunOf RerunOf { get; set; }
    /// <summary>
    /// Uses the RerunOf value when it is non-empty and the PlateId value otherwise. A plate with
    /// RerunOf "P1" therefore sorts under the key "P1".
    /// </summary>
    public string SortOrderHelper => RerunOf.Value == string.Empty ? PlateId.Value : RerunOf.Value;
    public string InstrumentName { get; init; }

    public string FluidigmFile { get; init; }

    public string ChipBarcode { get; init; }

    public DateTime RunDate { get; init; }

    public IfcType IfcType { get; init; }

    public List<Sample> Samples { get; set; } = [];

    /// <summary>
    /// Each LOD/LQL table is keyed by assay LorlemexId and replaced with a new empty dictionary at
    /// the start of CalculateLod. The two quantified tables are filled only for AbsQ panels.
    /// </summary>
    public Dictionary<LorlemexId, double> Lod { get; private set; } = [];

    public Dictionary<LorlemexId, double> LodQuant { get; private set; } = [];
    
    public Dictionary<LorlemexId, double> LodPcNorm { get; private set; } = [];

    public Dictionary<LorlemexId, double> LqlPcNormNpx { get; private set; } = [];

    public Dictionary<LorlemexId, double> LqlQuant { get; private set; } = [];

    internal void LoadQcReviewed(bool value, string user)
    {
        QcReviewComplete = value;
        QcReviewCompletedBy = user;
    }

    internal void SetQcReviewed(bool value, string user)
    {
        QcReviewComplete = value;
        QcReviewCompletedBy = user;
    }
    
    /// <summary>
    /// Recomputes all five tables from scratch. Only negative controls that are valid contribute,
    /// and every assay in the panel gets an entry. A panel holding two assays with the same
    /// LorlemexId makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public void CalculateLod()
    {
        Lod = [];
        LodQuant = [];
        LodPcNorm = [];
        LqlPcNormNpx = [];
        LqlQuant = [];

        var samples = Samples.Where(s => s.Type == SampleType.NegCtrl && s.IsValid)
            .ToList();

        foreach (var assay in _panel.Assays)
        {
            // LOD is the mean of the non-NaN NPX values plus three times the assay's fixed SD. For
            // example, values 1.0, 1.2 and 1.4 with FixSd 0.1 give 1.2 + 0.3 = 1.5. With no usable
            // values, DefaultIfEmpty yields NaN, so the whole result is NaN.
            var lodNpx = samples.SelectMany(s => s.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId))
                .Select(dp => dp.NpxValue)
                .Where(npx => !double.IsNaN(npx))
                .DefaultIfEmpty(double.NaN)
                .Average() + (3d * assay.FixSd);
            
            Lod.Add(assay.LorlemexId, lodNpx);

            // Same formula, but applied to the PC-normalized NPX, which is the value LQL and the
            // data points use.
            var lodPcNormNpx = samples.SelectMany(s => s.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId))
                .Select(dp => dp.NpxPcNorm)
                .Where(npx => !double.IsNaN(npx))
                .DefaultIfEmpty(double.NaN)
                .Average() + (3d * assay.FixSd);
            
            LodPcNorm.Add(assay.LorlemexId, lodPcNormNpx);

            // LQL is derived from the PC-normalized LOD, while the quantified LOD below converts
            // the plain NPX LOD.
            var lqlNpx = CalculateLqlNpx(lodPcNormNpx, assay);

            LqlPcNormNpx.Add(assay.LorlemexId, lqlNpx);
            
            // Both quantified tables go through Calculate4Pl; for other normalization types they
            // stay empty.
            if (_panel.NormalizationType == NormalizationType.AbsQ)
            {
                LodQuant.Add(assay.LorlemexId, Statistics.Calculate4Pl(lodNpx, assay));
                
                LqlQuant.Add(assay.LorlemexId, Statistics.Calculate4Pl(lqlNpx, assay));
            }
        }
        
        // Runs after the loop so that every data point receives the complete tables.
        SetLodAndLql();
    }
    
    /// <summary>
    /// Returns the larger of the LOD and the assay's LLOQ, or NaN if either is NaN. For example,
    /// LOD 1.5 with Lloq 2.0 returns 2.0, and LOD 2.4 with Lloq 2.0 returns 2.4.
    /// </summary>
    public static double CalculateLqlNpx(double lodNpx, Assay assay)
    {
        if (double.IsNaN(lodNpx) || double.IsNaN(assay.Lloq))
        {
            return double.NaN;
        }

        return lodNpx > assay.Lloq ? lodNpx : assay.Lloq;
    }
    
    private void SetLodAndLql()
    {
        // Hands the same dictionaries to data points of every sample, not only to negative
        // controls; each data point looks up its own assay.
        Samples.SelectMany(s => s.GetAllDataPoints(false)).ToList().ForEach(dp =>
        {
            dp.SetLodPcNorm(LodPcNorm);
            dp.SetLql(LqlPcNormNpx);
        });
    }

    /// <summary>
    /// A panel can be set once and afterwards replaced only by one with the same Name; any other
    /// name throws SignatureException.
    /// </summary>
    public void SetPanel(Panel panel)
    {
        if (_panel != null && !_panel.Name.Equals(panel.Name))
        {
            throw new SignatureException("It is not allowed to change Panel type of a plate.");
        }

        // Joins active, excluded and undefined assays and sorts them by Index, so position i holds
        // the assay with Index i. This requires the indices to run 0..n-1 without gaps. Otherwise
        // a data point gets the wrong assay or an ArgumentOutOfRangeException.
        var allAssaysList = panel.Assays.Concat(panel.ExcludedAssays).Concat(panel.UndefinedAssays).OrderBy(a => a.Index).ToList();
        if (Samples != null)
        {
            foreach (var sample in Samples)
            {
                // Passes true to include data points that the other methods skip with false, so
                // every data point is rebound to the new panel's Assay object.
                foreach (var dataPoint in sample.GetAllDataPoints(true))
                {
                    dataPoint.Assay = allAssaysList[dataPoint.Assay.Index];
                }
            }
        }
        
        // Assigned only after remapping, so an exception above leaves the previous panel in place.
        _panel = panel;
    }

    public void CalculatePreNormalizationQc()
    {
        // A new calculator on each call; the five checks run in this order over the same sample
        // list, each working on the results the previous ones left on the samples.
        _preNormalizationCalculator = new PreNormalizationCalculator();
        _preNormalizationCalculator.ExtensionControlNaSamples(Samples);
        _preNormalizationCalculator.LineInChipSamples(Samples);
        _preNormalizationCalculator.CtQC(Samples);
        _preNormalizationCalculator.CtCap(Samples);
        _preNormalizationCalculator.CtQcReset(Samples);
    }

    public void CalculatePcNormalization()
    {
        // Builds a fresh normalization pipeline: reset NPX, extension normalization, PC
        // normalization against the panel, then set NPX from the PC-normalized values.
        _normalizationCalculator = new NormalizationCalculator(new MedianCalculator());
        _normalizationCalculator.ResetNpxValues(Samples);
        _normalizationCalculator.CalculateExtNorm(Samples);
        _normalizationCalculator.CalculateNpxPcNorm(Samples, _panel);
        NormalizationCalculator.SetNpxFromPcNorm(Samples);
    }
    
    public void CalculateIntensityNormalization(NormalizationMethod normalizationMethod)
    {
        _normalizationCalculator.CalculateIntensityNormalization(Samples, _panel, normalizationMethod);
    }

    /// <summary>
    /// CalculateControlDeviations fills the deviation tables before QcResult.SampleQc runs.
    /// Consequences are applied afterwards, to the samples now marked Failed.
    /// </summary>
    private void SampleQc()
    {
        CalculateControlDeviations();
        QcResult.SampleQc(_preNormalizationCalculator);
        SampleQcConsequences();
    }

    /// <summary>
    /// Only samples with IsValid count as replicates. Every per-assay metric is written into
    /// QcResult before QcResult.AssayQc evaluates that assay, and consequences follow right after.
    /// </summary>
    private void AssayQc()
    {
        var samples = Samples.Where(s => s.IsValid).ToList();

        var validSampleControls = samples.Where(s => SampleTypes.AllSampleControls.Contains(s.Type))
            .ToList();

        var validNegativeControls = samples.Where(s => SampleType.NegCtrl == s.Type)
            .ToList();

        var validPlateControls = samples.Where(s => SampleTypes.AllPlateControls.Contains(s.Type))
            .ToList();
        
        SampleControlPrecisionFallback(QcResult);
        
        var assays = _panel.Assays.Where(ass => !ass.InternalControl);
        foreach (var assay in assays)
        {
            foreach (var sampleControlType in SampleControlTypes.All)
            {
                // Sample-control types the assay does not use are skipped, so no metrics are
                // stored for them.
                var sampleControl = assay.SampleControlContext.Get(sampleControlType);
                if (!sampleControl.Use)
                {
                    continue;
                }
                
                ValidSampleControls(validSampleControls, sampleControl, assay);
                SampleControlAccuracy(validSampleControls, sampleControl, assay);
                SampleControlPrecision(validSampleControls, sampleControl, assay);
                SampleControlPrecisionThreshold(sampleControl, assay);
            }
            
            ValidNegativeControls(validNegativeControls, assay);
            
            foreach (var normalizerType in NormalizerTypes.All)
            {
                var normalizer = assay.NormalizerContext.Get(normalizerType);
                if (!normalizer.Use)
                {
                    continue;
                }
                
                ValidPlateControls(validPlateControls, normalizer, assay);
                
                PlateControlPrecision(validPlateControls, normalizer, assay);
            }
            
            QcResult.AssayQc(assay);
            
            AssayQcConsequences(assay.LorlemexId);
        }
    }

    /// <summary>
    /// Runs only when the panel defines no sample controls. It then computes a precision for the
    /// Sample control type on every non-internal assay, using whatever sample-control samples
    /// exist, and flags the result as using this fallback.
    /// </summary>
    private void SampleControlPrecisionFallback(QcResult qcResult)
    {
        if (_panel.SampleControlsExist())
        {
            return;
        }
        
        var samples = Samples.Where(s => s.IsValid).ToList();

        var validSampleControls = samples.Where(s => SampleTypes.AllSampleControls.Contains(s.Type))
            .ToList();
        
        var assays = _panel.Assays.Where(ass => !ass.InternalControl);
        foreach (var assay in assays)
        {
            var sampleControl = assay.SampleControlContext.Get(SampleControlType.Sample);
            
            SampleControlPrecision(validSampleControls, sampleControl, assay);
        }

        qcResult.IsUsingSampleControlPrecisionFallback = true;
    }

    /// <summary>
    /// Any fail level above Pass calls QcConsequences on that assay's data points in every sample.
    /// The lookup expects QcResult.AssayQc to have stored an entry for the assay.
    /// </summary>
    private void AssayQcConsequences(LorlemexId lorlemexId)
    {
        if (QcResult.AssayQcFail[lorlemexId] > AssayQcFail.Pass)
        {
            Samples.SelectMany(s => s.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId.Equals(lorlemexId)))
                .ToList().ForEach(dp => dp.QcConsequences());
        }
    }

    private void SampleQcConsequences()
    {
        Samples
            .Where(s => s.Failed)
            .SelectMany(s => s.GetAllDataPoints(false)).ToList().ForEach(dp => dp.QcConsequences());
    }
    
    /// <summary>
    /// Counts data points of this assay with a real NPX value in samples whose type maps to this
    /// normalizer; three matching samples with one NaN give 2.
    /// </summary>
    private void ValidPlateControls(List<Sample> validPlateControls, Normalizer normalizer, Assay assay)
    {
        var numberOfValidPlateControlReplicates = validPlateControls
            .Where(c => c.Type.ToNormalizerType() == normalizer.Type)
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId))
            .Count(dp => !double.IsNaN(dp.NpxValue));
                
        QcResult.ValidPlateControlReplicates.Add((assay, normalizer.Type), numberOfValidPlateControlReplicates);

    }
    
    /// <summary>
    /// Unlike the other replicate counts, this one tests the Ct QC status instead of whether NPX is
    /// NaN.
    /// </summary>
    private void ValidNegativeControls(List<Sample> validNegativeControls, Assay assay)
    {
        var numberOfValidNegativeControlReplicates = validNegativeControls
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId))
            .Count(dp => dp.CtQcStatus == CtQcStatus.Pass);
                
        QcResult.ValidNegativeControlReplicates.Add(assay, numberOfValidNegativeControlReplicates);
    }

    /// <summary>
    /// The CV is computed only from non-NaN NPX values of the matching control samples, keyed by
    /// assay and control type.
    /// </summary>
    private void SampleControlPrecision(List<Sample> validSampleControls, SampleControl sampleControl, Assay assay)
    {
        var npxValues = validSampleControls.Where(c => c.Type.ToSampleControlType() == sampleControl.Type)
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId && !double.IsNaN(dp.NpxValue)))
            .Select(d => d.NpxValue)
            .ToList();

        var precision = CvCalculations.CvNpx(npxValues);
                
        QcResult.SampleControlCv.Add((assay, sampleControl.Type), precision);
    }

    private void SampleControlPrecisionThreshold(SampleControl sampleControl, Assay assay)
    {
        QcResult.SampleControlCvThreshold.Add((assay, sampleControl.Type), sampleControl.PrecisionCv);
    }

    /// <summary>
    /// The median is taken over quantified values, not NPX, and accuracy compares it with the
    /// control's configured expected median. The stored median-concentration entry is that
    /// configured value.
    /// </summary>
    private void SampleControlAccuracy(List<Sample> validSampleControls, SampleControl sampleControl, Assay assay)
    {
        var medianConcentration = Statistics.MedianConcentration(validSampleControls
            .Where(c => c.Type.ToSampleControlType() == sampleControl.Type)
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId && !double.IsNaN(dp.QuantifiedValue))));

        var accuracyMedian = sampleControl.AccuracyMedian;
        var diff = sampleControl.AccuracyDiff;

        var accuracy = Statistics.Accuracy(medianConcentration, accuracyMedian);

        QcResult.SampleControlMedianConcentration.Add((assay, sampleControl.Type), accuracyMedian);
        QcResult.SampleControlAccuracyThreshold.Add((assay, sampleControl.Type), diff);
        QcResult.SampleControlAccuracy.Add((assay, sampleControl.Type), accuracy);
    }

    private void ValidSampleControls(List<Sample> validSampleControls, SampleControl sampleControl, Assay assay)
    {
        var numberOfValidSampleControlReplicates = validSampleControls
            .Where(c => c.Type.ToSampleControlType() == sampleControl.Type)
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId))
            .Count(dp => !double.IsNaN(dp.NpxValue));
                
        QcResult.ValidSampleControlReplicates.Add((assay, sampleControl.Type), numberOfValidSampleControlReplicates);
    }

    private void PlateControlPrecision(List<Sample> validPlateControls, Normalizer normalizer, Assay assay)
    {
        var npxValues = validPlateControls
            .Where(c => c.Type.ToNormalizerType() == normalizer.Type)
            .SelectMany(smpl => smpl.GetAllDataPoints(false).Where(dp => dp.Assay.LorlemexId == assay.LorlemexId && !double.IsNaN(dp.NpxValue)))
            .Select(d => d.NpxValue)
            .ToList();

        var precision = CvCalculations.CvNpx(npxValues);
        
        QcResult.PlateControlCvThreshold.Add((assay, normalizer.Type), normalizer.PrecisionCv);
        
        QcResult.PlateControlCv.Add((assay, normalizer.Type), precision);
    }

    /// <summary>
    /// Only non-failed samples take part, split into customer samples and external controls. Each
    /// median absolute deviation is multiplied by QcConstants.MedianAbsoluteDeviationConstant. This
    /// reads the deviation tables that SampleQc filled, so it fails if CalculateQc's order is
    /// changed.
    /// </summary>
    private void MedianAbsoluteDeviationInternalControls()
    {
        var validSamples = Samples.Where(smpl => !smpl.Failed).ToList();

        var validSamplesCustomer = validSamples.Where(smpl => smpl.Type == SampleType.Sample).ToList();
        var validExternalControlSamples = validSamples.Where(smpl => SampleTypes.AllExternalControls.Contains(smpl.Type)).ToList();

        CalculateAbsoluteDeviationMedian(validSamplesCustomer, out double incCtrlMedianCustomer, out double detCtrlMedianCustomer);
        CalculateAbsoluteDeviationMedian(validExternalControlSamples, out double incCtrlMedianControlSamples, out double detCtrlMedianControlSamples);
        
        QcResult.IncCtrlMedianAbsoluteDeviationCustomerSamples = QcConstants.MedianAbsoluteDeviationConstant * incCtrlMedianCustomer;
        QcResult.DetCtrlMedianAbsoluteDeviationCustomerSamples = QcConstants.MedianAbsoluteDeviationConstant * detCtrlMedianCustomer;
        
        QcResult.IncCtrlMedianAbsoluteDeviationControlSamples = QcConstants.MedianAbsoluteDeviationConstant * incCtrlMedianControlSamples;
        QcResult.DetCtrlMedianAbsoluteDeviationControlSamples = QcConstants.MedianAbsoluteDeviationConstant * detCtrlMedianControlSamples;
    }

    /// <summary>
    /// Samples without a deviation entry, or with NaN deviation, are dropped before the median. For
    /// example, deviations −0.2, 0.1 and 0.4 give absolute values 0.2, 0.1 and 0.4, with median
    /// 0.2. If none remain, the result is NaN.
    /// </summary>
    private void CalculateAbsoluteDeviationMedian(List<Sample> samples, out double absDevIncMedian, out double absDevDetMedian)
    {
        var absDeviationIncCtrlList = new List<double>();
        var absDeviationDetCtrlList = new List<double>();
        
        foreach (var sample in samples)
        {
            var success = QcResult.IncCtrlMedianDeviation.TryGetValue(sample, out var incCtrl);
            absDeviationIncCtrlList.Add(success ? Math.Abs(incCtrl) : double.NaN);
                 
            success = QcResult.DetCtrlMedianDeviation.TryGetValue(sample, out var detCtrl);
            absDeviationDetCtrlList.Add(success ? Math.Abs(detCtrl) : double.NaN);
        }
                
        absDevIncMedian = absDeviationIncCtrlList.Where(val => !double.IsNaN(val)).DefaultIfEmpty(double.NaN).Median();
        absDevDetMedian = absDeviationDetCtrlList.Where(val => !double.IsNaN(val)).DefaultIfEmpty(double.NaN).Median();
    }

    /// <summary>
    /// Only customer samples count. The threshold is the floor of count × fraction, so with a
    /// fraction of 0.25, 45 samples give floor(11.25) = 11.
    /// </summary>
    private void NumberOfWarnedOrFailedSamples()
    {
        var samples = Samples.Where(s => s.Type == SampleType.Sample).ToList();
        QcResult.WarnedOrFailedSampleCount = samples.Count(s => s.Warned || s.Failed);
        QcResult.WarnedOrFailedSampleThreshold = (int)Math.Floor(samples.Count * QcLimits.MaximumFractionFlaggedSamples);
    }

    /// <summary>
    /// Only Category0 assays are considered, and each is counted at most once: a failed assay is
    /// counted and skips the warn check. The threshold is the floor of the Category0 count times
    /// the allowed fraction.
    /// </summary>
    private void NumberOfWarnedOrFailedAssays()
    {
        var warnPlus = 0;
        var assays = _panel.Assays.Where(a => a.Category.Equals(AssayCategory.Category0));
        foreach (var assay in assays)
        {
            if (QcResult.AssayQcFail.TryGetValue(assay.LorlemexId, out var assayQcFail) && assayQcFail > AssayQcFail.Pass)
            {
                warnPlus++;
                continue;
            }
            
            if (QcResult.AssayQcWarn.TryGetValue(assay.LorlemexId, out var assayQcWarn) && assayQcWarn > AssayQcWarn.Pass)
            {
                warnPlus++;
            }
        }

        QcResult.WarnedOrFailedAssaysCount = warnPlus;
        QcResult.WarnedOrFailedAssaysThreshold = (int)Math.Floor(_panel.Assays.Count(a => a.Category.Equals(AssayCategory.Category0)) * QcLimits.MaximumFractionFlaggedAssays);
    }
    
    /// <summary>
    /// For each sample-control type the panel uses, counts samples of that type that are neither
    /// failed nor warned.
    /// </summary>
    private void NumberOfValidSampleControlReplicates()
    {
        var sampleControlTypes = SampleControlTypes.All.Where(scType => _panel.IsSampleControlInUse(scType));

        foreach (var scType in sampleControlTypes)
        {
            QcResult.SampleControlCount.Add(scType, Samples.Where(s => SampleTypes.AllSampleControls.Contains(s.Type) && !s.Failed && !s.Warned)
                .Select(s => s.Type)
                .Count(sampleControlType => sampleControlType.ToSampleControlType() == scType));
        }
    }
    
    /// <summary>
    /// Same count as above for plate controls, one entry per normalizer type in use.
    /// </summary>
    private void NumberOfValidPlateControlReplicates()
    {
        var normalizerTypes = NormalizerTypes.All.Where(normalizerType => _panel.IsNormalizerInUse(normalizerType));

        foreach (var normalizerType in normalizerTypes)
        {
            QcResult.PlateControlCount.Add(normalizerType, Samples.Where(s => SampleTypes.AllPlateControls.Contains(s.Type) && !s.Failed && !s.Warned)
                .Select(s => s.Type)
                .Count(plateControlType => plateControlType.ToNormalizerType() == normalizerType));
        }
    }

    /// <summary>
    /// Uses IsValid, the same filter that CalculateLod and AssayQc apply to negative controls.
    /// </summary>
    private void NumberOfValidNegativeControlReplicates()
    {
        QcResult.NegativeControlCount = Samples.Count(s => s.Type == SampleType.NegCtrl && s.IsValid);
    }

    /// <summary>
    /// Gathers the run-level counts and deviations first, then lets QcResult.RunQc evaluate them.
    /// </summary>
    private void RunQc()
    {
        MedianAbsoluteDeviationInternalControls();
        NumberOfWarnedOrFailedSamples();
        NumberOfWarnedOrFailedAssays();
        NumberOfValidSampleControlReplicates();
        NumberOfValidPlateControlReplicates();
        NumberOfValidNegativeControlReplicates();
        QcResult.RunQc();
    }

    /// <summary>
    /// Replaces QcResult entirely, discarding earlier automatic results. Manual decisions are
    /// applied at data-point, sample and assay level in that order. It must run before CalculateQc,
    /// which writes into the new QcResult.
    /// </summary>
    public void ManualQc(ManualQcState state)
    {
        if (state != null)
        {
            _manualQcState = state;
        }
        
        QcResult = new QcResult(_panel, Samples);
        QcResult.DataPointQc(_manualQcState);
        QcResult.SampleQcManual(_manualQcState);
        QcResult.AssayQcManual(_manualQcState);
    }

    /// <summary>
    /// SampleQc must precede AssayQc and RunQc, because it sets sample failure and the deviation
    /// tables they read.
    /// </summary>
    public void CalculateQc()
    {
        SampleQc();
        AssayQc();
        RunQc();
    }

    #region Helpers

    private void CalculateControlDeviations()
    {
        var medianCalculator = new MedianCalculator();
        // Despite the variable name, this list includes failed customer samples, so every one gets
        // a deviation entry, while the medians use only the non-failed ones.
        var validSamples = Samples.Where(smpl => smpl.Type == SampleType.Sample).ToList();
        var validExternalControlSamples = Samples.Where(smpl => SampleTypes.AllExternalControls.Contains(smpl.Type)).ToList();

        // Calculate medians based on Pass and Warn samples
        QcResult.IncCtrlCustomerSamplesMedian = medianCalculator.NpxPcNorm(_panel.IncCtrl().LorlemexId, validSamples.Where(s => !s.Failed));
        QcResult.DetCtrlCustomerSamplesMedian = medianCalculator.NpxPcNorm(_panel.DetCtrl().LorlemexId, validSamples.Where(s => !s.Failed));
        QcResult.IncCtrlControlSamplesMedian = medianCalculator.NpxPcNorm(_panel.IncCtrl().LorlemexId, validExternalControlSamples.Where(s => !s.Failed));
        QcResult.DetCtrlControlSamplesMedian = medianCalculator.NpxPcNorm(_panel.DetCtrl().LorlemexId, validExternalControlSamples.Where(s => !s.Failed));

        // Calculate deviation for all samples - Samples with Failed QC will have deviation = NaN
        foreach (var sample in validSamples)
        {
            AddControlDeviation(sample, QcResult.IncCtrlCustomerSamplesMedian, QcResult.DetCtrlCustomerSamplesMedian);
        }

        foreach (var sample in validExternalControlSamples)
        {
            AddControlDeviation(sample, QcResult.IncCtrlControlSamplesMedian, QcResult.DetCtrlControlSamplesMedian);
        }
    }

    /// <summary>
    /// Each sample may be added once per QcResult; adding the same sample again makes the deviation
    /// tables reject the duplicate key if they are dictionaries.
    /// </summary>
    private void AddControlDeviation(Sample sample, double incCtrlMedian, double detCtrlMedian)
    {
        QcResult.IncCtrlMedianDeviation.Add(sample, ControlDeviation(_panel.IncCtrl().LorlemexId, sample, incCtrlMedian));
        QcResult.DetCtrlMedianDeviation.Add(sample, ControlDeviation(_panel.DetCtrl().LorlemexId, sample, detCtrlMedian));
    }

    /// <summary>
    /// Requires exactly one data point for the control assay in the sample, otherwise Single throws
    /// InvalidOperationException. For example, NpxPcNorm 5.3 against median 5.0 with a passing Ct
    /// status gives 0.3.
    /// </summary>
    private static double ControlDeviation(LorlemexId lorlemexId, Sample sample, double median)
    {
        var dataPoint = sample.GetAllDataPoints(false).Single(dp => dp.Assay.LorlemexId == lorlemexId);
        return dataPoint.CtQcStatus <= CtQcStatus.Pass ? dataPoint.NpxPcNorm - median : double.NaN;
    }

    /// <summary>
    /// Calculate anova statistics per assay or column
    /// </summary>
    /// <param name="displayType">Normalized or NonNormal data</param>
    /// <returns>Object with count and total of assays/columns</returns>
    public AnovaResult CalculateRowAnova(DisplayType displayType)
    {
        var anovaResult = new AnovaResult
        {
            AssayCount = 0,
            TotalAssays = 0
        };
        
        var countPassedAssays = 0;
        var countTotalAssays = 0;
        
        // Statistics.Anova takes a plate collection, so this single plate is wrapped in a list.
        var plates = new List<Plate> {this};

        var assays = _panel.Assays.Where(ass => !ass.InternalControl);
        foreach (var assay in assays)
        {
            try
            {
                // The total is incremented before Anova runs, so an assay whose calculation throws
                // still counts toward TotalAssays but never toward AssayCount.
                countTotalAssays++;
                var value = Statistics.Anova(plates, assay, AnovaType.Row, displayType);
                // An assay counts as passed when the returned value is a number below 0.05; NaN
                // never passes.
                if (!double.IsNaN(value) && value < 0.05)
                {
                    countPassedAssays++;
                }
            }
            catch
            {
                // ignored
            }
        }

        anovaResult.AssayCount = countPassedAssays;
        anovaResult.TotalAssays = countTotalAssays;
        
        return anovaResult;
    }

    /// <summary>
    /// Calculate anova statistics per assay or column
    /// </summary>
    /// <param name="displayType">Normalized or NonNormal data</param>
    /// <returns>Object with count and total of assays/columns</returns>
    public AnovaResult CalculateColumnAnova(DisplayType displayType)
    {
        var anovaResult = new AnovaResult
        {
            AssayCount = 0,
            TotalAssays = 0,
        };
        
        var countPassedAssays = 0;
        var countTotalAssays = 0;

        var assays = _panel.Assays.Where(ass => !ass.InternalControl);
        foreach (var assay in assays)
        {
            try
            {
                countTotalAssays++;
                // Identical to the row version except for AnovaType.Column and an array as the
                // plate collection.
                var value = Statistics.Anova(new[] {this}, assay, AnovaType.Column, displayType);
                if (!double.IsNaN(value) && value < 0.05)
                {
                    countPassedAssays++;
                }
            }
            catch
            {
                // ignored
            }
        }

        anovaResult.AssayCount = countPassedAssays;
        anovaResult.TotalAssays = countTotalAssays;
        
        return anovaResult;
    }

    /// <summary>
    /// By default the caller gets a copy, and edits reach the plate only through
    /// UpdateManualQcState. With copy false, the live object is returned and edits to it affect the
    /// next ManualQc.
    /// </summary>
    public ManualQcState? GetManualQcState(bool copy = true)
    {
        if (!copy)
        {
            return _manualQcState;
        }
        
        return _manualQcState.Copy();
    }

    /// <summary>
    /// Stores the reference itself; the plate then shares the object with the caller.
    /// </summary>
    public void UpdateManualQcState(ManualQcState state)
    {
        _manualQcState = state;
    }


    /// <summary>
    /// Reads _panel, so it throws NullReferenceException before SetPanel.
    /// </summary>
    public override string ToString()
    {
        return PlateId.Value + " (" + _panel.Name + ")";
    }

    /// <summary>
    /// Disposes every sample and then sets Samples to null, after which any member that reads
    /// Samples throws NullReferenceException.
    /// </summary>
    public void Dispose()
    {
        foreach (var sample in Samples)
        {
            sample.Dispose();
        }
        
        Samples.Clear();
        Samples = null!;
    }

    #endregion
}
