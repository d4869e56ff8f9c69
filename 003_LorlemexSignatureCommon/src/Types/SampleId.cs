/*
 * Wraps a sample identifier; construction throws ArgumentException for null, empty or whitespace
 * text, with no length limit.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct SampleId
{
    public string Value { get; }

    public SampleId(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new ArgumentException("SampleId cannot be empty.");
        Value = value;
    }

    public override string ToString() => Value;
}
