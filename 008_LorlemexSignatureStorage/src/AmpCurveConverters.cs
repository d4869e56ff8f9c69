using Lorlemex.Signature.Common;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage;

/// <summary>
/// Extension methods mapping amplification curves between the stored protobuf messages and the
/// in-memory plate objects, keeping plate, sample and datapoint nesting and order in both
/// directions. The stored curve is repeated uint32; each float is kept as its IEEE-754 bit pattern,
/// so values come back exactly.
/// </summary>
internal static class AmpCurveConverters
{
    internal static AmpCurvePlate Into(this Proto.AmplificationCurve.Plate ampCurvePlate)
    {
        return new AmpCurvePlate
        {
            Id = new(Guid.Parse(ampCurvePlate.Id)),
            Samples = ampCurvePlate.Samples.Select(s => s.Into()).ToList()
        };
    }

    private static AmpCurveSample Into(this Proto.AmplificationCurve.Sample ampCurveSample)
    {
        return new AmpCurveSample
        {
            WellIndex = new(ampCurveSample.WellIndex),
            Datapoints = ampCurveSample.Datapoints.Select(d => d.Into()).ToList()
        };
    }

    private static AmpCurveDatapoint Into(this Proto.AmplificationCurve.Datapoint ampCurveDatapoint)
    {
        return new AmpCurveDatapoint
        {
            AssayIndex = new(ampCurveDatapoint.AssayIndex),
            CurveValues = ampCurveDatapoint.AmplificationCurve.Select(BitConverter.UInt32BitsToSingle).ToList()
        };
    }

    internal static Proto.AmplificationCurve.Plate Into(this AmpCurvePlate ampCurvePlate)
    {
        var protoPlate = new Proto.AmplificationCurve.Plate
        {
            Id = ampCurvePlate.Id.ToString(),
        };
        protoPlate.Samples.AddRange(ampCurvePlate.Samples.Select(s => s.Into()));
        return protoPlate;
    }

    private static Proto.AmplificationCurve.Sample Into(this AmpCurveSample ampCurveSample)
    {
        var protoSample = new Proto.AmplificationCurve.Sample
        {
            WellIndex = ampCurveSample.WellIndex.Value,
        };
        protoSample.Datapoints.AddRange(ampCurveSample.Datapoints.Select(d => d.Into()));
        return protoSample;
    }

    private static Proto.AmplificationCurve.Datapoint Into(this AmpCurveDatapoint ampCurveDatapoint)
    {
        var protoDatapoint = new Proto.AmplificationCurve.Datapoint
        {
            AssayIndex = ampCurveDatapoint.AssayIndex.Value,
        };
        protoDatapoint.AmplificationCurve.AddRange(ampCurveDatapoint.CurveValues.Select(BitConverter.SingleToUInt32Bits));
        return protoDatapoint;
    }
}
