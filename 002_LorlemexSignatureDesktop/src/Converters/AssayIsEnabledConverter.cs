/*
 * Multi-binding converter that disables a control when the assay or the sample is flagged as
 * disabled.
 */
using Avalonia.Data.Converters;

namespace Lorlemex.Signature.Desktop.Converters
{
    public class AssayIsEnabledConverter : IMultiValueConverter
    {
        public object Convert(IList<object?>? values, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            // Anything other than exactly two bools falls through to true, so the control stays
            // enabled by default.
            if (values is { Count: 2 }
                && values[0] is bool isAssayDisabled
                && values[1] is bool isSampleDisabled
                && (isAssayDisabled || isSampleDisabled))
            {
                return false;
            }

            return true;
        }
    }
}
