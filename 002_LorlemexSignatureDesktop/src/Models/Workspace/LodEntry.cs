/*
 * Immutable holder of one LOD value as a display string.
 */
namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class LodEntry
{
    public string Value { get; init; }
}
