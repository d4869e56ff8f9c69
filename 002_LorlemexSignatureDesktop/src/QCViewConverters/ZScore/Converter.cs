/*
 * Builds data for a per-sample box plot. The selected plates are passed to a summing step that
 * adds up each valid customer sample's non-NaN data points for the chosen display type, for either
 * one assay or all of them. Each plate with at least one plotted sample gets a consecutive slot on
 * the x axis, and its samples are spread across that slot. Y values are capped at 1e15.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Models.Plots.ZScore;

namespace Lorlemex.Signature.Desktop.QCViewConverters.ZScore;

public static class Converter
{
    public static BoxPlotInfo GenerateData(Project project, RunUnitId? runUnitId, PanelId? selectedPanelId, DisplayType displayType, string assayDisplayName)
    {
        var plates = GetPlatesToDisplay(project, runUnitId, selectedPanelId);
        var boxPlotInfo = new BoxPlotInfo(GenerateSampleSumData(plates, displayType, assayDisplayName));

        return boxPlotInfo;
    }

    /// <summary>
    /// Each key is a new one-entry dictionary from run unit id to plate id. Keys are therefore told
    /// apart by reference, not by their contents.
    /// </summary>
    private static Dictionary<Dictionary<RunUnitId, PlateId>, Dictionary<SampleId, ScottPlot.Coordinates>> GenerateSampleSumData(List<Plate> plates, DisplayType displayType, string assayDisplayName)
    {
        var data = new Dictionary<Dictionary<RunUnitId, PlateId>, Dictionary<SampleId, ScottPlot.Coordinates>>();

        // offset only advances when a plate is added, so slots stay contiguous even when plates
        // are skipped.
        var offset = 0;
        foreach (var plate in plates)
        {
            var plateSamples = new Dictionary<SampleId, ScottPlot.Coordinates>();
            var plateIdMap = new Dictionary<RunUnitId, PlateId>();
            var validSamples = plate.Samples.Where(s => s.IsValid && s.Type == SampleType.Sample).ToList();

            // numSamples also counts samples that are skipped later, so spacing within a slot
            // depends on all valid samples.
            var numSamples = validSamples.Count;
            var sampleNumber = 0;
            foreach (var sample in validSamples)
            {
                // The string "All assays" matches every data point. Any other value is compared
                // with the DisplayName of the data point's assay after casting it to Assay.
                var nonNanDataPoints = sample.GetAllDataPoints(false).Where(dp => !dp.IsNaN(displayType) && (assayDisplayName == "All assays" || ((Assay)dp.Assay).DisplayName == assayDisplayName)).ToList();
                if (nonNanDataPoints.Count == 0)
                {
                    // The position still advances, so later samples keep the place they would have
                    // had.
                    sampleNumber++;
                    continue;
                }

                var sum = GetSum(displayType, nonNanDataPoints);
                // Sample 2 of 4 in slot 1 gives 0.5*0.5 + 0.25 - 0.5 + 1 = 1.0. In general x lies
                // between offset-0.25 and offset+0.25.
                var xValue = GetXValue(sampleNumber / (double) numSamples, offset);
                var yValue = GetYValue(sum);
                plateSamples.Add(sample.SampleId, new ScottPlot.Coordinates(xValue, yValue));
                sampleNumber++;
            }

            plateIdMap.Add(plate.Id, plate.PlateId);
            // plateIdMap always holds one entry at this point, so only a plate with no plotted
            // samples is skipped.
            if (plateIdMap.Count == 0 || plateSamples.Count == 0)
            {
                continue;
            }
            data.Add(plateIdMap, plateSamples);
            offset++;
        }

        return data;
    }

    private static double GetSum(DisplayType displayType, List<DataPoint> dataPoints)
    {
        // CtValue sums CtCap. An unknown display type throws ArgumentException when the first data
        // point is evaluated.
        return dataPoints.Sum(dp => displayType switch
        {
            DisplayType.NpxValue => dp.NpxValue,
            DisplayType.Quantified => dp.QuantifiedValue,
            DisplayType.CtValue => dp.CtCap,
            _ => throw new ArgumentException($"Invalid display type: {displayType}")
        });
    }

    private static double GetXValue(double index, int offset)
    {
        return (index * (1 / 2.0) + 1 / 4.0) - 1 / 2.0 + offset;
    }

    private static double GetYValue(double sum)
    {
        // A NaN sum also fails the comparison and becomes 1e15.
        return sum < 1e15 ? sum : 1e15;
    }

    private static List<Plate> GetPlatesToDisplay(Project project, RunUnitId? runUnitId, PanelId? selectedPanelId)
    {
        var plates = new List<Plate>();
        if (runUnitId != null)
        {
            // With a run unit given, only that plate is shown and the panel filter is ignored.
            plates.Add(project.GetPlateByRunUnitId(runUnitId.Value));
        }
        else
        {
            // Otherwise the included plates whose panel matches selectedPanelId are shown, ordered
            // by sort order helper.
            plates.AddRange(project.GetPlates(PlateFilter.IncludedPlates).Where(p => p.PanelId.Equals(selectedPanelId)).OrderBy(p => p.SortOrderHelper).ToList());
        }

        return plates;
    }
}
