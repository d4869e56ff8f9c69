/*
 * Wraps an integer assay index in its own type; ToString gives the bare number.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct AssayIndex(int Value)
{
    public override string ToString() => Value.ToString();
}
