/*
 * Immutable row header that gives an LOD type as a string.
 */
namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class LodRowHeader
{
    public string LodType { get; init; }
}
