/*
 * Formats a double as fixed-point text using the shared signature number format.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class DoubleExtensions
{
    public static string ToDisplayValue(this double d)
    {
        return d.ToString("F", Formats.NumberFormatInfoSignature());
    }
}
