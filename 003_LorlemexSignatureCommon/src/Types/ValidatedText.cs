/*
 * IsInvalid applies one rule set shaped by its arguments and reports only the first rule that
 * fails, and Checked turns a type's own IsInvalid into an exception for its constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common;

/// <summary>The length and character rules shared by the validated text values (Name, Email, Notes, ...).</summary>
internal static class ValidatedText
{
    public static bool IsInvalid(string? value, int maxLength, bool allowEmpty, bool multiLine, string what,
        [NotNullWhen(true)] out string? reason)
    {
        reason = null;
        // Whitespace-only text counts as empty, so allowEmpty alone decides it and the length and
        // character checks are skipped.
        if (string.IsNullOrWhiteSpace(value))
        {
            if (!allowEmpty) reason = $"{what} cannot be empty.";
        }
        else if (value.Length > maxLength)
            reason = $"{what} cannot be longer than {maxLength} characters.";
        else if (value.Any(c => char.IsControl(c) && !(multiLine && (c is '\r' or '\n' or '\t'))))
            reason = $"{what} contains characters that are not allowed.";
        return reason != null;
    }

    /// <summary>
    /// Calls the type's static IsInvalid; on failure its reason becomes the ArgumentException
    /// message, otherwise the text is returned unchanged.
    /// </summary>
    public static string Checked<T>(string value) where T : IValidatable
        => T.IsInvalid(value, out var reason) ? throw new ArgumentException(reason) : value;
}
