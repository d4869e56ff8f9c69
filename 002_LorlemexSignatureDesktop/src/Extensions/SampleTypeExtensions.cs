/*
 * Maps each SampleType to three display forms: a short abbreviation, a two-line label and a
 * VerityColor background. The three switch expressions are independent but cover the same thirteen
 * named members, so a new SampleType member needs an arm in each one. Any value without an arm,
 * including an integer cast to SampleType that names no member, reaches the discard arm and throws
 * ArgumentException naming the value.
 */
using System;
using Lorlemex.Signature.Common;
using Lorlemex.Verity.Controls.Enumerations;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class SampleTypeExtensions
{
    /// <summary>
    /// NotUsed maps to an empty string rather than throwing. The lettered calibrators keep a space
    /// before the letter, so CalibratorB becomes "CAL B".
    /// </summary>
    public static string ToSampleTypeAbbrv(this SampleType sampleType) => sampleType switch
    {
        SampleType.Sample => "S",
        SampleType.Ipc => "IPC",
        SampleType.NegCtrl => "NC",
        SampleType.NotUsed => "",
        SampleType.Control => "SC",
        SampleType.CalibratorA => "CAL A",
        SampleType.CalibratorB => "CAL B",
        SampleType.CalibratorC => "CAL C",
        SampleType.Control1 => "SC1",
        SampleType.Control2 => "SC2",
        SampleType.Control3 => "SC3",
        SampleType.Control4 => "SC4",
        SampleType.Calibrator => "CAL",
        _ => throw new ArgumentException($"Sample type \"{sampleType}\" not recognized")
    };

    /// <summary>
    /// Types whose label fits on one line return an empty second element, so Sample gives
    /// ("SAMPLE", "") while Control2 gives ("SAMPLE", "CONTROL 2").
    /// </summary>
    public static (string line1, string line2) ToSampleType2LineText(this SampleType sampleType) => sampleType switch
    {
        SampleType.Sample => ("SAMPLE", ""),
        SampleType.Ipc => ("INTER PLATE", "CONTROL"),
        SampleType.NegCtrl => ("NEGATIVE", "CONTROL"),
        SampleType.NotUsed => ("Not used", ""),
        SampleType.Control => ("SAMPLE", "CONTROL"),
        SampleType.CalibratorA => ("CALIBRATOR A", ""),
        SampleType.CalibratorB => ("CALIBRATOR B", ""),
        SampleType.CalibratorC => ("CALIBRATOR C", ""),
        SampleType.Control1 => ("SAMPLE", "CONTROL 1"),
        SampleType.Control2 => ("SAMPLE", "CONTROL 2"),
        SampleType.Control3 => ("SAMPLE", "CONTROL 3"),
        SampleType.Control4 => ("SAMPLE", "CONTROL 4"),
        SampleType.Calibrator => ("CALIBRATOR", ""),
        _ => throw new ArgumentException($"Sample type \"{sampleType}\" not recognized")
    };

    /// <summary>
    /// Several types share a colour: Ipc, CalibratorA and Calibrator all give Red400, and Control
    /// and Control1 both give Yellow100, so the colour alone does not identify the type.
    /// </summary>
    public static VerityColor GetBackGroundColor(this SampleType sampleType) => sampleType switch
    {
        SampleType.Sample => VerityColor.Purple400,
        SampleType.Ipc => VerityColor.Red400,
        SampleType.NegCtrl => VerityColor.Orange400,
        SampleType.NotUsed => VerityColor.Gray300,
        SampleType.Control => VerityColor.Yellow100,
        SampleType.CalibratorA => VerityColor.Red400,
        SampleType.CalibratorB => VerityColor.Red300,
        SampleType.CalibratorC => VerityColor.Red200,
        SampleType.Control1 => VerityColor.Yellow100,
        SampleType.Control2 => VerityColor.Yellow150,
        SampleType.Control3 => VerityColor.Yellow200,
        SampleType.Control4 => VerityColor.Yellow250,
        SampleType.Calibrator => VerityColor.Red400,
        _ => throw new ArgumentException($"Sample type \"{sampleType}\" not recognized")
    };
}
