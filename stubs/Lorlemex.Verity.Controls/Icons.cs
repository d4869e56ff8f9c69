// Stand-in for the Lorlemex.Verity.Controls library: the icons. Each is a simple line drawing (a path in a 24x24 box)
// drawn with Brush and scaled into the control; the maker's artwork is not available.
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Lorlemex.Verity.Controls;

public abstract class IconBase : Control
{
    public static readonly StyledProperty<IBrush?> BrushProperty =
        AvaloniaProperty.Register<IconBase, IBrush?>(nameof(Brush), Palette.Blue400);

    private static readonly Dictionary<string, Geometry> Parsed = new();

    static IconBase() => AffectsRender<IconBase>(BrushProperty);

    public IBrush? Brush { get => GetValue(BrushProperty); set => SetValue(BrushProperty, value); }

    private protected abstract string Data { get; }
    private protected virtual bool Filled => false;
    private protected virtual double DefaultSize => 24;
    private protected virtual string? Label => null;
    private protected virtual IBrush? LabelBrush => Brush;

    protected override Size MeasureOverride(Size availableSize)
    {
        double side = Math.Min(DefaultSize, Math.Min(availableSize.Width, availableSize.Height));
        return new Size(side, side);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double side = Math.Min(finalSize.Width, finalSize.Height);
        if (double.IsNaN(Width) && double.IsNaN(Height)) side = Math.Min(side, DefaultSize);
        return new Size(side, side);
    }

    public override void Render(DrawingContext context)
    {
        context.FillRectangle(Brushes.Transparent, new Rect(Bounds.Size)); // the whole square takes clicks
        double side = Math.Min(Bounds.Width, Bounds.Height);
        if (side <= 0) return;
        if (!Parsed.TryGetValue(Data, out var geometry)) Parsed[Data] = geometry = Geometry.Parse(Data);
        var scale = Matrix.CreateScale(side / 24, side / 24) *
                    Matrix.CreateTranslation((Bounds.Width - side) / 2, (Bounds.Height - side) / 2);
        using (context.PushTransform(scale))
        {
            if (Filled) context.DrawGeometry(Brush, null, geometry);
            else context.DrawGeometry(null, new Pen(Brush, Label is null ? 2 : 1.5, lineCap: PenLineCap.Round, lineJoin: PenLineJoin.Round), geometry);
            if (Label is { } label)
            {
                var text = new FormattedText(label, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    new Typeface(FontFamily.Default, FontStyle.Normal, FontWeight.Bold), Math.Min(8, 18 / (label.Length * 0.6)), LabelBrush);
                context.DrawText(text, new Point((24 - text.Width) / 2, (24 - text.Height) / 2));
            }
        }
    }
}

internal static class Glyphs
{
    public const string Circle = "M2,12 A10,10 0 1 1 22,12 A10,10 0 1 1 2,12 Z";
    public const string List = "M9,6 H20 M9,12 H20 M9,18 H20 M4,6 L4.1,6 M4,12 L4.1,12 M4,18 L4.1,18";
    public const string NewProject = "M6,3 H14 L19,8 V21 H6 Z M12,11 V17 M9,14 H15";
    public const string Plate = "M3,6 H21 V18 H3 Z M7,10 L7.1,10 M12,10 L12.1,10 M17,10 L17.1,10 M7,14 L7.1,14 M12,14 L12.1,14 M17,14 L17.1,14";
    public const string Badge = "M5,2 H19 A3,3 0 0 1 22,5 V19 A3,3 0 0 1 19,22 H5 A3,3 0 0 1 2,19 V5 A3,3 0 0 1 5,2 Z";
}

/// <summary>An icon from given path data (for the fixed icons of the header controls).</summary>
internal sealed class GlyphIcon(string data, bool stroked) : IconBase
{
    private protected override string Data => data;
    private protected override bool Filled => !stroked;
}

public class AmpCurveIcon : IconBase { private protected override string Data => "M3,3 V21 H21 M5,18 C11,18 12,6 20,6"; }
public class CheckmarkIcon : IconBase { private protected override string Data => "M5,12 L10,17 L19,7"; }
public class CloseIcon : IconBase { private protected override string Data => "M6,6 L18,18 M18,6 L6,18"; }
public class DetectabilityIcon : IconBase { private protected override string Data => "M4,12 A8,8 0 1 1 20,12 A8,8 0 1 1 4,12 Z M12,2 V7 M12,17 V22 M2,12 H7 M17,12 H22"; }
public class ExportIcon : IconBase { private protected override string Data => "M14,4 H20 V10 M20,4 L11,13 M18,14 V20 H4 V6 H10"; }
public class HeatMapIcon : IconBase { private protected override string Data => "M4,4 H20 V20 H4 Z M4,9.3 H20 M4,14.7 H20 M9.3,4 V20 M14.7,4 V20"; }
public class HistoryIcon : IconBase { private protected override string Data => Glyphs.Circle + " M12,7 V12 L15.5,14"; }
public class MetricsIcon : IconBase { private protected override string Data => "M5,20 V13 M10,20 V6 M15,20 V10 M20,20 V4"; }
public class NeutralIcon : IconBase { private protected override string Data => Glyphs.Circle + " M12,11 V17 M12,7.2 L12,7.3"; }
public class PlateDataIcon : IconBase { private protected override string Data => Glyphs.Plate; }
public class PlateDetailsIcon : IconBase { private protected override string Data => "M3,6 H21 V18 H3 Z M3,10 H21 M7,6 V18"; }
public class PlateVariationIcon : IconBase { private protected override string Data => "M5,8 H11 V16 H5 Z M8,3 V8 M8,16 V21 M13,6 H19 V13 H13 Z M16,2 V6 M16,13 V18"; }
public class ProjectIcon : IconBase { private protected override string Data => "M3,6 H9 L11,8 H21 V19 H3 Z"; }
public class QualityControlSummaryIcon : IconBase { private protected override string Data => "M6,4 H18 V21 H6 Z M9,12.5 L11,14.5 L15,10"; }
public class SampleQCIcon : IconBase { private protected override string Data => "M9,3 V17 A3,3 0 0 0 15,17 V3 M8,3 H16 M9,11 H15"; }
public class SmallArrowLeftIcon : IconBase { private protected override string Data => "M15,5 L8,12 L15,19"; private protected override double DefaultSize => 16; }
public class SmallArrowRightIcon : IconBase { private protected override string Data => "M9,5 L16,12 L9,19"; private protected override double DefaultSize => 16; }
public class UploadIcon : IconBase { private protected override string Data => "M12,16 V4 M7,9 L12,4 L17,9 M4,16 V20 H20 V16"; }
public class WorkspaceIcon : IconBase { private protected override string Data => "M3,5 H21 V19 H3 Z M3,10 H21 M3,14.5 H21 M9,5 V19"; }

public class WarningIcon : IconBase
{
    static WarningIcon() => BrushProperty.OverrideDefaultValue<WarningIcon>(Palette.Orange);
    private protected override string Data => "M12,3 L22,20 H2 Z M12,9 V14 M12,17 L12,17.1";
}

/// <summary>The maker's logo: a filled circle with an "L".</summary>
public class LorlemexIcon : IconBase
{
    private protected override string Data => Glyphs.Circle;
    private protected override bool Filled => true;
    private protected override double DefaultSize => 40;
    private protected override string? Label => "L";
    private protected override IBrush? LabelBrush => Brushes.White;
}

// Product badges: a rounded square with the product's short name.
public class NpxsFlexIcon : IconBase { private protected override string Data => Glyphs.Badge; private protected override double DefaultSize => 48; private protected override string? Label => "Flex"; }
public class NpxsFocusIcon : IconBase { private protected override string Data => Glyphs.Badge; private protected override double DefaultSize => 48; private protected override string? Label => "Focus"; }
public class NpxsT48Icon : IconBase { private protected override string Data => Glyphs.Badge; private protected override double DefaultSize => 48; private protected override string? Label => "T48"; }
public class NpxsT96Icon : IconBase { private protected override string Data => Glyphs.Badge; private protected override double DefaultSize => 48; private protected override string? Label => "T96"; }
