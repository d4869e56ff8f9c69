using System;
using Lorlemex.Signature.Common;
using Lorlemex.Verity.Controls.Enumerations;

namespace Lorlemex.Signature.Desktop.Extensions;

/// <summary>
/// Display helpers for sample types. Each switch covers the same set of members; adding a
/// SampleType member without a case here makes all three methods throw ArgumentException for it.
/// </summary>
public static class SampleTypeExtensions
{
    /// <summary>
    /// Short label for a sample type. NA maps to an empty string, so callers should expect blank
    /// labels for unused wells.
    /// </summary>
    public static string ToSampleTypeAbbrv(this SampleType sampleType) => sampleType switch
    {
        SampleType.STD => "S",
        SampleType.RP => "IPC",
        SampleType.NEG => "NC",
        SampleType.NA => "",
        SampleType.EC => "SC",
        SampleType.Cal1 => "CAL A",
        SampleType.Cal2 => "CAL B",
        SampleType.Cal3 => "CAL C",
        SampleType.EC1 => "SC1",
        SampleType.EC2 => "SC2",
        SampleType.EC3 => "SC3",
        SampleType.EC4 => "SC4",
        SampleType.Cal => "CAL",
        _ => throw new ArgumentException($"Sample type \"{sampleType}\" not recognized")
    };

    /// <summary>
    /// Two-line label for a sample type; the second line is empty when one line suffices.
    /// </summary>
    public static (string line1, string line2) ToSampleType2LineText(this SampleType sampleType) => sampleType switch
    {
        SampleType.STD => ("SAMPLE", ""),
        SampleType.RP => ("INTER PLATE", "CONTROL"),
        SampleType.NEG => ("NEGATIVE", "CONTROL"),
        SampleType.NA => ("Not used", ""),
        SampleType.EC => ("SAMPLE", "CONTROL"),
        SampleType.Cal1 => ("CALIBRATOR A", ""),
        SampleType.Cal2 => ("CALIBRATOR B", ""),
        SampleType.Cal3 => ("CALIBRATOR C", ""),
        SampleType.EC1 => ("SAMPLE", "CONTROL 1"),
        SampleType.EC2 => ("SAMPLE", "CONTROL 2"),
        SampleType.EC3 => ("SAMPLE", "CONTROL 3"),
        SampleType.EC4 => ("SAMPLE", "CONTROL 4"),
        SampleType.Cal => ("CALIBRATOR", ""),
        _ => throw new ArgumentException($"Sample type \"{sampleType}\" not recognized")
    };

    /// <summary>
    /// Background colour for a sample type. Some types share a colour: RP, Cal1 and Cal all use
    /// Red400, and EC and EC1 both use Yellow100.
    /// </summary>
    public static VerityColor GetBackGroundColor(this SampleType sampleType) => sampleType switch
    {
        SampleType.STD => VerityColor.Purple400,
        SampleType.RP => VerityColor.Red400,
        SampleType.NEG => VerityColor.Orange400,
        SampleType.NA => VerityColor.Gray300,
        SampleType.EC => VerityColor.Yellow100,
        SampleType.Cal1 => VerityColor.Red400,
        SampleType.Cal2 => VerityColor.Red300,
        SampleType.Cal3 => VerityColor.Red200,
        SampleType.EC1 => VerityColor.Yellow100,
        SampleType.EC2 => VerityColor.Yellow150,
        SampleType.EC3 => VerityColor.Yellow200,
        SampleType.EC4 => VerityColor.Yellow250,
        SampleType.Cal => VerityColor.Red400,
        _ => throw new ArgumentException($"Sample type \"{sampleType}\" not recognized")
    };
}
