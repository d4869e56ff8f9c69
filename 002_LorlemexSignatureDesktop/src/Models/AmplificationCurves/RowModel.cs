/*
 * One grid row, holding its cells as an observable collection of data points.
 */
namespace Lorlemex.Signature.Desktop.Models.AmplificationCurves;

using System.Collections.ObjectModel;

public class RowModel
{
    public required ObservableCollection<DataPointModel> DataPoints { get; init; }
}
