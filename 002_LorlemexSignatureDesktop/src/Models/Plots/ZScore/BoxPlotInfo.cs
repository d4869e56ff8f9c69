namespace Lorlemex.Signature.Desktop.Models.Plots.ZScore;

using Core;
using Lorlemex.Signature.Common;

using ScottPlot;

/// <summary>
///     Class that holds plate information grouped by RUid and sums of plate info
///     grouped by plate id.
/// </summary>
public class BoxPlotInfo
{
    /// <summary>
    /// Average of all Z-scores.
    /// </summary>
    public double Average { get; init; }
    public double StdDev { get; init; }
    public List<BoxPlotItemInfo> BoxPlotInfos { get; } = [];

    /// <summary>
    /// Each key is a dictionary; only its first value is used as the plate id of the box.
    /// </summary>
    public BoxPlotInfo(Dictionary<Dictionary<RunUnitId, PlateId>, Dictionary<SampleId, Coordinates>> plateSampleSumData)
    {
        foreach (var plateId in plateSampleSumData.Keys)
        {
            // Keys come from the same dictionary, so the lookup always succeeds. Plates with no
            // samples get no box.
            if (!plateSampleSumData.TryGetValue(plateId, out var samples) || samples.Values.Count == 0)
            {
                continue;
            }
            BoxPlotInfos.Add(
                new BoxPlotItemInfo(
                    samples,
                    plateId.Values.First()));
        }

        // Get all the Z-Scores and calculate the average and standard deviation
        var allZScores = plateSampleSumData.SelectMany(plateDict => plateDict.Value)
            .Select(sampleDict => sampleDict.Value.Y)
            .ToList();

        // With no Z-scores at all, Average and StdDev keep their default of 0.
        if (allZScores.Count == 0)
        {
            return;
        }

        Average = allZScores.Average();
        StdDev = allZScores.StdDev();
    }

    /// <summary>
    /// Empty instance: no boxes, Average and StdDev are 0.
    /// </summary>
    public BoxPlotInfo()
    {
    }
}
