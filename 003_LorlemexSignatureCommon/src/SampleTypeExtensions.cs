/*
 * Converts between SampleType values and their upper-case text names, and maps control and
 * calibrator types to their SampleControlType and NormalizerType. ToTypeName and ToSampleType
 * round-trip, except that "EMPTY" also reads as NotUsed and that, for any product other than
 * Focus, the numbered first control and calibrator fold into the unnumbered ones. Each mapping
 * throws on a value it does not list.
 */
using System.ComponentModel;
using Lorlemex.Signature.Common.domain;
namespace Lorlemex.Signature.Common;
public static class SampleTypeExtensions
{
    /// <summary>
    /// A value with no listed name reaches the discard arm and throws InvalidEnumArgumentException
    /// rather than returning a default.
    /// </summary>
    public static string ToTypeName(this SampleType sampleType) => sampleType switch
    {
        SampleType.NotUsed => "NOT_USED",
        SampleType.Sample => "SAMPLE",
        SampleType.NegCtrl => "NEGATIVE_CONTROL",
        SampleType.Control => "SAMPLE_CONTROL",
        SampleType.Control1 => "SAMPLE_CONTROL_1",
        SampleType.Control2 => "SAMPLE_CONTROL_2",
        SampleType.Control3 => "SAMPLE_CONTROL_3",
        SampleType.Control4 => "SAMPLE_CONTROL_4",
        SampleType.Calibrator => "CALIBRATOR",
        SampleType.CalibratorA => "CALIBRATOR_A",
        SampleType.CalibratorB => "CALIBRATOR_B",
        SampleType.CalibratorC => "CALIBRATOR_C",
        SampleType.Ipc => "INTERPLATE_CONTROL",
        _ => throw new InvalidEnumArgumentException($"'{sampleType}' was not mapped in SampleTypeExtensions.ToTypeName."),
    };

    /// <summary>
    /// Control and Control1 both map to SampleControl1; Sample, NegCtrl, NotUsed, Ipc and all
    /// calibrators throw.
    /// </summary>
    public static SampleControlType ToSampleControlType(this SampleType sampleType) => sampleType switch
    {
        SampleType.Control => SampleControlType.SampleControl1,
        SampleType.Control1 => SampleControlType.SampleControl1,
        SampleType.Control2 => SampleControlType.SampleControl2,
        SampleType.Control3 => SampleControlType.SampleControl3,
        SampleType.Control4 => SampleControlType.SampleControl4,
        _ => throw new InvalidEnumArgumentException($"{sampleType} is not a valid {typeof(SampleControlType)}.")
    };

    /// <summary>
    /// Calibrator, CalibratorA and Ipc all share NormalizerType A; sample and control types throw.
    /// </summary>
    public static NormalizerType ToNormalizerType(this SampleType sampleType) => sampleType switch
    {
        SampleType.Calibrator => NormalizerType.A,
        SampleType.CalibratorA => NormalizerType.A,
        SampleType.CalibratorB => NormalizerType.B,
        SampleType.CalibratorC => NormalizerType.C,
        SampleType.Ipc => NormalizerType.A,
        _ => throw new InvalidEnumArgumentException($"{sampleType} is not a valid {typeof(NormalizationType)}.")
    };

    public static SampleType ToSampleType(this string sampleTypeName, ProductType productType)
    {
        // ToUpper makes matching case-insensitive, so "sample_control_1" and "SAMPLE_CONTROL_1"
        // give the same value; unknown names throw SignatureException.
        var rv = sampleTypeName.ToUpper() switch
        {
            "NOT_USED" => SampleType.NotUsed,
            "EMPTY" => SampleType.NotUsed,
            "SAMPLE" => SampleType.Sample,
            "NEGATIVE_CONTROL" => SampleType.NegCtrl,
            "SAMPLE_CONTROL" => SampleType.Control,
            "SAMPLE_CONTROL_1" => SampleType.Control1,
            "SAMPLE_CONTROL_2" => SampleType.Control2,
            "SAMPLE_CONTROL_3" => SampleType.Control3,
            "SAMPLE_CONTROL_4" => SampleType.Control4,
            "CALIBRATOR" => SampleType.Calibrator,
            "CALIBRATOR_A" => SampleType.CalibratorA,
            "CALIBRATOR_B" => SampleType.CalibratorB,
            "CALIBRATOR_C" => SampleType.CalibratorC,
            "INTERPLATE_CONTROL" => SampleType.Ipc,
            _ => throw new SignatureException($"Invalid sample type {sampleTypeName}")
        };

        if (productType == ProductType.Focus)
            return rv;
        // Outside Focus, Control1 becomes Control and CalibratorA becomes Calibrator:
        // "CALIBRATOR_A" read for a non-Focus product yields Calibrator, which ToTypeName writes
        // back as "CALIBRATOR".
        return rv switch
        {
            SampleType.Control1 => SampleType.Control,
            SampleType.CalibratorA => SampleType.Calibrator,
            _ => rv
        };
    }
}
