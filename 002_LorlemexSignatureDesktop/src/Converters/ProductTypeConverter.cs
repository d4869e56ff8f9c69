using System.Globalization;
using Avalonia.Data.Converters;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Shows a product type by its display name, e.g. "Lorlemex® Target 96".
    /// </summary>
    public class ProductTypeConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is ProductType productType ? productType.GetDisplayText() : value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
