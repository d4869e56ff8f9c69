// Stand-in for the Lorlemex.Verity.Controls library: the plot view models and the heat map view. The heat map is
// plotted by the ScottPlot 5 core through the AvaPlot stand-in.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using ScottPlot;
using ScottPlot.Avalonia;
using ScottPlot.TickGenerators;

namespace Lorlemex.Verity.Controls.Plots;

public abstract class ViewModelBase : ObservableObject;

/// <summary>
/// Heat map data. Intensities[row, column]: row 0 is drawn at the top; XLabels name the columns left to right and
/// YLabels name the rows bottom to top. WellIds/PlateNames follow the sample axis in the same order as its labels.
/// </summary>
public class HeatMapModel(double[,] intensities, double[,] realValues, double[] medians, string[] xLabels, string[] yLabels,
    string[] wellIds, string[] plateNames, string[]? extra, bool isRawIntensity)
{
    // `extra` is always null in the program; its meaning is unknown, so it is accepted and not used.
    public double[,] Intensities { get; } = intensities;
    public double[,] RealValues { get; } = realValues;
    public double[] Medians { get; } = medians;
    public string[] XLabels { get; } = xLabels;
    public string[] YLabels { get; } = yLabels;
    public string[] WellIds { get; } = wellIds;
    public string[] PlateNames { get; } = plateNames;
    public bool IsRawIntensity { get; } = isRawIntensity;
}

public class HeatMapPlotViewModel(HeatMapModel model, bool flag) : ViewModelBase
{
    // `flag` is always false in the program; its meaning is unknown, so it is accepted and not used.
    public HeatMapModel Model { get; } = model;
}

/// <summary>Draws the HeatMapPlotViewModel in its DataContext: coloured cells, thinned axis labels, a colour bar and a
/// tooltip with the real value, well and plate of the cell under the pointer.</summary>
public class HeatMapPlotView : UserControl
{
    public static readonly StyledProperty<bool> SampleOnXAxisProperty = AvaloniaProperty.Register<HeatMapPlotView, bool>(nameof(SampleOnXAxis));

    private readonly AvaPlot _plot = new();
    private HeatMapModel? _model;

    public HeatMapPlotView()
    {
        Content = _plot;
        _plot.UserInputProcessor.IsEnabled = false;
        _plot.PointerMoved += ShowCellTip;
        _plot.PointerExited += (_, _) => ToolTip.SetIsOpen(_plot, false);
        _plot.SizeChanged += (_, _) => SetTicks();
    }

    public bool SampleOnXAxis { get => GetValue(SampleOnXAxisProperty); set => SetValue(SampleOnXAxisProperty, value); }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        _model = (DataContext as HeatMapPlotViewModel)?.Model;
        var plot = _plot.Plot;
        plot.Clear();
        if (_model is not null)
        {
            var heatmap = plot.Add.Heatmap(_model.Intensities);
            heatmap.NaNCellColor = Color.FromHex("#C9CDD2");
            if (_model.IsRawIntensity)
                heatmap.Colormap = new ScottPlot.Colormaps.CustomInterpolated([Colors.White, Color.FromHex("#00559E")]);
            else
            {
                heatmap.Colormap = new ScottPlot.Colormaps.CustomInterpolated([Color.FromHex("#2166AC"), Colors.White, Color.FromHex("#B2182B")]);
                heatmap.ManualRange = new ScottPlot.Range(-1, 1);
            }
            plot.Add.ColorBar(heatmap);
            plot.HideGrid();
            plot.Axes.Margins(0, 0);
        }
        SetTicks();
    }

    /// <summary>Puts the labels on the axes, keeping every n-th so that they do not overlap at the current size.</summary>
    private void SetTicks()
    {
        if (_model is null) { _plot.Refresh(); return; }
        Axis(_plot.Plot.Axes.Bottom, _model.XLabels, _plot.Bounds.Width);
        Axis(_plot.Plot.Axes.Left, _model.YLabels, _plot.Bounds.Height);
        _plot.Plot.Axes.Bottom.TickLabelStyle.Rotation = _model.XLabels.Length > 12 ? 90 : 0;
        _plot.Plot.Axes.Bottom.TickLabelStyle.Alignment = _model.XLabels.Length > 12 ? Alignment.MiddleLeft : Alignment.UpperCenter;
        _plot.Refresh();

        static void Axis(IAxis axis, string[] labels, double pixels)
        {
            int step = Math.Max(1, (int)Math.Ceiling(labels.Length * 13 / Math.Max(pixels - 120, 50)));
            var ticks = new NumericManual();
            for (int i = 0; i < labels.Length; i += step) ticks.AddMajor(i, labels[i]);
            axis.TickGenerator = ticks;
            axis.TickLabelStyle.FontSize = 10;
        }
    }

    private void ShowCellTip(object? sender, PointerEventArgs e)
    {
        if (_model is null) return;
        var p = e.GetPosition(_plot);
        var at = _plot.Plot.GetCoordinates(new Pixel(p.X, p.Y));
        int rows = _model.Intensities.GetLength(0), columns = _model.Intensities.GetLength(1);
        int column = (int)Math.Round(at.X), fromBottom = (int)Math.Round(at.Y), row = rows - 1 - fromBottom;
        bool inside = column >= 0 && column < columns && row >= 0 && row < rows;
        ToolTip.SetIsOpen(_plot, inside);
        if (!inside) return;
        int sample = SampleOnXAxis ? column : fromBottom;
        string Pick(string[] a, int i) => i < a.Length ? a[i] : "";
        ToolTip.SetTip(_plot, string.Join(Environment.NewLine,
            $"{Pick(_model.XLabels, column)} / {Pick(_model.YLabels, fromBottom)}",
            $"Value: {_model.RealValues[row, column]:F2}",
            $"Well: {Pick(_model.WellIds, sample)}",
            $"Plate: {Pick(_model.PlateNames, sample)}"));
    }
}
