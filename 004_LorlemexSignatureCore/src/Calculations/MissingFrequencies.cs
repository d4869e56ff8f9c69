using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Core.Calculations;

/// <summary>
/// For each assay of a panel, the fractions of the customer samples on the included plates that
/// have no NPX value (MissingData), whose NPX lies outside the limits of quantification
/// (OutsideLoq), or whose lower limit of quantification is unknown (LoqUndefined).
/// </summary>
public static class MissingFrequencies
{
    public static IEnumerable<MissingFrequency> CalculateMissingFrequency(this Project project, PanelId panelId)
    {
        var samples = project.GetPlates(PlateFilter.IncludedPlates).Where(p => p.PanelId == panelId)
            .SelectMany(p => p.Samples).Where(s => s.Type == SampleType.Sample).ToList();
        var n = (double)samples.Count;

        return project.GetSelectedPanel(panelId).Assays.Where(a => !a.InternalControl).Select(assay =>
        {
            var dataPoints = samples.Select(s => s.DataPointForAssay(assay.LorlemexId)).ToList();
            var present = dataPoints.Where(dp => !double.IsNaN(dp.NpxPcNorm)).ToList();
            return new MissingFrequency
            {
                Assay = assay,
                MissingData = (dataPoints.Count - present.Count) / n,
                LoqUndefined = present.Count(dp => double.IsNaN(dp.LqlNpx)) / n,
                OutsideLoq = present.Count(dp => dp.BelowLql() == true || dp.AboveUloq() == true) / n,
            };
        }).ToList();
    }

    /// <summary>The assays quantified within the limits of quantification in more than half of the samples.</summary>
    public static DetectedProteins DetectedWithinLoq(this IEnumerable<MissingFrequency> missingFrequencies)
    {
        var list = missingFrequencies.ToList();
        return new DetectedProteins { Value = list.Count(m => 1 - m.Value > 0.5), NumberOfAssays = list.Count };
    }

    /// <summary>The assays with NPX above the limit of detection in more than 75% of the samples.</summary>
    public static DetectedProteins DetectedAboveLod(this IEnumerable<FractionAboveLod> fractionsAboveLod)
    {
        var list = fractionsAboveLod.ToList();
        return new DetectedProteins { Value = list.Count(f => f.Value > 0.75), NumberOfAssays = list.Count };
    }
}
