/*
 * Grid row keyed by RowId that holds its data cells in an observable collection.
 */
using System.Collections.ObjectModel;

namespace Lorlemex.Signature.Desktop.Models.Workspace;

public class Row
{
    public RowId RowId { get; init; }
    public ObservableCollection<DataCell> DataCells { get; init; }
}
