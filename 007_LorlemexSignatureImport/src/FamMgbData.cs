/*
 * Preallocates a samples-by-assays table of Ct values set to 0, with one empty annotation per
 * sample and per assay. For example, (2, 3) gives two samples of three zeros, two sample
 * annotations and three assay annotations.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Import;

internal class FamMgbData
{
    internal List<string> SampleAnnotations { get; } = new List<string>();
    internal List<string> AssayAnnotations { get; } = new List<string>();
    internal List<FamMgbDataSample> Samples { get; } = new List<FamMgbDataSample>();

    internal FamMgbData(int numSamples, int numAssays)
    {
        foreach (var sampleIndex in Enumerable.Range(0, numSamples))
        {
            Samples.Add(new FamMgbDataSample(numAssays));
            // Adding the annotation in the same loop keeps SampleAnnotations[i] aligned with
            // Samples[i].
            SampleAnnotations.Add("");
        }

        foreach (var assayIndex in Enumerable.Range(0, numAssays))
        {
            // One entry per assay, so AssayAnnotations[j] matches CtValues[j] in each sample.
            AssayAnnotations.Add("");
        }
    }
}

internal class FamMgbDataSample
{
    internal List<double> CtValues { get; } = [];

    internal FamMgbDataSample(int numAssays)
    {
        foreach (var assayIndex in Enumerable.Range(0, numAssays))
        {
            CtValues.Add(0);
        }
    }
}
