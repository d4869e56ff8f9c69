/*
 * Maps imported amplification curve samples, keyed by well, into a storage plate tagged with the
 * given run unit id. Each well becomes one storage sample, and each assay entry in that well
 * becomes one datapoint holding that assay's curve values.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import.Dto;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Core.Converters;

public static class ImportAmpCurveToStorageAmpCurveConverter
{
    public static AmpCurvePlate ConvertToStorageAmpCurvePlate(
        this Dictionary<WellIndex, global::Lorlemex.Signature.Import.Dto.AmpCurveSample> ampCurveSamples,
        RunUnitId runUnitId)
    {
        return new AmpCurvePlate
        {
            Id = runUnitId,
            Samples = ampCurveSamples
                .Select(sample => new global::Lorlemex.Signature.Storage.Dto.AmpCurveSample
                {
                    // Samples follow the dictionary's enumeration order, and an empty dictionary
                    // yields an empty Samples list.
                    WellIndex = sample.Key,
                    Datapoints = sample.Value.Assays.Select(dp => new AmpCurveDatapoint
                    {
                        AssayIndex = dp.Key,
                        CurveValues = dp.Value.Values
                    }).ToList()
                }).ToList()
        };
    }
}
