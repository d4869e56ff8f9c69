/*
 * Multi-binding converter that highlights a LOD entry row by comparing its sample index with the
 * hovered index and checking its warning flag.
 */
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class LodEntryToBackgroundConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count == 3)
            {
                if (values[0] is int sampleIndex
                    && values[1] is int hoverIndex
                    && values[2] is bool isWarning)
                {
                    // Hover wins over warning: sampleIndex 3, hoverIndex 3 and isWarning true give
                    // SkyBrush, while a hoverIndex matching no row leaves only warning rows
                    // tinted.
                    if (sampleIndex == hoverIndex)
                    {
                        return BrushProvider.SkyBrush;
                    }
                    else if (isWarning)
                    {
                        return BrushProvider.Blue100Brush;
                    }
                }
            }
            // Also reached when the count is not three or any value has the wrong type.
            return BrushProvider.TransparentBrush;
        }
    }
}
