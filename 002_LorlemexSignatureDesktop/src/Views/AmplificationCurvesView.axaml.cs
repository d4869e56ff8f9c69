/*
 * Code-behind for the amplification curves view: three relay commands forward sample, assay and
 * data point selections, with the Ctrl state, to the view model and then redraw the plot. OnLoaded
 * fetches the view model and the plot control, draws, subscribes to the clear event and restores
 * the saved data scroll offset. OnUnloaded reverses this and stores the offset back on the view
 * model. Every command depends on _viewModel, which is assigned only in OnLoaded.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common.domain.DataModel;
using ScottPlot;
using ScottPlot.Avalonia;
using ScottPlot.Palettes;
using ScottPlot.TickGenerators;
using Lorlemex.Signature.Desktop.Models.AmplificationCurves;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Views;

public partial class AmplificationCurvesView : ViewBase
{
    private AmplificationCurvesViewModel _viewModel;
    private AvaPlot _avaPlot;

    /// <summary>
    /// A new SnowStorm palette is created on each read, and its colour at index 2 is returned.
    /// </summary>
    private static Color BackgroundColor
    {
        get
        {
            var paletteNord = new SnowStorm();
            var backgroundColor = paletteNord.GetColor(2);
            return backgroundColor;
        }
    }

    public ICommand SelectSample { get; }
    public ICommand SelectAssay { get; }
    public ICommand SelectDataPoint { get; }

    public AmplificationCurvesView()
    {
        InitializeComponent();
        // Tunnel routing lets the handler mark wheel events as handled before these three scroll
        // viewers act on them, so the wheel does not scroll them.
        PlateScrollViewer.AddHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Tunnel);
        SamplesScrollViewer.AddHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Tunnel);
        AssaysScrollViewer.AddHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Tunnel);
        SelectSample = new RelayCommand<SampleHeaderModel>(param =>
        {
            _viewModel.SelectSample(param.RowId, param.IsCtrlPressed);
            GeneratePlot();
        });
        SelectAssay = new RelayCommand<AssayHeaderModel>(param =>
        {
            _viewModel.SelectAssay(param.Assay.LorlemexId, param.IsCtrlPressed);
            GeneratePlot();
        });
        SelectDataPoint = new RelayCommand<DataPointModel>(param =>
        {
            _viewModel.SelectDataPoint(param.DataPointId, param.IsCtrlPressed);
            GeneratePlot();
        });
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        _viewModel = this.GetDataContext<AmplificationCurvesViewModel>();
        _avaPlot = this.Get<AvaPlot>("SignalPlot");
        // With user input off, the plot cannot be panned or zoomed, so the axis limits chosen in
        // GeneratePlot stay as set.
        _avaPlot.UserInputProcessor.IsEnabled = false;
        GeneratePlot();
        _viewModel.ClearAmplificationCurves += OnClearAmplificationCurves;
        // Puts back the offset saved in OnUnloaded, so the data scroll position is kept when the
        // view is unloaded and loaded again.
        DataScrollViewer.Offset = _viewModel.OffsetDataScrollViewer;
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        PlateScrollViewer.RemoveHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged);
        SamplesScrollViewer.RemoveHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged);
        AssaysScrollViewer.RemoveHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged);
        _viewModel.ClearAmplificationCurves -= OnClearAmplificationCurves;
        _viewModel.OffsetDataScrollViewer = DataScrollViewer.Offset;
    }

    private void OnClearAmplificationCurves(object? sender, EventArgs e)
    {
        // All four scroll viewers go back to the origin, and the plot is blanked but keeps its
        // background colour.
        PlateScrollViewer.Offset = new Vector(0, 0);
        DataScrollViewer.Offset = new Vector(0, 0);
        AssaysScrollViewer.Offset = new Vector(0, 0);
        SamplesScrollViewer.Offset = new Vector(0, 0);
        ClearPlot();
    }

    private void ClearPlot()
    {
        _avaPlot.Plot.Clear();
        _avaPlot.Plot.DataBackground.Color = BackgroundColor;
        _avaPlot.Refresh();
    }

    private void GeneratePlot()
    {
        // With no data, the plot drawn last stays on screen unchanged.
        if (!_viewModel.HasData)
        {
            return;
        }
        _avaPlot.Plot.Clear();
        _avaPlot.Plot.DataBackground.Color = BackgroundColor;
        // Tick labels are shifted by one so that the zero-based signal index reads as a one-based
        // cycle: the point at x = 9 is labelled 10.
        _avaPlot.Plot.Axes.Bottom.TickGenerator = new NumericAutomatic { LabelFormatter = val => $"{val + 1}" };

        var cyclesList = _viewModel.GetAmp();
        var hasValuesGreaterThanOne = false;
        foreach (var signal in cyclesList)
        {
            _avaPlot.Plot.Add.Signal(signal);
            // Once one curve has a value above 1, the check is skipped for the remaining curves.
            if (!hasValuesGreaterThanOne)
            {
                hasValuesGreaterThanOne = signal.Any(v => v > 1);
            }
        }

        if (hasValuesGreaterThanOne)
        {
            _avaPlot.Plot.Axes.AutoScale();
        }
        else
        {
            // When no curve exceeds 1, a fixed window is used: x from 0 to 40, labelled 1 to 41,
            // and y from -0.1 to 1.1.
            _avaPlot.Plot.Axes.SetLimits(0, 40, -0.1, 1.1);
        }

        _avaPlot.Plot.Axes.Bottom.Label.Text = "Cycle";
        _avaPlot.Plot.Axes.Bottom.Label.Bold = false;
        _avaPlot.Plot.Axes.Bottom.Label.FontSize = 12;
        _avaPlot.Plot.Axes.Left.TickGenerator = new NumericAutomatic { LabelFormatter = val =>
        {
            var numberFormatInfo = Formats.NumberFormatInfoSignature();
            // With NumberDecimalDigits set to 1, the "F" format prints one decimal, so 0.46 is
            // shown as 0.5.
            numberFormatInfo.NumberDecimalDigits = 1;
            return val.ToString("F",numberFormatInfo);
        }};
        _avaPlot.Refresh();
    }

    private static void DisableScrolling_OnPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        // Marking the event as handled stops the scroll viewer from scrolling.
        e.Handled = true;
    }
}
