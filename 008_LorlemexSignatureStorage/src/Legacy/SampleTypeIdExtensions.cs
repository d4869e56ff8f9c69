using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Storage.Legacy;

internal static class SampleTypeIdExtensions
{
    /// <summary>
    /// A legacy sample type id is the number of the SampleType member (1 NotUsed, 2 Sample, 3 NegCtrl,
    /// ... 13 Ipc). Any other number throws, like the other legacy enum conversions.
    /// </summary>
    internal static SampleType SampleTypeIdToSampleType(this int sampleTypeId) =>
        Enum.IsDefined((SampleType)sampleTypeId)
            ? (SampleType)sampleTypeId
            : throw new InvalidOperationException($"Unable to convert sample type id {sampleTypeId}");
}
