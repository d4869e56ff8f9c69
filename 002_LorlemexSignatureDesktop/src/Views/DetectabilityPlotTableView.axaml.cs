/*
 * Shows the same set of models as a stacked bar chart and as a DataGrid, and keeps one selected
 * column in sync between the two. On load it builds three stacked segments per model at x
 * positions 0..n-1 and fills the grid from the view model's columns; if either step throws, both
 * are cleared and the plot is titled Error. Moving the pointer over the plot moves a faint hover
 * span and, when nothing is selected, updates the tooltip properties on the view model. A plot
 * click or a grid cell change goes through ToggleSelection, and the view model's
 * SelectedColumnIndex holds the shared state. Bar i corresponds to grid column i+1, because grid
 * column 0 is not a model column.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.ViewModels;
using ScottPlot;
using ScottPlot.Avalonia;
using ScottPlot.Plottables;
using static Lorlemex.Verity.Controls.Plots.Extensions.VerityColorExtensions;

namespace Lorlemex.Signature.Desktop.Views;

public partial class DetectabilityPlotTableView : ViewBase
{
    /// <summary>
    /// Zero tick length and frame width hide the ticks and the left, right and top frame lines. The
    /// bottom labels are rotated by -65 degrees, and the MiddleRight alignment set later puts each
    /// label's end at its tick.
    /// </summary>
    private const int TickLength = 0;
    private const int PlotFrameWidth = 0;
    private const int TickRotation = -65;

    /// <summary>
    /// The empty AvaPlot is replaced in OnLoaded by the StackBarPlot control from the markup.
    /// </summary>
    private AvaPlot _stackBarPlot = new();
    /// <summary>
    /// The hover span has 30% opacity and the selected span has 60%. Both are created hidden in
    /// AddDataToPlot.
    /// </summary>
    private HorizontalSpan _highlightedSpan;
    private HorizontalSpan _highlightedSpanSelected;
    private DetectabilityPlotTableViewModel _viewModel;
    private DataGrid _tableData;

    public DetectabilityPlotTableView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // This must run before AddDataToPlot and before any handler, because they all read
        // _viewModel.
        _viewModel = this.GetDataContext<DetectabilityPlotTableViewModel>();

        _stackBarPlot = this.Get<AvaPlot>("StackBarPlot");
        _tableData = this.Get<DataGrid>("TableData");

        _stackBarPlot.PointerMoved += OnPointerMoved;
        _stackBarPlot.PointerReleased += OnPointerReleased;
        _tableData.CurrentCellChanged += UpdateSelection_OnCurrentCellChanged;
        // Turning off ScottPlot's own input handling stops its built-in pan and zoom, so mouse
        // events drive only the hover and selection logic here.
        _stackBarPlot.UserInputProcessor.IsEnabled = false;
        try
        {
            AddDataToPlot();
            AddDataToTable();
        }
        catch (Exception exc)
        {
            _tableData.Columns.Clear();
            _stackBarPlot.Plot.Clear();
            _stackBarPlot.Plot.Title("Error");
            exc.Handle();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);

        _stackBarPlot.PointerMoved -= OnPointerMoved;
        _stackBarPlot.PointerReleased -= OnPointerReleased;
        _tableData.CurrentCellChanged -= UpdateSelection_OnCurrentCellChanged;

        // Columns are added again on every load, so clearing them here stops a later OnLoaded from
        // adding them twice.
        _tableData.Columns.Clear();
    }

    private void AddDataToPlot()
    {
        // Each model gets a tick at its own index, so ticks and bars share x = 0..n-1.
        var ticks =
            _viewModel.MissingFrequencyModels.Select((d, i) => new Tick(i, d.DisplayName))
                .ToArray();
        // GetBars returns three segments per model, so n models give 3n bars.
        var bars = _viewModel.MissingFrequencyModels.SelectMany((d, i) => GetBars(d.Frequencies, i)).ToArray();

        _stackBarPlot.Plot.Clear();
        _stackBarPlot.Plot.Add.Bars(bars);

        var ticksGenerator = new ScottPlot.TickGenerators.NumericManual(ticks);
        _stackBarPlot.Plot.Axes.Bottom.TickGenerator = ticksGenerator;

        _stackBarPlot.Plot.Axes.Bottom.MajorTickStyle.Length = TickLength;
        _stackBarPlot.Plot.Axes.Left.MajorTickStyle.Length = TickLength;
        _stackBarPlot.Plot.Axes.Left.MinorTickStyle.Length = TickLength;
        _stackBarPlot.Plot.Axes.Left.FrameLineStyle.Width = PlotFrameWidth;
        _stackBarPlot.Plot.Axes.Right.FrameLineStyle.Width = PlotFrameWidth;
        _stackBarPlot.Plot.Axes.Top.FrameLineStyle.Width = PlotFrameWidth;
        _stackBarPlot.Plot.Axes.Bottom.FrameLineStyle.Color = Colors.Gray;
        _stackBarPlot.Plot.Axes.Bottom.TickLabelStyle.Rotation = TickRotation;
        _stackBarPlot.Plot.Axes.Bottom.TickLabelStyle.Alignment = Alignment.MiddleRight;

        // A percent sign is added to each left-axis label, so 50 shows as "50%".
        var percentageLabel = new ScottPlot.TickGenerators.NumericAutomatic
        {
            LabelFormatter = (x) => $"{x}%"
        };

        _stackBarPlot.Plot.Axes.Left.TickGenerator = percentageLabel;
        // The padding is 35 px on the left and 90 px at the bottom, with 0 px on the right and
        // top. The bottom margin holds the rotated labels.
        _stackBarPlot.Plot.Layout.Fixed(new PixelPadding(35, 0, 90, 0));

        // The view cannot go beyond x -1..n+1 or y 0..105. For example, with 4 models x stays
        // within -1..5.
        var maximumBoundary = new ScottPlot.AxisRules.MaximumBoundary(_stackBarPlot.Plot.Axes.Bottom,
            _stackBarPlot.Plot.Axes.Left,
            new AxisLimits(-1, _viewModel.MissingFrequencyModels.Count + 1, 0, 105));

        _stackBarPlot.Plot.Axes.Rules.Clear();
        _stackBarPlot.Plot.Axes.Rules.Add(maximumBoundary);
        // The view starts at y 0..103, and LockedVertical pins it there, which leaves a little
        // space above a full 100% stack.
        _stackBarPlot.Plot.Axes.SetLimits(-1, ticks.Length + 1, 0, 103);

        var locked = new ScottPlot.AxisRules.LockedVertical(_stackBarPlot.Plot.Axes.Left, 0, 103);
        _stackBarPlot.Plot.Axes.Rules.Add(locked);

        _stackBarPlot.Plot.HideGrid();

        // Both spans start with zero width; HighlightArea sets their extent before they are shown.
        _highlightedSpan = _stackBarPlot.Plot.Add.HorizontalSpan(0, 0, Colors.LightBlue.WithOpacity(0.3));
        _highlightedSpan.IsVisible = false;

        _highlightedSpanSelected = _stackBarPlot.Plot.Add.HorizontalSpan(0, 0, Colors.LightBlue.WithOpacity(0.6));
        _highlightedSpanSelected.IsVisible = false;

        _stackBarPlot.Refresh();
    }

    private void AddDataToTable()
    {
        // Any earlier selection is cleared so the plot and grid start with nothing selected.
        _viewModel.ClearSelectedColumn();

        foreach (var column in _viewModel.Columns)
        {
            _tableData.Columns.Add(column);
        }

        _tableData.ItemsSource = _viewModel.DataSource;
    }

    /// <summary>
    /// The segments stack upward: valid data from 0, outside-LOQ on top of it, then missing data.
    /// For example, 70, 10 and 20 give 0–70, 70–80 and 80–100.
    /// </summary>
    private static Bar[] GetBars(DetectabilityData freq, int pos) =>
    [
        new Bar
        {
            Position = pos,
            ValueBase = 0,
            Value = freq.ValidData,
            FillColor = Verity.Controls.Enumerations.VerityColor.Sky400.GetScottPlotColor(),
            LineWidth = 0
        },
        new Bar
        {
            Position = pos,
            ValueBase = freq.ValidData,
            Value = freq.ValidData + freq.OutsideLoq,
            FillColor = Verity.Controls.Enumerations.VerityColor.Falu.GetScottPlotColor(),
            LineWidth = 0
        },
        new Bar
        {
            Position = pos,
            ValueBase = freq.ValidData + freq.OutsideLoq,
            Value = freq.ValidData + freq.OutsideLoq + freq.MissingData,
            FillColor = Verity.Controls.Enumerations.VerityColor.Neutral200.GetScottPlotColor(),
            LineWidth = 0
        }
    ];

    private void OnPointerMoved(object sender, PointerEventArgs e)
    {
        // Pointer positions lower than the PlotBorder height, measured in this view's coordinates,
        // are ignored.
        if (e.GetPosition(this).Y > PlotBorder.Height)
        {
            return;
        }

        var mousePoint = new Pixel(e.GetPosition(_stackBarPlot).X, e.GetPosition(_stackBarPlot).Y);
        var plotCoordinates = _stackBarPlot.Plot.GetCoordinates(mousePoint);
        // Adding 0.5 before the int cast picks the nearest bar: 2.4 gives 2 and 2.6 gives 3.
        // Because the cast truncates toward zero, every x from -1.5 up to 0.5 gives 0.
        var xCoordinate = (int)(plotCoordinates.X + 0.5);

        if (IsOutOfBounds(xCoordinate, _viewModel.MissingFrequencyModels.Count))
        {
            _highlightedSpan.IsVisible = false;
            return;
        }

        HighlightArea(_highlightedSpan, xCoordinate);
        _highlightedSpan.IsVisible = true;

        // While a column is selected, the tooltip keeps that column's values and hovering only
        // moves the faint span.
        if (!_viewModel.IsAnyColumnSelected())
        {
            SetTooltipInfo(_viewModel.MissingFrequencyModels[xCoordinate]);
        }

        _stackBarPlot.Refresh();
    }

    private void OnPointerReleased(object sender, PointerReleasedEventArgs e)
    {
        if (e.GetPosition(this).Y > PlotBorder.Height)
        {
            return;
        }

        var mousePoint = new Pixel(e.GetPosition(_stackBarPlot).X, e.GetPosition(_stackBarPlot).Y);
        var plotCoordinates = _stackBarPlot.Plot.GetCoordinates(mousePoint);
        var xCoordinate = (int)(plotCoordinates.X + 0.5);
        // Bar index i maps to grid column i+1. SelectColumn rejects indices past the last model.
        var columnIndex = xCoordinate + 1;

        ToggleSelection(columnIndex);
    }

    private void UpdateSelection_OnCurrentCellChanged(object sender, EventArgs eventArgs)
    {
        if (_tableData.CurrentColumn == null)
        {
            return;
        }

        // The display index is shared with the plot, so grid column 3 selects bar 2.
        var columnIndex = _tableData.CurrentColumn.DisplayIndex;
        // The row selection is reset, and only the column choice is kept.
        _tableData.SelectedIndex = -1;

        // Ignore the first column
        if (columnIndex == 0)
        {
            return;
        }

        ToggleSelection(columnIndex);
    }

    private void ToggleSelection(int columnIndex)
    {
        // Choosing the column that is already selected clears it; choosing any other column moves
        // the selection there.
        if (_viewModel.SelectedColumnIndex == columnIndex)
        {
            UnselectColumn(columnIndex);
            return;
        }

        SelectColumn(columnIndex);
    }

    /// <summary>
    /// Copies the model's name and its three formatted frequencies into view model properties.
    /// OutsideLoq goes into LessThanLod.
    /// </summary>
    private void SetTooltipInfo(MissingFrequencyModel missingFrequencyModel)
    {
        _viewModel.Assay = missingFrequencyModel.DisplayName;
        _viewModel.ValidData = missingFrequencyModel.Frequencies.ValidData.ToDisplayValue();
        _viewModel.LessThanLod = missingFrequencyModel.Frequencies.OutsideLoq.ToDisplayValue();
        _viewModel.MissingData = missingFrequencyModel.Frequencies.MissingData.ToDisplayValue();
    }

    /// <summary>
    /// Valid indices are 0..length-1. When length is 0, every x is out of bounds.
    /// </summary>
    private static bool IsOutOfBounds(int x, int length) => x < 0 || x > length - 1;

    /// <summary>
    /// Makes a col selected on the plot and scrolls the DataGrid to it.
    /// </summary>
    /// <param name="columnIndex"></param>
    private void SelectColumn(int columnIndex)
    {
        // Accepts columns 1..n only. For example, with 5 models, columns 1 to 5 are accepted.
        var plotIndex = columnIndex - 1;
        var isOutBound = plotIndex >= _viewModel.MissingFrequencyModels.Count;
        var isColIndexOutBound = columnIndex <= 0;

        if (isOutBound || isColIndexOutBound)
        {
            return;
        }

        HighlightArea(_highlightedSpanSelected, plotIndex);
        _highlightedSpanSelected.IsVisible = true;
        // The hover span is hidden so only the darker selected span shows until the pointer moves
        // again.
        _highlightedSpan.IsVisible = false;
        _viewModel.SelectedColumnIndex = columnIndex;

        _stackBarPlot.Refresh();

        SetTooltipInfo(_viewModel.MissingFrequencyModels[plotIndex]);

        // columnIndex is used directly as an index into the grid's Columns collection, so the
        // collection order must match the display indices.
        _tableData.ScrollIntoView(null, _tableData.Columns[columnIndex]);
    }

    /// <summary>
    /// Makes a col unselected view on the plot.
    /// </summary>
    /// <param name="columnIndex"></param>
    private void UnselectColumn(int columnIndex)
    {
        // -1 is taken to mean no selection, and nothing happens.
        if (columnIndex == -1)
        {
            return;
        }

        _viewModel.ClearSelectedColumn();
        _highlightedSpanSelected.IsVisible = false;
        _stackBarPlot.Refresh();

        // After clearing, the tooltip shows the model that was just unselected, after converting
        // back to its plot index.
        SetTooltipInfo(_viewModel.MissingFrequencyModels[columnIndex - 1]);
    }

    private static void HighlightArea(HorizontalSpan selectionSpan, int xCoordinate)
    {
        // The span covers the bar's whole slot. For example, index 2 gives 1.5 to 2.5.
        selectionSpan.X1 = xCoordinate - 0.5;
        selectionSpan.X2 = xCoordinate + 0.5;
    }
}
