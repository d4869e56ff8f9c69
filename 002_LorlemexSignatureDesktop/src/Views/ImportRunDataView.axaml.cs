/*
 * Avalonia code-behind for a view whose constructor only builds the controls declared in its
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Lorlemex.Signature.Desktop.Assets;

namespace Lorlemex.Signature.Desktop.Views;

public partial class ImportRunDataView : ViewBase
{
    public ImportRunDataView()
    {
        InitializeComponent();
    }
}
