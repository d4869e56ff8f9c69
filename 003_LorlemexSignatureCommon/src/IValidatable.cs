/*
 * Static abstract contract where implementers validate a string and return true, with a non-null
 * reason, when it is invalid.
 */
namespace Lorlemex.Signature.Common;

using System.Diagnostics.CodeAnalysis;

public interface IValidatable
{
    public static abstract bool IsInvalid(string value, [NotNullWhen(true)] out string? reason);
}
