using System.Globalization;
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Enables the previous page button on every page after the first; page numbers start at 1.
    /// </summary>
    public class IsEnabledPagingPreviousButtonConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is int currentPage && currentPage > 1;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
