/*
 * Free text of at most 5000 characters, checked on construction; it may be empty, and carriage
 * return, line feed and tab are allowed, so it can span lines.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common;

public readonly record struct Notes : IValidatable
{
    public const int MaxLength = 5000;

    public string Value { get; }

    public Notes(string value) => Value = ValidatedText.Checked<Notes>(value);

    public static bool IsInvalid(string value, [NotNullWhen(true)] out string? reason)
        => ValidatedText.IsInvalid(value, MaxLength, true, true, "Notes", out reason);

    public override string ToString() => Value;
}
