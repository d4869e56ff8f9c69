using System.Globalization;
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    /// <summary>
    /// Text of a warned LOD entry is dark blue, to go with the light blue background that
    /// LodEntryToBackgroundConverter gives it; other entries are black.
    /// </summary>
    public class LodEntryToForegroundConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is true ? BrushProvider.Blue400Brush : BrushProvider.BlackBrush;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
