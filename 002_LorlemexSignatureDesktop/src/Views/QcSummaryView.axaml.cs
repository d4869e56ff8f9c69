/*
 * Code-behind for a QC summary table whose rows are chosen only through checkboxes: grid row
 * selection is cleared whenever it changes, each row checkbox updates its row's Selected flag and
 * recomputes the view model's AllSelected flag, and the header checkbox copies its state to every
 * row.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Models.QcSummary;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views;
public partial class QcSummaryView : ViewBase
{
    public QcSummaryView()
    {
        InitializeComponent();
    }

    private void QcSummaryTable_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is DataGrid table)
        {
            // Clearing the selection keeps the grid from highlighting rows, so choice is made only
            // by the checkboxes.
            table.SelectedIndex = -1;
        }
    }

    private void Select_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not CheckBox checkbox)
        {
            return;
        }

        var model = (QcSummaryTableModel)checkbox.DataContext!;
        // An indeterminate (null) checkbox state counts as unchecked.
        model.Selected = checkbox.IsChecked.GetValueOrDefault();

        // update the AllSelected checkbox
        var viewModel = GetDataContext<QcSummaryViewModel>();
        int selectedCount = viewModel.QcSummaryTable.Count(model => model.Selected);
        int totalCount = viewModel.QcSummaryTable.Count;
        // With 3 of 4 rows selected this gives false. An empty table gives 0 == 0, so it gives
        // true.
        viewModel.AllSelected = selectedCount == totalCount;
    }

    private void SelectAll_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not CheckBox checkbox)
        {
            return;
        }

        var viewModel = GetDataContext<QcSummaryViewModel>();
        var selected = checkbox.IsChecked.GetValueOrDefault();

        foreach (var model in viewModel.QcSummaryTable)
        {
            // Applies the header checkbox's state to each row.
            model.Selected = selected;
        }
    }
}
