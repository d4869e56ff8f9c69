using System.Globalization;
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// A manually failed cell gets the red outline; anything else, including a missing value, a
    /// transparent one.
    /// </summary>
    public class ManualFailToBorderBrushConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return BrushProvider.ManualFailBrush(value is true);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
