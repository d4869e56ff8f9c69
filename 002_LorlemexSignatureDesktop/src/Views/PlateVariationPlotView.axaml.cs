/*
 * Draws one box plot per plate from the view model's data, with each plate's samples overlaid as
 * unconnected points and the plate ids as x-axis labels, and then adds a hidden ring marker. The
 * plot is built on load. When the pointer moves, its x position picks the nearest box. The sample
 * in that box closest to the pointer in pixels is then found, and its plate, sample id and
 * formatted sum are written to the view model. The marker moves onto that sample and shows;
 * leaving the control hides it.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Plots.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.TickGenerators;
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using Lorlemex.Signature.Desktop.Models.Plots.ZScore;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Views;

public partial class PlateVariationPlotView : ViewBase
{

    /// <summary>
    /// Starts as a detached marker so that hiding it on pointer exit works before the plot is
    /// built. AddHighlightMarker replaces it with one that is placed in the plot.
    /// </summary>
    private Marker _highlightedMarker = new Marker();

    public PlateVariationPlotView()
    {
        InitializeComponent();
    }

    #region Base Overrides

    protected override void OnLoaded(RoutedEventArgs e)
    {
        GeneratePlot();
    }

    private void GeneratePlot()
    {
        // Clearing removes every plottable, including the previous highlight marker, which is why
        // AddHighlightMarker runs again further down.
        AvaPlot.Plot.Clear();

        AvaPlot.UserInputProcessor.DoubleLeftClickBenchmark(false);

        var plateMetricItems = GetDataContext<PlateVariationPlotViewModel>().BoxPlotInfo;
        var xAxisLabels = plateMetricItems.BoxPlotInfos.Select(item => item.PlateId.Value).ToList();
        var xAxisTicks = new NumericManual();

        // Box i sits at x = i, so a box's index in the list and its x position are the same
        // number, and GetXCoordinate relies on that.
        for(var i = 0; i < plateMetricItems.BoxPlotInfos.Count; ++i)
        {
            var boxPlot = AvaPlot.Plot.Add.Box(new Box
            {
                Position = i,
                BoxMin = plateMetricItems.BoxPlotInfos[i].Q1,
                BoxMax = plateMetricItems.BoxPlotInfos[i].Q3,
                WhiskerMax = plateMetricItems.BoxPlotInfos[i].max,
                WhiskerMin = plateMetricItems.BoxPlotInfos[i].min,
                BoxMiddle = plateMetricItems.BoxPlotInfos[i].Q2
            });

            boxPlot.FillColor = VerityColor.GrayLight.GetScottPlotColor();
            boxPlot.LineColor = VerityColor.GrayVeryDark.GetScottPlotColor();

            // Sample points use the X values stored in the data rather than i.
            var yCoordinates = plateMetricItems.BoxPlotInfos[i].SampleSumCoordinates.Select(s => s.Value.Y).ToList();
            var xCoordinates = plateMetricItems.BoxPlotInfos[i].SampleSumCoordinates.Select(s => s.Value.X).ToList();

            AvaPlot.Plot.Add.Scatter(xCoordinates, yCoordinates, VerityColor.GrayVeryDark.GetScottPlotColor())
                .LineStyle = LineStyle.None;

            xAxisTicks.AddMajor(i, xAxisLabels[i]);
        }

        ScalePlot();

        StylePlot(xAxisTicks);

        AddHighlightMarker();

        AvaPlot.Refresh();
    }

    private void ScalePlot()
    {
        AvaPlot.Plot.Axes.AutoScaleX();
        AvaPlot.Plot.Axes.AutoScaleY();
        // With few plates the x range is widened to a fixed span of eleven positions, so the boxes
        // are not stretched. For example, three plates at 0 to 2 autoscale to a right edge below
        // 10, and the range becomes -0.8 to 10.8.
        if (AvaPlot.Plot.Axes.GetLimits().Right < 10d)
        {
            AvaPlot.Plot.Axes.SetLimitsX(-0.8d, 10.8d);
        }

    }

    private void StylePlot(NumericManual xAxisTicks)
    {
        var showAllAssays = GetDataContext<PlateVariationPlotViewModel>().ShowAllAssays;
        var displayType = GetDataContext<PlateVariationPlotViewModel>().DisplayTypeText;
        AvaPlot.Plot.Axes.Left.Label.Text = showAllAssays ? "Sum of all assays" : displayType;

        AvaPlot.Plot.Axes.Bottom.TickGenerator = xAxisTicks;
        // Labels are tilted 25 degrees, and the axis keeps at least 100 pixels so that long plate
        // ids fit.
        AvaPlot.Plot.Axes.Bottom.TickLabelStyle.Rotation = 25;
        AvaPlot.Plot.Axes.Bottom.TickLabelStyle.Alignment = Alignment.UpperLeft;
        AvaPlot.Plot.Axes.Bottom.MinimumSize = 100;
    }

    #endregion Base Overrides

    #region Hover
    
    protected override void OnPointerMoved(PointerEventArgs e)
    {
        var boxPlotInfo = GetDataContext<PlateVariationPlotViewModel>().BoxPlotInfo;
        var pointerPixel = new Pixel(e.GetPosition(this).X, e.GetPosition(this).Y);
        SetTooltipInfo(boxPlotInfo, pointerPixel);
        AvaPlot.Refresh();
    }

    protected override void OnPointerEntered(PointerEventArgs e)
    {
        base.Focus();
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        _highlightedMarker.IsVisible = false;
    }

    private KeyValuePair<SampleId, Coordinates> FindClosestDataPoint(Pixel pointerPixel, BoxPlotItemInfo boxPlotInfo)
    {
        // The caller ensures the list is not empty, so First is safe here. On a tie the earlier
        // sample is kept, because the comparison is strict.
        var closestMatch = boxPlotInfo.SampleSumCoordinates.First();
        var sampleDatapointPixel = AvaPlot.Plot.GetPixel(closestMatch.Value);
        var closestDistance = Distance(pointerPixel, sampleDatapointPixel);

        foreach(var sample in boxPlotInfo.SampleSumCoordinates)
        {
            var tempSampleDistance = Distance(pointerPixel, AvaPlot.Plot.GetPixel(sample.Value));
            if(tempSampleDistance < closestDistance)
            {
                closestDistance = tempSampleDistance;
                closestMatch = sample;
            }
        }

        return closestMatch;
    }

    /// <summary>
    /// Shows the sample closest to the pointer within the box under it, and marks it in the plot.
    /// </summary>
    private void SetTooltipInfo(BoxPlotInfo boxPlotInfo, Pixel pointerPixel)
    {
        if (boxPlotInfo.BoxPlotInfos.Count == 0) return;
        var x = AvaPlot.Plot.GetCoordinates(pointerPixel).X;
        var box = boxPlotInfo.BoxPlotInfos[GetXCoordinate(x, boxPlotInfo.BoxPlotInfos.Count)];
        // A plate with no samples has nothing to highlight, and FindClosestDataPoint would throw
        // on it.
        if (box.SampleSumCoordinates.Count == 0) return;
        var (sampleId, coordinates) = FindClosestDataPoint(pointerPixel, box);
        var viewModel = GetDataContext<PlateVariationPlotViewModel>();
        viewModel.PlateId = box.PlateId.Value;
        viewModel.SampleId = sampleId.Value;
        // The sum always uses a dot and two decimals, for example 3.14159 becomes "3.14".
        viewModel.SampleSum = coordinates.Y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        _highlightedMarker.Location = coordinates;
        _highlightedMarker.IsVisible = true;
    }

    private static double Distance(Pixel pointerPixel, Pixel sampleDatapointPixel)
    {
        return Math.Sqrt(Math.Pow(pointerPixel.X - sampleDatapointPixel.X, 2) + Math.Pow(pointerPixel.Y - sampleDatapointPixel.Y, 2));
    }

    private void AddHighlightMarker()
    {
        // The marker is added after all boxes and scatters, so it is drawn above them.
        _highlightedMarker = AvaPlot.Plot.Add.Marker(0, 0, MarkerShape.FilledCircle, 10);
        _highlightedMarker.MarkerStyle = new MarkerStyle(MarkerShape.OpenCircle, 10, VerityColor.GrayVeryDark.GetScottPlotColor());
        _highlightedMarker.IsVisible = false;
    }


    /// <summary>
    /// Rounds to the nearest box index and clamps it to 0 through listLength - 1. For example, x =
    /// 2.6 with three boxes rounds to 3 and is clamped to 2, and x = -0.4 gives 0. Math.Round
    /// rounds halves to even, so 2.5 gives 2.
    /// </summary>
    private static int GetXCoordinate(double xCord, int listLength)
    {
        var xGroup = (int)Math.Round(xCord);

        if (xGroup < 1) { return 0; }

        if (xGroup > listLength - 1) { return listLength - 1; }

        return xGroup;
    }

    #endregion Hover
}
