namespace Lorlemex.Signature.Common;

public readonly record struct PlateId
{
    public string Value { get; }

    public PlateId(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new ArgumentException("PlateId cannot be empty.");
        Value = value;
    }

    public override string ToString() => Value;
}
