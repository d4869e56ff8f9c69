/*
 * Wraps a panel short name string in its own type; ToString returns it unchanged.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct PanelShortName(string Value)
{
    public override string ToString() => Value;
}
