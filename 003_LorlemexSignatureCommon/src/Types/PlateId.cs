/*
 * Wraps a plate identifier that must not be null, empty or whitespace; plates order by ordinal
 * comparison of the text.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct PlateId : IComparable<PlateId>
{
    public string Value { get; }

    public PlateId(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new ArgumentException("PlateId cannot be empty.");
        Value = value;
    }

    /// <summary>
    /// Ordinal, not numeric: "P10" sorts before "P9" because '1' comes before '9'.
    /// </summary>
    public int CompareTo(PlateId other) => string.CompareOrdinal(Value, other.Value);

    public override string ToString() => Value;
}
