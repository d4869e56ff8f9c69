/*
 * Holds the RawProbeFam data of one run unit as samples keyed by well index, each holding a list
 * of integer values for each assay.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Storage.Dto;

public class RawProbeFamPlate
{
    public required RunUnitId Id { get; init; }
    public required List<RawProbeFamSample> Samples { get; init; }
}

public class RawProbeFamSample
{
    public required WellIndex WellIndex { get; init; }
    public required List<RawProbeFamDatapoint> Datapoints { get; init; }
}

public class RawProbeFamDatapoint
{
    public required AssayIndex AssayIndex { get; init; }
    public required List<int> Values { get; init; }
}
