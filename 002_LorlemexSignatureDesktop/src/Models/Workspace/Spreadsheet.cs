/*
 * Workspace grid model made of plate headers, rows, row headers and column headers. Empty creates
 * all four as new empty lists, so they can be enumerated without null checks.
 */
namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class Spreadsheet
{
    public static Spreadsheet Empty()
    {
        return new Spreadsheet()
        {
            PlateHeaders = new List<PlateHeader>(), Rows = new List<Row>(), RowHeaders = new List<RowHeader>(), ColumnHeaders = new List<ColumnHeader>()
        };
    }
    
    public List<PlateHeader> PlateHeaders { get; init; }
    public List<Row> Rows { get; init; }
    public List<RowHeader> RowHeaders { get; init; }
    public List<ColumnHeader> ColumnHeaders { get; init; }
}
