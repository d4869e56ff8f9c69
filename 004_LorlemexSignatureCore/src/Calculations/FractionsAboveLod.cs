using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Core.Calculations;

public static class FractionsAboveLod
{
    /// <summary>
    /// Calculates and returns the fraction of samples that are above the LOD in a given panel using project.Plates.
    /// </summary>
    public static IEnumerable<FractionAboveLod> CalculateFractionsAboveLod(this Project project, PanelId panelId)
    {
        // Only plates that pass the project's plate filter and belong to the given panel are used.
        var plates = project.GetPlates(filter: PlateFilter.IncludedPlates).Where(p => p.PanelId == panelId);
        var samples = plates.SelectMany(p => p.Samples);
        var panel = project.GetSelectedPanel(panelId);
        return Calculate(panel.Assays, samples);
    }

    /// <summary>
    /// Calculates and returns the fraction of samples that are above the LOD in a given panel.<br/><br/>
    /// 
    /// Select only samples and not controls as they would mess with the calculation<br/>
    /// Select assays where AssayType is one of two of the assays keys<br/>
    /// Check to verify that the assay is in accordance of, i.e. has met, the LOD (assay.npxPcNorm > assay.lodPcNorm)<br/>
    /// And at last....<br/>
    /// Calculate the fraction among the samples which the condition equals true
    /// </summary>
    public static List<FractionAboveLod> Calculate(IEnumerable<Assay> assays, IEnumerable<Sample> samples)
    {
        // Only Target and Control assays are reported; other categories get no entry.
        var filteredAssays = assays.Where(a => a.Category == AssayCategory.Category0 || a.Category == AssayCategory.Category1);

        var filteredSamples = samples.Where(s => s.Type == SampleType.Sample).ToArray();
        var n = filteredSamples.Length;

        var fractionsAboveLod = new List<FractionAboveLod>();
        foreach (var assay in filteredAssays)
        {
            // Single throws if a sample has zero or several datapoints for the assay.
            var dataPoints = filteredSamples.Select(s => s.GetAllDataPoints(false).Single(d => d.Assay.LorlemexId == assay.LorlemexId)).ToArray();
            // A datapoint counts only when both values are numbers and NPX is strictly above the
            // LOD; equal values count as below.
            double count = dataPoints.Count(d => !double.IsNaN(d.NpxPcNorm) && !double.IsNaN(d.LodPcNorm) && d.NpxPcNorm > d.LodPcNorm);
            var fractionAboveLod = new FractionAboveLod
            {
                Assay = assay,
                Value = count / n
            };
            fractionsAboveLod.Add(fractionAboveLod);
        }

        return fractionsAboveLod;
    }
}
