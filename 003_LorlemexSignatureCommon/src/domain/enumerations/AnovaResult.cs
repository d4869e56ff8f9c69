/*
 * Value-type pair of an assay count and a total assay count.
 */
namespace Lorlemex.Signature.Common.domain.enumerations;

public struct AnovaResult
{
    public int AssayCount { get; set; }
    public int TotalAssays { get; set; }
}
