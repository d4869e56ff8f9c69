/*
 * Holds the amplification curve data of one run unit as a plate of samples, each keyed by well
 * index and holding a list of float curve values for each assay.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Storage.Dto;

public class AmpCurvePlate
{
    public required RunUnitId Id { get; init; }
    public required List<AmpCurveSample> Samples { get; init; }
}

public class AmpCurveSample
{
    public required WellIndex WellIndex { get; init; }
    public required List<AmpCurveDatapoint> Datapoints { get; init; }
}

public class AmpCurveDatapoint
{
    public required AssayIndex AssayIndex { get; init; }
    public required List<float> CurveValues { get; init; }
}
