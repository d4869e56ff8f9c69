namespace Lorlemex.Signature.Desktop;

/// <summary>
/// One QC criterion of a plate as the QC result tables show it: the measured result against the
/// recommended value, and whether it passed.
/// </summary>
public class QcCriterion
{
    /// <summary>int or double: how Result and Recommended are formatted.</summary>
    public Type? Type { get; init; }
    public string Name { get; init; } = string.Empty;
    public string DescriptionShort { get; init; } = string.Empty;
    public double Recommended { get; init; }
    public double Result { get; init; }
    public string? PrefixRecommendedValue { get; init; }
    public string? PostfixRecommendedValue { get; init; }
    public string? PostfixResult { get; init; }
    public Status Status { get; init; }
}

public enum Status
{
    Pass,
    Warning,
    Failed,
}
