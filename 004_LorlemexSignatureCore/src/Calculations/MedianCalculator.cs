/*
 * Computes the median of one assay's NpxPcNorm or ExtNorm values across a set of samples. Each
 * method gathers the assay's data points from every sample and drops NaN values. DefaultIfEmpty
 * then supplies a single NaN, so Median never receives an empty sequence when no usable value
 * remains.
 */
using Lorlemex.Signature.Common;
using System.Linq;
using System.Collections.Generic;
using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Core.Calculations;

public class MedianCalculator : IMedians
{
    public double NpxPcNorm(LorlemexId lorlemexId, IEnumerable<Sample> samples)
    {
        var csList = samples.SelectMany(s => s.GetAllDataPoints(false).
            Where(dp => dp.Assay.LorlemexId == lorlemexId)).
            Select(dp => dp.NpxPcNorm).
            Where(npx => !double.IsNaN(npx)).
            DefaultIfEmpty(double.NaN);
        return csList.Median(); // Return Median
    }

    public double ExtNorm(LorlemexId lorlemexId, IEnumerable<Sample> samples)
    {
        var csList = samples.SelectMany(s => s.GetAllDataPoints(false).
            Where(dp => dp.Assay.LorlemexId == lorlemexId)).
            Select(dp => dp.ExtNorm).
            Where(dCt => !double.IsNaN(dCt)).
            DefaultIfEmpty(double.NaN);
        return csList.Median(); // Return Median
    }
}
