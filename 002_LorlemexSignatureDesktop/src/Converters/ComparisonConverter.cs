using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Checks a radio button when the bound value equals the ConverterParameter; checking it writes
    /// the parameter back, and unchecking writes nothing, so the group's newly checked button decides.
    /// </summary>
    public class ComparisonConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value?.Equals(parameter) ?? false;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is true ? parameter : BindingOperations.DoNothing;
        }
    }
}
