/*
 * Wraps an integer panel version in its own type; ToString gives the bare number.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct PanelVersion(int Value)
{
    public override string ToString() => Value.ToString();
}
