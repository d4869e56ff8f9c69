/*
 * An email address of at most 254 characters, checked on construction: the shared text rules run
 * first, then the text must parse as a plain mail address.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Mail;

namespace Lorlemex.Signature.Common;

public readonly record struct Email : IValidatable
{
    public const int MaxLength = 254;

    public string Value { get; }

    public Email(string value) => Value = ValidatedText.Checked<Email>(value);

    public static bool IsInvalid(string value, [NotNullWhen(true)] out string? reason)
    {
        if (ValidatedText.IsInvalid(value, MaxLength, false, false, "Email", out reason)) return true;
        if (MailAddress.TryCreate(value, out var address) && address.Address == value.Trim()) return false;
        reason = $"'{value}' is not a valid email address.";
        return true;
    }

    public override string ToString() => Value;
}
