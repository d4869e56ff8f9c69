using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Core.Calculations;

/// <summary>
/// Turns capped Ct values into NPX:
/// ExtNorm (dCt) = Ct of the assay - Ct of the sample's Extension Control;
/// PcNorm (ddCt) = ExtNorm - median ExtNorm of the plate controls the assay uses;
/// NpxPcNorm = the assay's correction factor - PcNorm;
/// NpxIntNorm = NpxPcNorm - median NpxPcNorm of the plate's customer samples.
/// Failed readings and samples without an Extension Control get NaN.
/// </summary>
public class NormalizationCalculator(IMedians medians)
{
    public void ResetNpxValues(List<Sample> samples)
    {
        foreach (var dp in samples.SelectMany(s => s.GetAllDataPoints(false)))
        {
            dp.QcConsequences();
        }
    }

    public void CalculateExtNorm(List<Sample> samples)
    {
        foreach (var sample in samples)
        {
            var dataPoints = sample.GetAllDataPoints(false);
            var extCtrl = dataPoints.FirstOrDefault(PreNormalizationCalculator.IsExtCtrl);
            foreach (var dp in dataPoints)
            {
                dp.ExtNorm = extCtrl is null || PreNormalizationCalculator.IsFailed(extCtrl) || PreNormalizationCalculator.IsFailed(dp)
                    ? double.NaN
                    : dp.CtCap - extCtrl.CtCap;
            }
        }
    }

    public void CalculateNpxPcNorm(List<Sample> samples, Panel panel)
    {
        foreach (var assay in panel.Assays)
        {
            var normalizerTypes = assay.NormalizerContext.Normalizers.Where(n => n.Use).Select(n => n.Type).ToList();
            var plateControls = samples.Where(s => SampleTypes.AllPlateControls.Contains(s.Type)
                                                   && normalizerTypes.Contains(s.Type.ToNormalizerType()));
            // An assay that uses no plate control is not plate-control normalized.
            var median = normalizerTypes.Count == 0 ? 0d : medians.ExtNorm(assay.LorlemexId, plateControls);

            foreach (var dp in DataPoints(samples, assay.LorlemexId))
            {
                dp.PcNorm = dp.ExtNorm - median;
                dp.NpxPcNorm = assay.CorrectionFactor - dp.PcNorm;
            }
        }
    }

    public static void SetNpxFromPcNorm(List<Sample> samples)
    {
        foreach (var dp in samples.SelectMany(s => s.GetAllDataPoints(false)))
        {
            dp.NpxValue = dp.NpxPcNorm;
        }
    }

    /// <summary>
    /// Always computes NpxIntNorm; the NPX values take it only for intensity normalization.
    /// </summary>
    public void CalculateIntensityNormalization(List<Sample> samples, Panel panel, NormalizationMethod normalizationMethod)
    {
        var customerSamples = samples.Where(s => s.Type == SampleType.Sample).ToList();
        foreach (var assay in panel.Assays)
        {
            var median = medians.NpxPcNorm(assay.LorlemexId, customerSamples);
            foreach (var dp in DataPoints(samples, assay.LorlemexId))
            {
                dp.NpxIntNorm = dp.NpxPcNorm - median;
                if (normalizationMethod == NormalizationMethod.IntensityNormalized)
                    dp.NpxValue = dp.NpxIntNorm;
            }
        }
    }

    private static IEnumerable<DataPoint> DataPoints(List<Sample> samples, LorlemexId lorlemexId) =>
        samples.SelectMany(s => s.GetAllDataPoints(false)).Where(dp => dp.Assay.LorlemexId == lorlemexId);
}
