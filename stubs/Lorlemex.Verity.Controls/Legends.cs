// Stand-in for the Lorlemex.Verity.Controls library: legend swatches (boxes and circles coloured by style class or
// by a brush) and the colour gradient bar legend of the plate data view.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Extensions;

namespace Lorlemex.Verity.Controls;

/// <summary>A square swatch whose fill comes from its class: sky400, falu or neutral200 (the detectability colours).</summary>
public class LegendColorBox : Border
{
    public LegendColorBox()
    {
        Width = Height = 20;
        CornerRadius = new CornerRadius(2);
        Classes.CollectionChanged += (_, _) => Background =
            Classes.Contains("sky400") ? new SolidColorBrush(VerityColor.Sky400.GetAvaloniaColor())
            : Classes.Contains("falu") ? new SolidColorBrush(VerityColor.Falu.GetAvaloniaColor())
            : Classes.Contains("neutral200") ? new SolidColorBrush(VerityColor.Neutral200.GetAvaloniaColor())
            : null;
    }
}

/// <summary>A square swatch filled with Color.</summary>
public class LegendColorBoxDynamic : Border
{
    public static readonly StyledProperty<IBrush?> ColorProperty = AvaloniaProperty.Register<LegendColorBoxDynamic, IBrush?>(nameof(Color));

    public LegendColorBoxDynamic()
    {
        Width = Height = 20;
        CornerRadius = new CornerRadius(2);
        this[!BackgroundProperty] = this[!ColorProperty];
    }

    public IBrush? Color { get => GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
}

/// <summary>A round swatch coloured by its class: white (grey outline), teal, falu700 or gold.</summary>
public class LegendColorCircle : Control
{
    private static readonly IPen Outline = new Pen(Palette.Brush(0x9AA1A9), 1);

    public LegendColorCircle() => Classes.CollectionChanged += (_, _) => InvalidateVisual();

    private protected IBrush Fill =>
        Classes.Contains("teal") ? Palette.Brush(0x00897B)
        : Classes.Contains("falu700") ? Palette.Brush(0x5C1010)
        : Classes.Contains("gold") ? new SolidColorBrush(VerityColor.Gold.GetAvaloniaColor())
        : Palette.White;

    protected override Size MeasureOverride(Size availableSize) => new(16, 16);

    protected override Size ArrangeOverride(Size finalSize) => new(16, 16);

    public override void Render(DrawingContext context)
    {
        var area = new Rect(0, 0, 16, 16);
        var circle = new EllipseGeometry(area.Deflate(0.5));
        using (context.PushGeometryClip(circle)) DrawFill(context, area);
        context.DrawGeometry(null, Classes.Contains("white") ? Outline : null, circle);
    }

    private protected virtual void DrawFill(DrawingContext context, Rect area) => context.FillRectangle(Fill, area);
}

/// <summary>A circle with a checkerboard of its class colour and white.</summary>
public class LegendColorCircleChequered : LegendColorCircle
{
    private protected override void DrawFill(DrawingContext context, Rect area)
    {
        context.FillRectangle(Palette.White, area);
        double cell = area.Width / 4;
        for (int i = 0; i < 4; i++)
            for (int j = (i % 2); j < 4; j += 2)
                context.FillRectangle(Fill, new Rect(i * cell, j * cell, cell, cell));
    }
}

/// <summary>A circle split into eight sectors alternating its class colour and white.</summary>
public class LegendColorCircleSectored : LegendColorCircle
{
    private protected override void DrawFill(DrawingContext context, Rect area)
    {
        context.FillRectangle(Palette.White, area);
        var c = area.Center;
        double r = area.Width;
        for (int k = 0; k < 8; k += 2)
        {
            double a0 = k * Math.PI / 4, a1 = (k + 1) * Math.PI / 4;
            var sector = new StreamGeometry();
            using (var g = sector.Open())
            {
                g.BeginFigure(c, true);
                g.LineTo(new Point(c.X + r * Math.Cos(a0), c.Y + r * Math.Sin(a0)));
                g.LineTo(new Point(c.X + r * Math.Cos(a1), c.Y + r * Math.Sin(a1)));
                g.EndFigure(true);
            }
            context.DrawGeometry(Fill, null, sector);
        }
    }
}

/// <summary>
/// A horizontal colour bar from the colour of MinColorValue (left) through the median's colour (centre, white) to the
/// colour of MaxColorValue (right), with MinValue, MiddleValue and MaxValue under it. Colours follow the Plate's
/// data-well ramp.
/// </summary>
public class ColorGradientBarLegend : StackPanel
{
    public static readonly StyledProperty<double> MinColorValueProperty = AvaloniaProperty.Register<ColorGradientBarLegend, double>(nameof(MinColorValue));
    public static readonly StyledProperty<double> MaxColorValueProperty = AvaloniaProperty.Register<ColorGradientBarLegend, double>(nameof(MaxColorValue));
    public static readonly StyledProperty<string> MinValueProperty = AvaloniaProperty.Register<ColorGradientBarLegend, string>(nameof(MinValue));
    public static readonly StyledProperty<string> MiddleValueProperty = AvaloniaProperty.Register<ColorGradientBarLegend, string>(nameof(MiddleValue));
    public static readonly StyledProperty<string> MaxValueProperty = AvaloniaProperty.Register<ColorGradientBarLegend, string>(nameof(MaxValue));

    private readonly Border _bar = new() { Height = 12, Width = 240, CornerRadius = new CornerRadius(2), BorderBrush = Palette.Alpha200, BorderThickness = new Thickness(1) };

    public ColorGradientBarLegend()
    {
        Spacing = 4;
        TextBlock Label(AvaloniaProperty p, HorizontalAlignment a) =>
            new() { [!TextBlock.TextProperty] = this[!p], HorizontalAlignment = a, FontSize = 11, Foreground = Palette.Neutral600 };
        Children.Add(_bar);
        Children.Add(new Grid
        {
            Width = 240,
            Children = { Label(MinValueProperty, HorizontalAlignment.Left), Label(MiddleValueProperty, HorizontalAlignment.Center), Label(MaxValueProperty, HorizontalAlignment.Right) },
        });
        UpdateBar();
    }

    public double MinColorValue { get => GetValue(MinColorValueProperty); set => SetValue(MinColorValueProperty, value); }
    public double MaxColorValue { get => GetValue(MaxColorValueProperty); set => SetValue(MaxColorValueProperty, value); }
    public string MinValue { get => GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
    public string MiddleValue { get => GetValue(MiddleValueProperty); set => SetValue(MiddleValueProperty, value); }
    public string MaxValue { get => GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == MinColorValueProperty || change.Property == MaxColorValueProperty) UpdateBar();
    }

    private void UpdateBar() => _bar.Background = new LinearGradientBrush
    {
        StartPoint = new RelativePoint(0, 0.5, RelativeUnit.Relative),
        EndPoint = new RelativePoint(1, 0.5, RelativeUnit.Relative),
        GradientStops = { new(Palette.Ramp(MinColorValue), 0), new(Palette.Ramp(0), 0.5), new(Palette.Ramp(MaxColorValue), 1) },
    };
}
