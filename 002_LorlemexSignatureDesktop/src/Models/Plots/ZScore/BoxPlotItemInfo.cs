/*
 * Summarizes one plate's per-sample sums for a box plot. The Y values of the coordinates give the
 * minimum, the maximum and three quartiles. The sample-to-coordinate pairs are kept so individual
 * points can be drawn.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using ScottPlot;
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Desktop.Models.Plots.ZScore;

public class BoxPlotItemInfo
{
    public readonly double Q1;
    public readonly double Q2;
    public readonly double Q3;
    public readonly double min;
    public readonly double max;
    public readonly List<KeyValuePair<SampleId, Coordinates>> SampleSumCoordinates;
    public readonly PlateId PlateId;

    public BoxPlotItemInfo(Dictionary<SampleId, Coordinates> sampleSums, PlateId plateId)
    {
        // Only the Y coordinate enters the statistics. An empty dictionary makes Max and Min
        // throw.
        List<double> sums = sampleSums.Values.Select(s => s.Y).ToList();
        List<KeyValuePair<SampleId, Coordinates>> sampleSumCoordinates = sampleSums.ToList();

        max = sums.Max();
        min = sums.Min();
        Q1 = sums.Quartile(1);
        Q2 = sums.Quartile(2);
        Q3 = sums.Quartile(3);
        SampleSumCoordinates = sampleSumCoordinates;
        PlateId = plateId;
    }
}
