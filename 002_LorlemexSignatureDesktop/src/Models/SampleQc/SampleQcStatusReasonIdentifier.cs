/*
 * Immutable key that locates a sample by run unit and well index.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models.SampleQc;

public class SampleQcStatusReasonIdentifier
{
    public RunUnitId RunUnitId { get; init; }

    public WellIndex WellIndex { get; init; }
}
