/*
 * Builds number formatting for signature output: invariant culture with a dot decimal separator,
 * two default decimals, and "NaN" written for NaN and both infinities.
 */
using System.Globalization;

namespace Lorlemex.Signature.Common
{
    public static class Formats
    {
        public static NumberFormatInfo NumberFormatInfoSignature()
        {
            // Cloned because InvariantInfo itself is read-only and cannot be set.
            var numberFormat =
                (NumberFormatInfo)
                NumberFormatInfo.InvariantInfo.Clone();
            numberFormat.NumberDecimalSeparator = @".";
            numberFormat.NumberDecimalDigits = 2;
            numberFormat.NaNSymbol = @"NaN";
            numberFormat.NegativeInfinitySymbol = @"NaN";
            numberFormat.PositiveInfinitySymbol = @"NaN";
            return numberFormat;
        }
    }
}
