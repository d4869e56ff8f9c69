/*
 * Holds one source plate's well numbers, IfcInlets and inlet chip orders as integer lists. The
 * constructor stores the given list references rather than copies.
 */
using System.Collections.Generic;

namespace Lorlemex.Signature.Import;

internal class SourcePlateConfiguration
{
    public required List<int> Wells { get; init; }
    public required List<int> IfcInlets { get; init; }
    public required List<int> IfcInletChipOrders { get; init; }

    public SourcePlateConfiguration(List<int> wells, List<int> ifcInlets, List<int> ifcInletChipOrders)
    {
        Wells = wells;
        IfcInlets = ifcInlets;
        IfcInletChipOrders = ifcInletChipOrders;
    }
}
