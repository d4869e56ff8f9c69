/*
 * Draws a scatter chart of per-sample deviation values on a ScottPlot AvaPlot and lets the user
 * hover over or click a sample column. OnLoaded finds the plot control and wires the pointer
 * handlers. It then runs ConfigurePlot, AddScatterPlots, StylePlot, AddHorizontalSpans and
 * ScaleAndRefresh in that order; if any step throws, it shows an empty "Error" plot instead. The
 * pointer handlers share two highlight spans and _clickedXCoordinate, which is NaN while no sample
 * is selected. They round the pointer's x to a sample index and pass it to the view model's
 * SetTooltipInfo.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Models.Plots.Scatter;
using Lorlemex.Signature.Desktop.ViewModels;
using ScottPlot;
using ScottPlot.Avalonia;
using ScottPlot.Plottables;
using ScottPlot.TickGenerators;

namespace Lorlemex.Signature.Desktop.Views;

public partial class SamplePlotView : ViewBase
{
    /// <summary>
    /// Starts as a placeholder so the field is never null; OnLoaded replaces it with the control
    /// named SampleScatterPlot, and OnUnloaded unsubscribes from whichever instance is held.
    /// </summary>
    private AvaPlot _sampleScatterPlot = new();
    /// <summary>
    /// Light hover band that follows the pointer; null until AddHorizontalSpans runs.
    /// </summary>
    private HorizontalSpan? _highlightedSpan;
    /// <summary>
    /// Darker band marking the clicked sample; shown only while _clickedXCoordinate holds an index.
    /// </summary>
    private HorizontalSpan? _highlightedSpanSelected;
    /// <summary>
    /// A double so that NaN can mean "no selection"; otherwise it holds a whole-number sample
    /// index.
    /// </summary>
    private double _clickedXCoordinate;

    public SamplePlotView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // Precondition: DataContext must already be a SamplePlotViewModel when the view loads,
        // because this line runs outside the try block.
        var sampleScatterPlotData = (DataContext as SamplePlotViewModel)!.SampleScatterPlotInfo;

        _sampleScatterPlot = this.Find<AvaPlot>(nameof(SampleScatterPlot)) ??
                             throw new System.InvalidOperationException();
        _sampleScatterPlot.PointerMoved += OnPointerMoved;
        _sampleScatterPlot.PointerPressed += OnPointerPressed;
        // Resets the selection on every load, so an earlier selection does not carry over.
        _clickedXCoordinate = double.NaN;

        // Clears any plottables from an earlier load so that series and lines are not added twice.
        _sampleScatterPlot.Plot.Clear();

        try
        {
            ConfigurePlot(_sampleScatterPlot);

            AddScatterPlots(sampleScatterPlotData);

            StylePlot(sampleScatterPlotData);

            // The spans are created only here, but the pointer handlers dereference them with !,
            // so the catch block below unsubscribes the handlers if any earlier step throws.
            AddHorizontalSpans();

            ScaleAndRefresh();
        }
        catch (System.Exception ex)
        {
            _sampleScatterPlot.Plot.Clear();
            _sampleScatterPlot.Plot.Title("Error");
            _sampleScatterPlot.PointerMoved -= OnPointerMoved;
            _sampleScatterPlot.PointerPressed -= OnPointerPressed;
            ex.Handle();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        _sampleScatterPlot.PointerMoved -= OnPointerMoved;
        _sampleScatterPlot.PointerPressed -= OnPointerPressed;
    }


    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        var sampleScatterItems = ((SamplePlotViewModel)DataContext!).SampleScatterPlotInfo.SampleScatterItems;
        var point = _sampleScatterPlot.Plot.GetCoordinates(
            new ScottPlot.Pixel(e.GetPosition(_sampleScatterPlot).X, e.GetPosition(_sampleScatterPlot).Y));
        // Rounds to the nearest sample index, since samples sit at whole-number x values; for
        // example, x = 2.4 gives 2 and x = 2.6 gives 3.
        int xCoordinate = (int)(point.X + 0.5);

        if (IsOutOfBounds(xCoordinate, sampleScatterItems.Count))
        {
            _highlightedSpan!.IsVisible = false;
            return;
        }

        HighlightArea(_highlightedSpan!, xCoordinate);
        _highlightedSpan!.IsVisible = true;

        // While a sample is selected, the hover band still moves, but the tooltip keeps showing
        // the selected sample.
        if (double.IsNaN(_clickedXCoordinate))
        {
            ((SamplePlotViewModel)DataContext!).SetTooltipInfo(xCoordinate);
        }

        _sampleScatterPlot.Refresh();
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Passes the event to the view's own pointer-pressed handling before the plot-specific
        // logic.
        base.OnPointerPressed(e);

        var sampleScatterItems = ((SamplePlotViewModel)DataContext!).SampleScatterPlotInfo.SampleScatterItems;
        var point = _sampleScatterPlot.Plot.GetCoordinates(
            new ScottPlot.Pixel(e.GetPosition(_sampleScatterPlot).X, e.GetPosition(_sampleScatterPlot).Y));
        int xCoordinate = (int)(point.X + 0.5);

        // Clicks outside the sample range change nothing: the selection, the spans and the tooltip
        // all stay as they were.
        if (IsOutOfBounds(xCoordinate, sampleScatterItems.Count))
        {
            return;
        }

        // _clickedXCoordinate is NaN when nothing is selected. Casting NaN to int yields an
        // unspecified value, so NaN is checked first and treated as "not equal" to any real index.
        // Clicking the selected sample again therefore deselects it, and clicking any other sample
        // moves the selection.
        if (double.IsNaN(_clickedXCoordinate) || (int)_clickedXCoordinate != xCoordinate)
        {
            // Selecting moves both spans to the clicked column but hides the hover band, so only
            // the darker selection band is visible there.
            HighlightArea(_highlightedSpanSelected!, xCoordinate);
            _highlightedSpanSelected!.IsVisible = true;
            HighlightArea(_highlightedSpan!, xCoordinate);
            _highlightedSpan!.IsVisible = false;
            _clickedXCoordinate = xCoordinate;
        }
        else
        {
            // Deselecting returns early, so SetTooltipInfo is not called; the next pointer move
            // then updates the tooltip again because the field is NaN.
            _highlightedSpanSelected!.IsVisible = false;
            _clickedXCoordinate = double.NaN;
            _sampleScatterPlot.Refresh();
            return;
        }

        ((SamplePlotViewModel)DataContext!).SetTooltipInfo(xCoordinate);

        _sampleScatterPlot.Refresh();
    }

    /// <summary>
    /// Valid indices run from 0 to length - 1; for length 5, index 5 is out of bounds, and for
    /// length 0 every index is.
    /// </summary>
    private static bool IsOutOfBounds(int x, int length) => x < 0 || x > (length - 1);


    private static void ConfigurePlot(AvaPlot plot)
    {
        // Disable the benchmark overlay shown on double click
        plot.UserInputProcessor.DoubleLeftClickBenchmark(false);
    }


    private void AddScatterPlots(ScatterPlotInfo data)
    {
        // Each series below lists one value per sample position, and every series is plotted
        // against the same x indices 0 to Count - 1.
        var passedIncCtrlValues = data.PassedIncCtrlValues;
        var passedDetCtrlValues = data.PassedDetCtrlValues;
        var warnedIncCtrlValues = data.WarnedIncCtrlDisplayValues;
        var warnedDetCtrlValues = data.WarnedDetCtrlDisplayValues;
        var positiveOutlierIncCtrlDisplayValues = data.PositiveOutlierIncCtrlDisplayValues;
        var negativeOutlierIncCtrlDisplayValues = data.NegativeOutlierIncCtrlDisplayValues;
        var positiveOutlierDetCtrlDisplayValues = data.PositiveOutlierDetCtrlDisplayValues;
        var negativeOutlierDetCtrlDisplayValues = data.NegativeOutlierDetCtrlDisplayValues;
        var nanValues = data.NaNValuesToDisplay;

        var xCoordinates = Enumerable.Range(0, data.SampleScatterItems.Count).ToList();

        // A series is added only if at least one of its values is not NaN. Only series that have a
        // Label get a legend entry, so the warned and outlier series share their markers without
        // separate legend rows.
        if (passedIncCtrlValues.Any(x => !double.IsNaN(x))
        ) // dont want to draw anything if there are no passed values, this is the requested behaviour
        {
            var passedIncCtrlRangeScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, passedIncCtrlValues);
            passedIncCtrlRangeScatter.MarkerStyle.Shape = MarkerShape.FilledSquare;
            passedIncCtrlRangeScatter.Color = Colors.DarkOrange;
            passedIncCtrlRangeScatter.LineStyle = LineStyle.None;
            passedIncCtrlRangeScatter.MarkerSize = 7;
            passedIncCtrlRangeScatter.Label = "Inc Ctrl 1";
        }

        if (passedDetCtrlValues.Any(x => !double.IsNaN(x))
        ) // dont want to draw anything if there are no passed values, this is the requested behaviour
        {
            var instrumentIncCtrlColor = new Color(0, 148, 173, 255);
            var passedDetCtrlRangeScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, passedDetCtrlValues);
            passedDetCtrlRangeScatter.MarkerStyle.Shape = MarkerShape.FilledDiamond;
            passedDetCtrlRangeScatter.Color = instrumentIncCtrlColor;
            passedDetCtrlRangeScatter.LineStyle = LineStyle.None;
            passedDetCtrlRangeScatter.MarkerSize = 7;
            passedDetCtrlRangeScatter.Label = "Det Ctrl";
        }

        if (warnedIncCtrlValues.Any(x => !double.IsNaN(x)))
        {
            var warnedIncCtrlRangeScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, warnedIncCtrlValues);
            warnedIncCtrlRangeScatter.MarkerStyle.Shape = MarkerShape.FilledSquare;
            warnedIncCtrlRangeScatter.LineStyle = LineStyle.None;
            warnedIncCtrlRangeScatter.Color = Colors.Red;
            warnedIncCtrlRangeScatter.MarkerSize = 7;
        }

        if (warnedDetCtrlValues.Any(x => !double.IsNaN(x)))
        {
            var warnedDetCtrlRangeScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, warnedDetCtrlValues);
            warnedDetCtrlRangeScatter.MarkerStyle.Shape = MarkerShape.FilledDiamond;
            warnedDetCtrlRangeScatter.LineStyle = LineStyle.None;
            warnedDetCtrlRangeScatter.Color = Colors.Red;
            warnedDetCtrlRangeScatter.MarkerSize = 7;
        }

        if (positiveOutlierIncCtrlDisplayValues.Any(x => !double.IsNaN(x)))
        {
            var positiveOutlierScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, positiveOutlierIncCtrlDisplayValues);
            positiveOutlierScatter.LineStyle = LineStyle.None;
            positiveOutlierScatter.MarkerStyle.Shape = MarkerShape.FilledTriangleUp;
            positiveOutlierScatter.Color = Colors.Red;
            positiveOutlierScatter.MarkerSize = 8;
        }

        if (negativeOutlierIncCtrlDisplayValues.Any(x => !double.IsNaN(x)))
        {
            var negativeOutlierScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, negativeOutlierIncCtrlDisplayValues);
            negativeOutlierScatter.LineStyle = LineStyle.None;
            negativeOutlierScatter.MarkerStyle.Shape = MarkerShape.FilledTriangleDown;
            negativeOutlierScatter.Color = Colors.Red;
            negativeOutlierScatter.MarkerSize = 8;
        }


        if (positiveOutlierDetCtrlDisplayValues.Any(x => !double.IsNaN(x)))
        {
            var positiveOutlierScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, positiveOutlierDetCtrlDisplayValues);
            positiveOutlierScatter.LineStyle = LineStyle.None;
            positiveOutlierScatter.MarkerStyle.Shape = MarkerShape.FilledTriangleUp;
            positiveOutlierScatter.Color = Colors.Red;
            positiveOutlierScatter.MarkerSize = 8;
        }

        if (negativeOutlierDetCtrlDisplayValues.Any(x => !double.IsNaN(x)))
        {
            var negativeOutlierScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, negativeOutlierDetCtrlDisplayValues);
            negativeOutlierScatter.LineStyle = LineStyle.None;
            negativeOutlierScatter.MarkerStyle.Shape = MarkerShape.FilledTriangleDown;
            negativeOutlierScatter.Color = Colors.Red;
            negativeOutlierScatter.MarkerSize = 8;
        }
        
        // Plotted with an X-shaped marker; this is the only red series that has a legend label.
        if (nanValues.Any(x => !double.IsNaN(x)))
        {
            var nanValuesScatter =
                _sampleScatterPlot.Plot.Add.Scatter(xCoordinates, nanValues);
            nanValuesScatter.LineStyle = LineStyle.None;
            nanValuesScatter.MarkerStyle.Shape = MarkerShape.Eks;
            nanValuesScatter.Color = Colors.Red;
            nanValuesScatter.MarkerSize = 9;
            nanValuesScatter.Label = "Not a number";
        }
    }


    private void StylePlot(ScatterPlotInfo data)
    {
        var sampleNames = data.SampleNames;

        // Gray zero line that marks no deviation.
        _sampleScatterPlot.Plot.Add.HorizontalLine(0, 2, color: Colors.Gray);
        // The two light-blue lines at +0.3 and -0.3 span from x = 0 to x = Count.
        var threshold1yLimit = _sampleScatterPlot.Plot.Add.Line(0, 0.3, data.SampleScatterItems.Count, 0.3);
        threshold1yLimit.LineStyle.Color = Colors.LightBlue;
        threshold1yLimit.LineStyle.Width = 2;

        var threshold2yLimit = _sampleScatterPlot.Plot.Add.Line(0, -0.3, data.SampleScatterItems.Count, -0.3);
        threshold2yLimit.LineStyle.Color = Colors.LightBlue;
        threshold2yLimit.LineStyle.Width = 2;

        // Only the lower line is labelled, so the pair shows up as a single legend entry.
        threshold2yLimit.Label = "Recommended threshold";
        threshold2yLimit.MarkerSize = 0;
        threshold2yLimit.MarkerStyle.IsVisible = false;


        // One tick per sample, placed at its index and labelled with its name, so tick positions
        // match the scatter x values.
        var xTicks = sampleNames.Select((sampleName, index) => new Tick(index, sampleName));
        _sampleScatterPlot.Plot.Axes.Bottom.TickGenerator = new NumericManual(xTicks.ToArray());
        _sampleScatterPlot.Plot.Axes.Bottom.TickLabelStyle.Rotation = 50;
        _sampleScatterPlot.Plot.Axes.Bottom.TickLabelStyle.Alignment = Alignment.UpperLeft;
        // The minimum sizes keep room for the rotated sample names below the plot and add a margin
        // on the right.
        _sampleScatterPlot.Plot.Axes.Bottom.MinimumSize = 100;
        _sampleScatterPlot.Plot.Axes.Right.MinimumSize = 100;

        // The dashed line falls halfway between the last of the first NumCustomerSamples samples
        // and the next one; for example, 10 puts it at 9.5, between indices 9 and 10.
        var displayThreshold = _sampleScatterPlot.Plot.Add.VerticalLine(data.NumCustomerSamples - 0.5);
        displayThreshold.LineStyle.Width = 1;
        displayThreshold.LineStyle.Pattern = LinePattern.Dashed;
        displayThreshold.LineStyle.Color = Colors.Black;

        _sampleScatterPlot.Plot.ShowLegend();
        _sampleScatterPlot.Plot.Legend.Location = Alignment.UpperLeft;

        _sampleScatterPlot.Plot.Legend.BackgroundFill.Color = Colors.White.WithOpacity(0.25);

        _sampleScatterPlot.Plot.Title("Control signal deviation from median");
        _sampleScatterPlot.Plot.Axes.Left.Label.Text = "Deviation from median (NPX)";

        _sampleScatterPlot.Plot.Axes.Left.TickGenerator = new NumericAutomatic
        {
            LabelFormatter = val =>
            {
                // Labels on the left axis use the number format returned by
                // Formats.NumberFormatInfoSignature, with one decimal digit.
                var format = Formats.NumberFormatInfoSignature();
                format.NumberDecimalDigits = 1;
                return val.ToString("F", format);
            }
        };
    }

    private void AddHorizontalSpans()
    {
        // Both spans start with zero width at x = 0 and hidden; HighlightArea sets their real
        // bounds before they are shown. The selected span is more opaque (0.6 against 0.3).
        _highlightedSpan = _sampleScatterPlot.Plot.Add.HorizontalSpan(0, 0, Colors.LightBlue.WithOpacity(0.3));
        _highlightedSpanSelected =
            _sampleScatterPlot.Plot.Add.HorizontalSpan(0, 0, Colors.LightBlue.WithOpacity(0.6));
        _highlightedSpan!.IsVisible = false;
        _highlightedSpanSelected!.IsVisible = false;
    }

    private void ScaleAndRefresh()
    {
        // The y range is fixed at -1.1 to 1.1 rather than auto-scaled, so the ±0.3 thresholds
        // always sit at the same height; values beyond that range fall outside the initial view.
        _sampleScatterPlot.Plot.Axes.SetLimitsY(-1.1, 1.1);
        _sampleScatterPlot.Plot.Axes.AutoScaleX();
        _sampleScatterPlot.Refresh();
    }

    private static void HighlightArea(HorizontalSpan selectionSpan, int xCoordinate)
    {
        // 0.5 on each side of the xCoordinate
        selectionSpan.X1 = xCoordinate - 0.5;
        // Gives a band one unit wide centered on the sample; for example, index 3 covers 2.5 to
        // 3.5, which meets the neighboring bands with no gap.
        selectionSpan.X2 = xCoordinate + 0.5;
    }

    public void Border_PointerPressed(object sender, PointerPressedEventArgs args)
    {
        // Opens the flyout attached to the pressed control; if the sender is not a Control,
        // nothing happens.
        Control? control = sender as Control;

        if (control is not null)
        {
            FlyoutBase.ShowAttachedFlyout(control);
        }
    }
}
