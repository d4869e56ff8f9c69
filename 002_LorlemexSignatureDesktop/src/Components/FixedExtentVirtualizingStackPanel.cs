/*
 * A virtualizing stack panel that can report a fixed measured width instead of the width its
 * realized items need, keeping the horizontal extent constant.
 */
using Avalonia;
using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Components
{
    public class FixedExtentVirtualizingStackPanel : VirtualizingStackPanel
    {
        public static readonly StyledProperty<double> FixedHorizontalExtentProperty =
            AvaloniaProperty.Register<FixedExtentVirtualizingStackPanel, double>(nameof(FixedHorizontalExtent));

        public double FixedHorizontalExtent
        {
            get => GetValue(FixedHorizontalExtentProperty);
            set => SetValue(FixedHorizontalExtentProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = base.MeasureOverride(availableSize);
            // Only a positive value replaces the width and height is untouched; zero, the default,
            // a negative value or NaN keeps the base size.
            return !(FixedHorizontalExtent > 0) ? size : size.WithWidth(FixedHorizontalExtent);
        }
    }
}
