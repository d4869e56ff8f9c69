/*
 * A single normalizer setting: its type, whether it is used, and its precision CV.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class Normalizer
{
    public NormalizerType Type { get; init; }
    public bool Use { get; init; }
    public double PrecisionCv { get; init; }
}
