/*
 * Associates an assay with its fraction-above-Lod value.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class FractionAboveLod
{
    public required Assay Assay { get; init; }
    public required double Value { get; init; }
}
