/*
 * Avalonia user control whose constructor just builds its XAML-defined content.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorlemex.Signature.Desktop.Views;

public partial class PlateDataView : UserControl
{
    public PlateDataView()
    {
        InitializeComponent();
    }
}
