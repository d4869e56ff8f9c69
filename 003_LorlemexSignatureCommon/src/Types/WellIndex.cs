namespace Lorlemex.Signature.Common;

/// <summary>
/// A well on a 96-well plate (8 rows A-H, 12 columns), numbered 1..96 row by row:
/// A1 = 1, A12 = 12, B1 = 13, H12 = 96.
/// </summary>
public readonly record struct WellIndex
{
    public const int Rows = 8;
    public const int Columns = 12;

    public int Value { get; }

    public WellIndex(int value) => Value = value;

    /// <summary>Parses a well id such as "A1" or "H12" (letters are case-insensitive, "A01" is accepted).</summary>
    public WellIndex(string wellId) : this(Parse(wellId))
    {
    }

    public int Row => (Value - 1) / Columns + 1;
    public int Column => (Value - 1) % Columns + 1;
    public string WellId => $"{(char)('A' + Row - 1)}{Column}";

    /// <summary>The 1-based number of the well when the plate is counted column by column (A1 = 1, B1 = 2, A2 = 9).</summary>
    public int ColumnMajorIndex => (Column - 1) * Rows + Row;

    private static int Parse(string wellId)
    {
        var id = wellId?.Trim().ToUpperInvariant() ?? string.Empty;
        if (id.Length < 2 || id[0] < 'A' || id[0] >= 'A' + Rows
            || !int.TryParse(id[1..], out var column) || column < 1 || column > Columns)
            throw new ArgumentException($"Invalid well id '{wellId}'.");
        return (id[0] - 'A') * Columns + column;
    }

    public override string ToString() => WellId;
}
