/*
 * Pairs a plate's display name with the RowId it labels.
 */
namespace Lorlemex.Signature.Desktop.Models.AmplificationCurves;

public class PlateHeader
{
    public required string PlateName { get; set; }
    public required RowId RowId { get; init; }
}
