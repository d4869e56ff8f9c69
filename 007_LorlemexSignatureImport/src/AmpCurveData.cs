/*
 * Builds a fixed-shape grid of float lists, one per sample and assay. Every assay's Values list
 * starts empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Import;

internal class AmpCurveData
{
    internal List<AmpCurveDataSample> Samples { get; } = new List<AmpCurveDataSample>();

    /// <summary>
    /// A count of zero yields no samples, and a negative count makes Enumerable.Range throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal AmpCurveData(int numSamples, int numAssays)
    {
        foreach (var sampleIndex in Enumerable.Range(0, numSamples))
        {
            Samples.Add(new AmpCurveDataSample(numAssays));
        }
    }
}

internal class AmpCurveDataSample
{
    internal List<AmpCurveDataAssay> Assays { get; } = [];

    internal AmpCurveDataSample(int numAssays)
    {
        foreach (var assayIndex in Enumerable.Range(0, numAssays))
        {
            Assays.Add(new AmpCurveDataAssay());
        }
    }
}

internal class AmpCurveDataAssay
{
    internal List<float> Values { get; } = [];
}
