using System.Globalization;
using Avalonia.Data.Converters;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Shows an enum value by its Description attribute, e.g. a sample manifest template name.
    /// </summary>
    public class EnumToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is Enum enumValue ? enumValue.GetEnumDescription() : value?.ToString();
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
