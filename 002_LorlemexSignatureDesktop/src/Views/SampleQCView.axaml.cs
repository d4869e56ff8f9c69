/*
 * Code-behind for a view derived from ViewBase whose constructor only loads its companion XAML
 * markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Lorlemex.Signature.Desktop.Assets;

namespace Lorlemex.Signature.Desktop.Views;

public partial class SampleQcView 
    : ViewBase
{
    public SampleQcView()
    {
        // Loads the XAML markup; named controls stay unset until this call runs.
        this.InitializeComponent();
    }
}
