using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

/// <summary>
/// Holds quality calls and annotations, indexed as Samples[sample].QualityResults[assay].
/// </summary>
internal class QualityResultData
{
    internal List<string> SampleAnnotations { get; } = new List<string>();
    internal List<string> AssayAnnotations { get; } = new List<string>();
    internal List<QualityResultDataSample> Samples { get; } = new List<QualityResultDataSample>();

    /// <summary>
    /// Every slot is filled up front with "" or Pass, so importers can assign by index.
    /// </summary>
    internal QualityResultData(int numSamples, int numAssays)
    {
        foreach (var sampleIndex in Enumerable.Range(0, numSamples))
        {
            Samples.Add(new QualityResultDataSample(numAssays));
            SampleAnnotations.Add("");
        }

        foreach (var assayIndex in Enumerable.Range(0, numAssays))
        {
            AssayAnnotations.Add("");
        }
    }
}

internal class QualityResultDataSample
{
    internal List<QualityResult> QualityResults { get; } = [];

    internal QualityResultDataSample(int numAssays)
    {
        foreach (var assayIndex in Enumerable.Range(0, numAssays))
        {
            QualityResults.Add(QualityResult.Pass);
        }
    }
}
