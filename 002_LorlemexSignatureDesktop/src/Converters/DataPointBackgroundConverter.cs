/*
 * Multi-binding converter that turns five status flags of a data point into its background brush
 * via BrushProvider.
 */
using Avalonia.Data.Converters;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class DataPointBackgroundConverter : IMultiValueConverter
    {
        public object Convert(IList<object?>? values, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            // The bindings must supply the error, warning, isLod, uncalibrated and incomplete
            // flags in that order, since they are passed positionally; any other count or a
            // non-bool value gives the transparent brush.
            if (values is not { Count: 5 }
                || values[0] is not bool isErrorConc
                || values[1] is not bool isWarningConc
                || values[2] is not bool isLod
                || values[3] is not bool isUncalibrated
                || values[4] is not bool isIncomplete)
            {
                return BrushProvider.TransparentBrush;
            }

            return BrushProvider.DataPointBackground(isErrorConc, isWarningConc, isLod, isUncalibrated, isIncomplete);
        }
    }
}
