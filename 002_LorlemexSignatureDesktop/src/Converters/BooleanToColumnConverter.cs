using System.Globalization;
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Grid column 1 (beside the plot) when there is data, otherwise column 0 in its place.
    /// </summary>
    public class BooleanToColumnConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is true ? 1 : 0;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
