using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core.Calculations;

/// <summary>
/// The QC and Ct preparation that runs on a plate's samples before normalization. It needs the
/// data point QC flags, so QcResult.DataPointQc must have run first.
/// </summary>
public class PreNormalizationCalculator
{
    /// <summary>
    /// A sample fails the line-in-chip check when more than this many of its data points failed
    /// in the instrument.
    /// </summary>
    private const int MaximumFailedDataPoints = 5;

    public ISet<Sample> LineInChipFailedSamples { get; } = new HashSet<Sample>();
    public ISet<Sample> ExtensionControlNaFailedSamples { get; } = new HashSet<Sample>();

    /// <summary>
    /// Samples whose Extension Control has no usable Ct, so they cannot be normalized.
    /// </summary>
    public void ExtensionControlNaSamples(List<Sample> samples)
    {
        foreach (var sample in samples)
        {
            var extCtrl = sample.GetAllDataPoints(false).FirstOrDefault(IsExtCtrl);
            if (extCtrl is null || double.IsNaN(extCtrl.CtRaw) || IsFailed(extCtrl))
                ExtensionControlNaFailedSamples.Add(sample);
        }
    }

    public void LineInChipSamples(List<Sample> samples)
    {
        foreach (var sample in samples)
        {
            var failed = sample.GetAllDataPoints(false).Count(dp =>
                dp.DataPointQcFail.HasFlag(DataPointQcFail.QcDataPointInstrumentFail) ||
                dp.DataPointQcFail.HasFlag(DataPointQcFail.QcDataPointValue999));
            if (failed > MaximumFailedDataPoints)
                LineInChipFailedSamples.Add(sample);
        }
    }

    /// <summary>
    /// A reading the instrument flagged (but did not fail) gets the Flag status, every other reading
    /// with a Ct passes.
    /// </summary>
    public void CtQC(List<Sample> samples)
    {
        foreach (var dp in samples.SelectMany(s => s.GetAllDataPoints(false)))
        {
            dp.CtQcStatus = double.IsNaN(dp.CtRaw) ? CtQcStatus.Na
                : dp.QualityResult is QualityResult.Flag or QualityResult.Weak ? CtQcStatus.Flag
                : CtQcStatus.Pass;
        }
    }

    /// <summary>
    /// A Ct above the assay's background cap is background signal, so it is set to the cap. An
    /// assay without a cap keeps the raw Ct.
    /// </summary>
    public void CtCap(List<Sample> samples)
    {
        foreach (var dp in samples.SelectMany(s => s.GetAllDataPoints(false)))
        {
            var cap = dp.Assay is Assay assay ? assay.BackgroundCap : double.NaN;
            dp.CtCap = !double.IsNaN(cap) && dp.CtRaw > cap ? cap : dp.CtRaw;
        }
    }

    /// <summary>
    /// A reading that failed QC has no Ct QC status.
    /// </summary>
    public void CtQcReset(List<Sample> samples)
    {
        foreach (var dp in samples.SelectMany(s => s.GetAllDataPoints(false)).Where(IsFailed))
        {
            dp.CtQcStatus = CtQcStatus.Na;
        }
    }

    internal static bool IsExtCtrl(DataPoint dp) => dp.Assay is Assay { AssayType: AssayType.ExtCtrl };

    internal static bool IsFailed(DataPoint dp) => dp.DataPointQcFail > DataPointQcFail.Pass;
}
