/*
 * Immutable pair of a sample QC status string and its reason text.
 */
namespace Lorlemex.Signature.Desktop.Models.SampleQc;

public class SampleQcStatusReason
{
    public string Status { get; init; }
    public string Reason { get; init; }
}
