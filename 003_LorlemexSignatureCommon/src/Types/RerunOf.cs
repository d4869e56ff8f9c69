/*
 * Text of at most 100 characters, checked on construction; it may be empty or whitespace, but any
 * control character is refused, so it stays on one line.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common;

public readonly record struct RerunOf : IValidatable
{
    public const int MaxLength = 100;

    public string Value { get; }

    public RerunOf(string value) => Value = ValidatedText.Checked<RerunOf>(value);

    public static bool IsInvalid(string value, [NotNullWhen(true)] out string? reason)
        => ValidatedText.IsInvalid(value, MaxLength, true, false, "Rerun of", out reason);

    public override string ToString() => Value;
}
