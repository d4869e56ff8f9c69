/*
 * Wraps an integer sample index in its own type; ToString gives the bare number.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct SampleIndex(int Value)
{
    public override string ToString() => Value.ToString();
}
