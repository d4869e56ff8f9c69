using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

/// <summary>
/// Pairs one plate well with the chip inlet it feeds and that inlet's position on the chip.
/// </summary>
internal struct SampleIfcMapping
{
    internal WellIndex WellIndex { get; init; }
    internal IfcInlet IfcInlet { get; init; }
    internal IfcInlet IfcInletChipOrder { get; init; }
}
