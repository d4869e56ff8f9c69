/*
 * Avalonia view whose constructor only loads the layout defined in its paired markup.
 */
using Avalonia;
using Avalonia.Controls;

namespace Lorlemex.Signature.Desktop.Views;

public partial class PlateVariationView : ViewBase
{
    public PlateVariationView()
    {
        InitializeComponent();
    }
}
