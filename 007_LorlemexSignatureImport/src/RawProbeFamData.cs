/*
 * Builds a fixed sample-by-assay grid of empty integer lists. Each sample gets one assay holder
 * per index, so any Samples[s].Assays[a] within the given counts exists before readings are
 * appended to it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Import;

/// <summary>
/// Holds raw probe readings as Samples[sample].Assays[assay].Values. Each Values list starts empty,
/// one entry per cycle.
/// </summary>
internal class RawProbeFamData
{
    internal List<RawProbeFamDataSample> Samples { get; } = new List<RawProbeFamDataSample>();

    /// <summary>
    /// Counts of zero leave the lists empty, and a negative count makes Enumerable.Range throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal RawProbeFamData(int numSamples, int numAssays)
    {
        foreach (var sampleIndex in Enumerable.Range(0, numSamples))
        {
            Samples.Add(new RawProbeFamDataSample(numAssays));
        }
    }
}

internal class RawProbeFamDataSample
{
    internal List<RawProbeFamDataAssay> Assays { get; } = [];

    internal RawProbeFamDataSample(int numAssays)
    {
        foreach (var assayIndex in Enumerable.Range(0, numAssays))
        {
            Assays.Add(new RawProbeFamDataAssay());
        }
    }
}

internal class RawProbeFamDataAssay
{
    internal List<int> Values { get; } = [];
}
