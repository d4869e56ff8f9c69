/*
 * Text of at most 100 characters, checked on construction; the constructor throws
 * ArgumentException when it is empty, whitespace-only, longer, or holds any control character.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common;

public readonly record struct SampleMatrix : IValidatable
{
    public const int MaxLength = 100;

    public string Value { get; }

    public SampleMatrix(string value) => Value = ValidatedText.Checked<SampleMatrix>(value);

    public static bool IsInvalid(string value, [NotNullWhen(true)] out string? reason)
        => ValidatedText.IsInvalid(value, MaxLength, false, false, "Sample matrix", out reason);

    public override string ToString() => Value;
}
