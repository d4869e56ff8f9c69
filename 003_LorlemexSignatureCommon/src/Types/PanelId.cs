/*
 * Wraps a panel identifier string in its own type; ToString returns it unchanged.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct PanelId(string Value)
{
    public override string ToString() => Value;
}
