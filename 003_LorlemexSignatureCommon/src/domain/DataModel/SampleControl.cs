/*
 * A single sample control setting: its type, whether it is used, its accuracy median and
 * difference, and its precision CV.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class SampleControl
{
    public SampleControlType Type { get; init; }

    public bool Use { get; init; }

    public double AccuracyMedian { get; init; }

    public double AccuracyDiff { get; init; }

    public double PrecisionCv { get; init; }
}
