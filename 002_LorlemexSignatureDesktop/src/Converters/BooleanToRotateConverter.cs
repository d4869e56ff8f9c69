using System.Globalization;
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Turns a right-pointing arrow to point down (90 degrees) while its row is expanded.
    /// </summary>
    public class BooleanToRotateConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is true ? 90d : 0d;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
