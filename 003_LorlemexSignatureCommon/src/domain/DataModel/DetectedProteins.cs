/*
 * Pairs a detected-proteins value with a count of assays.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class DetectedProteins
{
    public required double Value { get; init; }
    public required int NumberOfAssays { get; init; }
}
