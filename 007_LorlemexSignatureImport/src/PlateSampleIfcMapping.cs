using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

/// <summary>
/// The sample wells of one run unit, keyed by the run unit's sample index.
/// </summary>
internal class PlateSampleIfcMapping
{
    internal PlateSplitType PlateSplitType { get; init; }
    internal Dictionary<SampleIndex, SampleIfcMapping> SampleIfcMappings { get; init; } = new();
}
