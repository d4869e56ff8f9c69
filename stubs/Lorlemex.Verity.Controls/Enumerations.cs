// Stand-in for the Lorlemex.Verity.Controls library: its enumerations (the Verity colour palette, plate and chip kinds).
namespace Lorlemex.Verity.Controls.Enumerations;

/// <summary>Named Verity palette colours; GetAvaloniaColor / GetScottPlotColor give their RGB.</summary>
public enum VerityColor
{
    Red, Red200, Red300, Red400, Red500, Red600, FailedDataBackground, WarningBackground, WarningText,
    Gold, Gold400, Blue100, Blue400, Sky, Sky400, Falu, Neutral200, Grey200, Grey300, Grey400, Gray300,
    GrayLight, GrayVeryDark, Purple400, Orange400, Yellow100, Yellow150, Yellow200, Yellow250, Secondary, Tertiary,
}

/// <summary>Layout hint stored on a PlateViewModel.</summary>
public enum PlateType { Individual, NON_CC }

public enum ChipType { Warning, Critical }
