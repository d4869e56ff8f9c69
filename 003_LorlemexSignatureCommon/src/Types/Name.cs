/*
 * A name of at most 100 characters, checked on construction, which throws ArgumentException when
 * it is empty, whitespace-only or holds a control character.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common;

public readonly record struct Name : IValidatable
{
    public const int MaxLength = 100;

    public string Value { get; }

    public Name(string value) => Value = ValidatedText.Checked<Name>(value);

    public static bool IsInvalid(string value, [NotNullWhen(true)] out string? reason)
        => ValidatedText.IsInvalid(value, MaxLength, false, false, "Name", out reason);

    public override string ToString() => Value;
}
