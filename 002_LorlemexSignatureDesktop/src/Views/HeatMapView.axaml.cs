/*
 * Code-behind for a heat map view that builds its XAML-defined controls when constructed and keeps
 * its data context as a view model once loaded.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views;

public partial class HeatMapView : ViewBase
{
    /// <summary>
    /// Stays null until OnLoaded runs.
    /// </summary>
    private HeatMapViewModel? _viewModel;

    public HeatMapView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        _viewModel = this.GetDataContext<HeatMapViewModel>();
    }
}
