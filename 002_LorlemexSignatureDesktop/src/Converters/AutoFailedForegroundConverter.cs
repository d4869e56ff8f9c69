/*
 * Multi-binding converter that picks a foreground brush from two flags, missing PcM and missing
 * Ext, leaving the choice of brush to BrushProvider.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class AutoFailedForegroundConverter : IMultiValueConverter
    {
        public object Convert(IList<object?>? values, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            // Without exactly two bool values the transparent brush is returned, which makes the
            // text invisible rather than throwing.
            if (values is not { Count: 2 }
                || values[0] is not bool isMissingPcM
                || values[1] is not bool isMissingExt)
            {
                return BrushProvider.TransparentBrush;
            }

            return BrushProvider.ForegroundBrush(isMissingPcM, isMissingExt);
        }
    }
}
