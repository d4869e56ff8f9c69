/*
 * Value-type pairing of a well index with an IfcInlet, fixed after initialization.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

internal struct AssayIfcMapping
{
    internal WellIndex WellIndex { get; init; }
    internal IfcInlet IfcInlet { get; init; }
}
