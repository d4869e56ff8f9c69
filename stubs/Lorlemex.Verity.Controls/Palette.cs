// Stand-in for the Lorlemex.Verity.Controls library: colours the stand-in controls draw with (same values as the
// theme's brushes), and the value ramp shared by Plate, ColorGradientBarLegend and HeatMapPlotView.
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Lorlemex.Verity.Controls;

internal static class Palette
{
    public static readonly IBrush Blue100 = Brush(0xDDEBF7), Blue400 = Brush(0x00559E), Blue600 = Brush(0x003A6C),
        Alpha100 = Brush(0xF7F9FB), Alpha200 = Brush(0xE1E6EC), Neutral200 = Brush(0xE4E6E9), Neutral500 = Brush(0x6B737C),
        Neutral600 = Brush(0x3E454D), Orange = Brush(0xF5A25D), Red = Brush(0xC62828), White = Brush(0xFFFFFF);

    public static IBrush Brush(uint rgb) => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF000000 | rgb));

    /// <summary>(background, foreground) of a banner or toast of the given kind.</summary>
    public static (IBrush Background, IBrush Foreground) Alert(AlertType type) => type switch
    {
        AlertType.Success => (Brush(0xE3F4E8), Brush(0x1E7B3A)),
        AlertType.Warning => (Brush(0xFFE9D6), Brush(0x8A4B00)),
        AlertType.Error or AlertType.Fail => (Brush(0xFCE4E4), Red),
        _ => (Blue100, Blue600),
    };

    public static string AlertClass(AlertType type) => type switch
    {
        AlertType.Success => "toast-success",
        AlertType.Warning => "toast-warning",
        AlertType.Error or AlertType.Fail => "toast-error",
        _ => "toast-neutral",
    };

    private static readonly Color Low = Color.FromRgb(0x21, 0x66, 0xAC), Mid = Colors.White, High = Color.FromRgb(0xB2, 0x18, 0x2B);
    public static readonly Color Missing = Color.FromRgb(0xC9, 0xCD, 0xD2);

    /// <summary>Blue (-1) through white (0) to red (+1), clamped; NaN is grey.</summary>
    public static Color Ramp(double value)
    {
        if (double.IsNaN(value)) return Missing;
        double t = Math.Clamp(value, -1, 1);
        var (from, to, f) = t < 0 ? (Mid, Low, -t) : (Mid, High, t);
        byte Mix(byte a, byte b) => (byte)Math.Round(a + (b - a) * f);
        return Color.FromRgb(Mix(from.R, to.R), Mix(from.G, to.G), Mix(from.B, to.B));
    }
}
