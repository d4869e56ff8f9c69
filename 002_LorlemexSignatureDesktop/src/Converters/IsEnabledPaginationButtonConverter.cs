using System.Globalization;
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// The items-per-page selector is enabled only when there are more events than the smallest page
    /// size offered (10); with fewer, every choice shows the same single page.
    /// </summary>
    public class IsEnabledPaginationButtonConverter : IValueConverter
    {
        private const int SmallestPageSize = 10;

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is int numberOfEvents && numberOfEvents > SmallestPageSize;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
