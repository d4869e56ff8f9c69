using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

/// <summary>
/// The assay wells of one run unit, keyed by the panel's assay index.
/// </summary>
internal class PlateAssayIfcMapping
{
    internal PlateSplitType PlateSplitType { get; init; }
    internal Dictionary<AssayIndex, AssayIfcMapping> AssayIfcMappings { get; init; } = new();
}
