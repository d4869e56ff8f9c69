/*
 * Checks and rebuilds amplification curve and RawProbeFam plates so that each sample holds one
 * datapoint per assay slot of the panel's product type. The IsMissing checks compare the first
 * sample's datapoint count with the product type's maximum assay count. The Fix methods rebuild
 * every sample over all slots. Stored datapoints are copied in order into slots whose index
 * belongs to an included or excluded panel assay, and the other slots are filled with zeros.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage.extensions;

public static class AmpCurvePlateExtensions
{
    public static bool IsMissingAmpCurves(this AmpCurvePlate ampCurvePlate, Panel panel)
    {
        // The count is of datapoints present in the first sample only. If the product type allows
        // N assays, exactly N gives false and any other count gives true. With no samples, First
        // throws InvalidOperationException.
        var numberOfAssaysMissingAmpCurves = ampCurvePlate.Samples.First().Datapoints.Count;
        var maxAssaysPerPanel = panel.ProductType.GetMaxAssayCount();
        return numberOfAssaysMissingAmpCurves != maxAssaysPerPanel;
    }

    public static bool IsMissingRawProbeFam(this RawProbeFamPlate rawProbeFamPlate, Panel panel)
    {
        var numberOfAssaysMissingRawProbeFam = rawProbeFamPlate.Samples.First().Datapoints.Count;
        var maxAssaysPerPanel = panel.ProductType.GetMaxAssayCount();
        return numberOfAssaysMissingRawProbeFam != maxAssaysPerPanel;
    }

    public static AmpCurvePlate FixIncorrectAmpCurves(this AmpCurvePlate ampCurvePlate, Panel panel,
        RunUnitId runUnitId)
    {
        // All returns true on an empty sequence, so a plate with no samples or no datapoints also
        // takes the empty path.
        if (ampCurvePlate.Samples.SelectMany(s => s.Datapoints).All(dp => dp.CurveValues.Count == 0))
        {
            // The empty plate takes the runUnitId argument as its id, while the rebuilt plate
            // below keeps the stored Id.
            return ampCurvePlate.IntoEmptyAmpCurvePlate(panel.ProductType, runUnitId);
        }
        
        // Every zero-filled slot gets as many values as the first sample's first datapoint. If
        // that datapoint is empty while others are not, the filler slots get empty lists.
        var numberOfExpectedValues = ampCurvePlate.Samples.First().Datapoints.First().CurveValues.Count;

        return new AmpCurvePlate
        {
            Id = ampCurvePlate.Id,
            Samples = ampCurvePlate.Samples.Select(s =>
                {
                    // Stored datapoints are matched by position, not by their AssayIndex. The
                    // index advances only on panel slots, so a sample with fewer datapoints than
                    // panel assays makes the indexer throw ArgumentOutOfRangeException.
                    var index = 0;
                    var ampCurveForAllAssays = new List<AmpCurveDatapoint>();
                    for (short assayIndex = 0; assayIndex < panel.ProductType.GetMaxAssayCount(); assayIndex++)
                    {
                        var ampCurveValues = Enumerable.Repeat(0f, numberOfExpectedValues);
                        // Included and excluded assays both count. For example, with four slots
                        // and panel assays at 1 and 3, slot 0 gets zeros, slot 1 gets stored
                        // datapoint 0, slot 2 gets zeros and slot 3 gets stored datapoint 1.
                        if ((panel.Assays.Concat(panel.ExcludedAssays)).Select(a => a.Index)
                            .Contains(assayIndex))
                        {
                            // ToList below copies this into a new list, so the result does not
                            // share the stored list.
                            ampCurveValues = s.Datapoints[index++].CurveValues.Select(d => d);
                        }

                        var ampCurveForAssay = new AmpCurveDatapoint
                        {
                            AssayIndex = new AssayIndex(assayIndex),
                            CurveValues = ampCurveValues.ToList()
                        };
                        ampCurveForAllAssays.Add(ampCurveForAssay);
                    }

                    return new AmpCurveSample
                    {
                        WellIndex = s.WellIndex,
                        Datapoints = ampCurveForAllAssays
                    };
                }
            ).ToList()
        };
    }

    private static AmpCurvePlate IntoEmptyAmpCurvePlate(this AmpCurvePlate ampCurvePlate, ProductType productType,
        RunUnitId runUnitId)
    {
        return new AmpCurvePlate
        {
            Id = runUnitId,
            Samples = ampCurvePlate.Samples.Select(s => new AmpCurveSample
            {
                WellIndex = s.WellIndex,
                Datapoints = Enumerable.Range(0, productType.GetMaxAssayCount())
                    .Select(i => new AmpCurveDatapoint
                    {
                        AssayIndex = new AssayIndex(i),
                        CurveValues = new List<float>()
                    })
                    .ToList()
            }).ToList()
        };
    }

    /// <summary>
    /// This is the same rebuild as FixIncorrectAmpCurves over integer values, with integer zeros as
    /// filler and the same positional matching.
    /// </summary>
    public static RawProbeFamPlate FixIncorrectRawProbeFam(this RawProbeFamPlate rawProbeFamPlate, Panel panel,
        RunUnitId runUnitId)
    {
        if (rawProbeFamPlate.Samples.SelectMany(s => s.Datapoints).All(dp => dp.Values.Count == 0))
        {
            return rawProbeFamPlate.IntoEmptyRawProbeFamPlate(panel.ProductType, runUnitId);
        }

        var numberOfExpectedValues = rawProbeFamPlate.Samples.First().Datapoints.First().Values.Count;

        return new RawProbeFamPlate
        {
            Id = rawProbeFamPlate.Id,
            Samples = rawProbeFamPlate.Samples.Select(s =>
                {
                    var index = 0;
                    var rawProbeFamForAllAssays = new List<RawProbeFamDatapoint>();
                    for (short assayIndex = 0; assayIndex < panel.ProductType.GetMaxAssayCount(); assayIndex++)
                    {
                        var ampCurveValues = Enumerable.Repeat(0, numberOfExpectedValues);
                        if ((panel.Assays.Concat(panel.ExcludedAssays)).Select(a => a.Index)
                            .Contains(assayIndex))
                        {
                            ampCurveValues = s.Datapoints[index++].Values.Select(d => d);
                        }

                        var rawProbeFamForAssay = new RawProbeFamDatapoint
                        {
                            AssayIndex = new AssayIndex(assayIndex),
                            Values = ampCurveValues.ToList()
                        };
                        rawProbeFamForAllAssays.Add(rawProbeFamForAssay);
                    }

                    return new RawProbeFamSample
                    {
                        WellIndex = s.WellIndex,
                        Datapoints = rawProbeFamForAllAssays
                    };
                }
            ).ToList()
        };
    }

    private static RawProbeFamPlate IntoEmptyRawProbeFamPlate(this RawProbeFamPlate rawProbeFamPlate,
        ProductType productType, RunUnitId runUnitId)
    {
        return new RawProbeFamPlate
        {
            Id = runUnitId,
            Samples = rawProbeFamPlate.Samples.Select(s => new RawProbeFamSample
            {
                WellIndex = s.WellIndex,
                Datapoints = Enumerable.Range(0, productType.GetMaxAssayCount())
                    .Select(i => new RawProbeFamDatapoint
                    {
                        AssayIndex = new AssayIndex(i),
                        Values = new List<int>()
                    })
                    .ToList()
            }).ToList()
        };
    }
}
