using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views;

public class HeatMapView : ViewBase
{
    // Named UI elements
    internal NoData? NoDataControl;
    private HeatMapViewModel? _viewModel;

    public HeatMapView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // The view model is read here rather than in the constructor.
        _viewModel = this.GetDataContext<HeatMapViewModel>();
    }

    /// <summary>
    /// When loadXaml is false, the XAML is not loaded, but NoDataControl is still looked up in
    /// whatever name scope already exists.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        NoDataControl = this.FindNameScope()?.Find<NoData>("NoDataControl");
    }
}
