/*
 * Turns imported RawProbeFam samples, keyed by well, into a storage plate for the given run unit
 * id. Each well maps to a sample, and each of its assays maps to a datapoint carrying the assay
 * index and values.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import.Dto;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Core.Converters;

public static class ImportRawProbeFamToStorageRawProbeFamConverter
{
    public static RawProbeFamPlate ConvertToStorageRawProbeFamPlate(
        this Dictionary<WellIndex, global::Lorlemex.Signature.Import.Dto.RawProbeFamSample> rawProbeFamSamples,
        RunUnitId runUnitId)
    {
        return new RawProbeFamPlate
        {
            Id = runUnitId,
            Samples = rawProbeFamSamples
                .Select(sample => new global::Lorlemex.Signature.Storage.Dto.RawProbeFamSample
                {
                    // ToList runs both projections right away, so the returned plate holds
                    // concrete lists rather than deferred queries over the input dictionary.
                    WellIndex = sample.Key, 
                    Datapoints = sample.Value.Assays.Select(dp => new RawProbeFamDatapoint
                    {
                        AssayIndex = dp.Key,
                        Values = dp.Value.Values
                    }).ToList()
                }).ToList()
        };
    }
}
