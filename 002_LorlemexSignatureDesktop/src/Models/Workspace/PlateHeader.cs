/*
 * Plate name header for a grid row; Update copies only the name, since RowId is init-only.
 */
namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class PlateHeader
{
    public string PlateName { get; set; }
    public RowId RowId { get; init; }

    public void Update(PlateHeader header)
    {
        PlateName = header.PlateName;
    }
}
