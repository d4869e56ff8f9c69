/*
 * Holds NPX and quantified CV values for one LorlemexId under one sample control type.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class Cv
{
    public required LorlemexId LorlemexId { get; init; }
    public required double CvNpx { get; init; }
    public required double CvQuant { get; init; }
    public required SampleControlType SampleControlType { get; init; }
}
