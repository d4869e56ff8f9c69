/*
 * Splits an assay's missing frequency into three parts.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class MissingFrequency
{
    /// <summary>
    /// Recomputed on every read, e.g. 0.1 + 0.05 + 0 gives 0.15.
    /// </summary>
    public double Value => MissingData + OutsideLoq + LoqUndefined;
    public required Assay Assay { get; init; }
    public required double MissingData { get; init; }
    public required double OutsideLoq { get; init; }
    public required double LoqUndefined { get; init; }
}
