using Avalonia.Data.Converters;
using System.Globalization;

namespace Lorlemex.Signature.Desktop.Converters
{
    // Enables or disables the next page navigation button based on the current page and total pages
    public class IsEnabledPagingNextButtonConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?>? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // Throws on the wrong count or a non-bool target; targetType is dereferenced without a
            // null check.
            if (value is not { Count: 2 } || !targetType!.IsAssignableFrom(typeof(bool)))
            {
                throw new NotSupportedException();
            }

            if (value[0] is int currentPage
                && value[1] is int totalPages)
            {
                // Pages are compared as given; for example, page 3 of 3 disables the button, page
                // 2 of 3 enables it.
                return currentPage < totalPages;
            }
            return false;
        }
    }
}
