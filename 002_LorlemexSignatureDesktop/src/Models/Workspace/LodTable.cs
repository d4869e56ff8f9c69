/*
 * Immutable LOD table of rows and row headers; Empty creates both as new empty lists rather than
 * null.
 */
namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class LodTable
{
    public static LodTable Empty()
    {
        return new LodTable()
        {
            Rows = new List<LodRow>(), RowHeaders = new List<LodRowHeader>()
        };
    }
    
    public List<LodRow> Rows { get; init; }
    public List<LodRowHeader> RowHeaders { get; init; }
}
