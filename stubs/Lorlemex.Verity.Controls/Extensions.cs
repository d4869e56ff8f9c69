// Stand-in for the Lorlemex.Verity.Controls library: colour and class extension methods.
using Avalonia;
using Lorlemex.Verity.Controls.Enumerations;

namespace Lorlemex.Verity.Controls.Extensions
{
    public static class VerityColorExtensions
    {
        public static Avalonia.Media.Color GetAvaloniaColor(this VerityColor color)
        {
            uint rgb = color switch
            {
                VerityColor.Red => 0xF8C9C9, VerityColor.Red200 => 0xFAD1CE, VerityColor.Red300 => 0xF6AEA9,
                VerityColor.Red400 => 0xF28B82, VerityColor.Red500 => 0xD32F2F, VerityColor.Red600 => 0xB71C1C,
                VerityColor.FailedDataBackground => 0xF5B7B1, VerityColor.WarningBackground => 0xFFE9D6,
                VerityColor.WarningText => 0xF5A25D, VerityColor.Gold => 0xF2C94C, VerityColor.Gold400 => 0xD4A017,
                VerityColor.Blue100 => 0xDDEBF7, VerityColor.Blue400 => 0x00559E, VerityColor.Sky => 0x8EC9F0,
                VerityColor.Sky400 => 0x4FA3E0, VerityColor.Falu => 0x801818, VerityColor.Neutral200 => 0xE4E6E9,
                VerityColor.Grey200 => 0xE4E6E9, VerityColor.Grey300 => 0xC9CDD2, VerityColor.Grey400 => 0x9AA1A9,
                VerityColor.Gray300 => 0xC9CDD2, VerityColor.GrayLight => 0xD9D9D9, VerityColor.GrayVeryDark => 0x333333,
                VerityColor.Purple400 => 0xC9B3E6, VerityColor.Orange400 => 0xF5A25D, VerityColor.Yellow100 => 0xFFF8D6,
                VerityColor.Yellow150 => 0xFFF2B8, VerityColor.Yellow200 => 0xFFEC99, VerityColor.Yellow250 => 0xFFE57A,
                VerityColor.Secondary => 0xFFE9D6, VerityColor.Tertiary => 0xFCE4E4,
                _ => throw new ArgumentOutOfRangeException(nameof(color), color, null),
            };
            return Avalonia.Media.Color.FromUInt32(0xFF000000 | rgb);
        }
    }

    public static class StyledElementExtensions
    {
        public static void AddClasses(this StyledElement element, IEnumerable<string> classes) => element.Classes.AddRange(classes);
    }
}

namespace Lorlemex.Verity.Controls.Plots.Extensions
{
    using Lorlemex.Verity.Controls.Enumerations;

    public static class VerityColorExtensions
    {
        public static ScottPlot.Color GetScottPlotColor(this VerityColor color)
        {
            var c = global::Lorlemex.Verity.Controls.Extensions.VerityColorExtensions.GetAvaloniaColor(color);
            return new ScottPlot.Color(c.R, c.G, c.B, c.A);
        }
    }
}
