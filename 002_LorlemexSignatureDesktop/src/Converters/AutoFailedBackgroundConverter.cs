using System.Globalization;
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// An automatically failed cell keeps the failed-data tint while disabled; anything else,
    /// including a missing value, stays transparent.
    /// </summary>
    public class AutoFailedBackgroundConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is true ? BrushProvider.Red400Brush : BrushProvider.TransparentBrush;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
