/*
 * Wraps an integer inlet number in its own type; ToString gives the bare number.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct IfcInlet(int Value)
{
    public override string ToString() => Value.ToString();
}
