/*
 * Turns a detectability table model into a read-only grid for display, along with the
 * missing-frequency data and the legend text. The rows are kept as they are. One template column
 * is built at run time for each header, and the cells of column i show entry i of each row's
 * LodEntries. The selected column is kept as an index, where -1 means no column is selected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class DetectabilityPlotTableViewModel : ViewModelBase
{
    /// <summary>
    /// Set only during construction, from the table model's rows.
    /// </summary>
    public ObservableCollection<LodRow> DataSource { get; private set; }

    public readonly List<MissingFrequencyModel> MissingFrequencyModels;
    public string OutsideLoqLegendItemText { get; set; }

    [ObservableProperty]
    private string _assay = "-";

    [ObservableProperty]
    private string _validData = "-";

    [ObservableProperty]
    private string _lessThanLod = "-";

    [ObservableProperty]
    private string _missingData = "-";

    [ObservableProperty]
    private int _selectedColumnIndex = -1;

    public List<DataGridTemplateColumn> Columns { get; } = new List<DataGridTemplateColumn>();

    public DetectabilityPlotTableViewModel(
        List<MissingFrequencyModel> missingFrequencyModel,
        DetectabilityTableModel tableModel,
        string outsideLoqLegendItemText)
    {
        MissingFrequencyModels = missingFrequencyModel;
        // Prefixes the legend label with a percent sign, so "< LOD" becomes "% < LOD".
        OutsideLoqLegendItemText = $"% {outsideLoqLegendItemText}";

        SetupTableData(tableModel);
    }

    private void SetupTableData(DetectabilityTableModel model)
    {
        DataSource = new ObservableCollection<LodRow>(model.Rows);

        // Header order sets the column index, so every row must have at least Headers.Count
        // LodEntries or building a cell will fail.
        for (var index = 0; index < model.Headers.Count; index++)
        {
            var assayName = model.Headers[index];
            var column = BuildLodColumn(index, assayName);
            Columns.Add(column);
        }
    }

    private static DataGridTemplateColumn BuildLodColumn(int index, string assayName)
    {
        // Each column's template captures its own index. The first lambda matches only non-null
        // rows, which makes the null-forgiving access in the builder hold.
        var cellTemplate = new FuncDataTemplate<LodRow>(lodRow => lodRow != null,
            lodRow => BuildLodCell(index, lodRow!));

        var column = new DataGridTemplateColumn
        {
            Header = assayName,
            CellTemplate = cellTemplate,
            IsReadOnly = true
        };

        return column;
    }

    private static LodEntryTextBlock BuildLodCell(int index, LodRow lodRow)
    {
        // The cell shows the entry's text and passes its warning flag on to the custom text block.
        return new LodEntryTextBlock
        {
            Text = lodRow.LodEntries[index].Value,
            Warning = lodRow.LodEntries[index].HasLodWarning
        };
    }

    public bool IsAnyColumnSelected()
    {
        // The value -1 means no selection, and any other index counts as selected.
        return SelectedColumnIndex != -1;
    }

    public void ClearSelectedColumn()
    {
        SelectedColumnIndex = -1;
    }
}
