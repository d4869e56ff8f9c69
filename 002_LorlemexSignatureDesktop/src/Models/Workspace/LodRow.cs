/*
 * Immutable row of LOD entries, tagged with its LodType.
 */
namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class LodRow
{
    public LodType LodType { get; init; }
    public List<LodEntry> DataCells { get; init; }
}
