/*
 * Converts a raw probe FAM plate between its protobuf message and its DTO in both directions,
 * descending from plate to samples to datapoints. Only the two plate overloads of Into are visible
 * to the rest of the assembly. The sample and datapoint overloads are private helpers, chosen by
 * overload resolution on the type they extend.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage;

internal static class RawProbeFamConverters
{
    /// <summary>
    /// Guid.Parse throws FormatException when the message's Id is not a parseable GUID, so a
    /// malformed plate fails here instead of producing a DTO.
    /// </summary>
    internal static RawProbeFamPlate Into(this Proto.RawProbeFam.Plate rawProbeFamPlate)
    {
        // ToList materializes the samples immediately, so the DTO holds its own list rather than a
        // lazy query over the message's repeated field.
        return new RawProbeFamPlate
        {
            Id = new(Guid.Parse(rawProbeFamPlate.Id)),
            Samples = rawProbeFamPlate.Samples.Select(s => s.Into()).ToList()
        };
    }

    private static RawProbeFamSample Into(this Proto.RawProbeFam.Sample rawProbeFamSample)
    {
        return new RawProbeFamSample
        {
            WellIndex = new(rawProbeFamSample.WellIndex),
            Datapoints = rawProbeFamSample.Datapoints.Select(d => d.Into()).ToList()
        };
    }

    private static RawProbeFamDatapoint Into(this Proto.RawProbeFam.Datapoint rawProbeFamDatapoint)
    {
        // The repeated raw values are copied into a new list in their stored order.
        return new RawProbeFamDatapoint
        {
            AssayIndex = new(rawProbeFamDatapoint.AssayIndex),
            Values = rawProbeFamDatapoint.RawProbeFam.ToList()
        };
    }

    /// <summary>
    /// Reading the plate back goes through Guid.Parse above, so this round-trips only if
    /// Id.ToString() yields text that Guid.Parse accepts.
    /// </summary>
    internal static Proto.RawProbeFam.Plate Into(this RawProbeFamPlate rawProbeFamPlate)
    {
        var protoPlate = new Proto.RawProbeFam.Plate
        {
            Id = rawProbeFamPlate.Id.ToString(),
        };
        // Repeated fields on generated messages have no setter, so samples are appended one by one
        // instead of being assigned in the initializer.
        foreach (var sample in rawProbeFamPlate.Samples)
        {
            protoPlate.Samples.Add(sample.Into());
        }
        return protoPlate;
    }

    private static Proto.RawProbeFam.Sample Into(this RawProbeFamSample rawProbeFamSample)
    {
        var protoSample = new Proto.RawProbeFam.Sample
        {
            WellIndex = rawProbeFamSample.WellIndex.Value,
        };
        foreach (var datapoint in rawProbeFamSample.Datapoints)
        {
            protoSample.Datapoints.Add(datapoint.Into());
        }
        return protoSample;
    }

    private static Proto.RawProbeFam.Datapoint Into(this RawProbeFamDatapoint rawProbeFamDatapoint)
    {
        var protoDatapoint = new Proto.RawProbeFam.Datapoint
        {
            AssayIndex = rawProbeFamDatapoint.AssayIndex.Value,
        };
        foreach (var val in rawProbeFamDatapoint.Values)
        {
            // The values are appended in list order, which keeps their sequence through a write
            // and read cycle.
            protoDatapoint.RawProbeFam.Add(val);
        }
        return protoDatapoint;
    }
}
