/*
 * Code-behind for a user control whose only work is loading its markup when constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorlemex.Signature.Desktop.Views.QCViews;

public partial class PlateDataTableView : UserControl
{
    public PlateDataTableView()
    {
        InitializeComponent();
    }
}
