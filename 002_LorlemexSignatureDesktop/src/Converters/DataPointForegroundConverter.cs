/*
 * Multi-binding converter that turns four status flags of a data point into its foreground brush
 * via BrushProvider.
 */
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class DataPointForegroundConverter : IMultiValueConverter
    {
        public object Convert(IList<object?>? values, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            // Order is error, warning, uncalibrated, incomplete, with no isLod flag unlike the
            // background converter; any other count or non-bool gives transparent.
            if (values is not { Count: 4 }
                || values[0] is not bool isErrorConc
                || values[1] is not bool isWarningConc
                || values[2] is not bool isUncalibrated
                || values[3] is not bool isIncomplete)
            {
                return BrushProvider.TransparentBrush;
            }

            return BrushProvider.DataPointForeground(isErrorConc, isWarningConc, isUncalibrated, isIncomplete);
        }
    }
}
