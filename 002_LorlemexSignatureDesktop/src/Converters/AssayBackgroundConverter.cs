/*
 * Multi-binding converter that turns four boolean flags, assay start, sample start, assay end and
 * sample end, into a background brush chosen by BrushProvider.
 */
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class AssayBackgroundConverter : IMultiValueConverter
    {
        public object Convert(IList<object?>? values, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            // Exactly four bool values are required; a missing, null, unset or wrongly typed value
            // yields the transparent brush instead of an error.
            if (values is not { Count: 4 }
                || values[0] is not bool hasAssayStart
                || values[1] is not bool hasSampleStart
                || values[2] is not bool hasAssayEnd
                || values[3] is not bool hasSampleEnd)
            {
                return BrushProvider.TransparentBrush;
            }

            return BrushProvider.AssayBackground(hasAssayStart, hasSampleStart, hasAssayEnd, hasSampleEnd);
        }
    }
}
