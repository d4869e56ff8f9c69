/*
 * Multi-binding converter that chooses a sample's background from four assay and sample boundary
 * flags plus its SampleType, via BrushProvider.
 */
using Avalonia.Data.Converters;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common;
using System.Globalization;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class SampleBackgroundConverter : IMultiValueConverter
    {
        public object Convert(IList<object?>? values, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // The fifth value must be a SampleType; a null, unset or other-typed value, or any
            // count other than five, gives the transparent brush.
            if (values is not { Count: 5 }
                || values[0] is not bool hasAssayStart
                || values[1] is not bool hasSampleStart
                || values[2] is not bool hasAssayEnd
                || values[3] is not bool hasSampleEnd
                || values[4] is not SampleType sampleType)
            {
                return BrushProvider.TransparentBrush;
            }

            return BrushProvider.SampleBackground(hasAssayStart, hasSampleStart, hasAssayEnd, hasSampleEnd, sampleType);
        }
    }
}
