using System.Globalization;
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Height of a grid without its own scroll bar: one header row plus one row per item, so every
    /// item on the page shows.
    /// </summary>
    public class ItemCountToHeightConverter : IValueConverter
    {
        private const double RowHeight = 48;

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is int count ? (count + 1) * RowHeight : RowHeight;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
