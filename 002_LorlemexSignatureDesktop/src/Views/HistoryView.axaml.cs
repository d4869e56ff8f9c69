/*
 * Code-behind for the history screen: exports the history log to a user-chosen file through the
 * view model, and keeps the history grid from holding a selected row.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views;

public partial class HistoryView : ViewBase
{
    public HistoryView()
    {
        InitializeComponent();
    }

    public async void ExportHistoryLog(object sender, RoutedEventArgs args)
    {
        var viewModel = this.GetDataContext<HistoryViewModel>();
        // While the shared busy service reports work in progress, the export stops before any file
        // picker opens.
        if (viewModel.IsBusyService.IsBusy)
        {
            return;
        }

        var destinationFile = await TopLevel.GetTopLevel(this).SelectHistoryFile();
        // A cancelled picker yields null, which ends the export without calling the view model.
        if (destinationFile is null)
        {
            return;
        }

        await this.GetDataContext<HistoryViewModel>().ExportHistoryLogAsync(destinationFile);
    }

    private void HistoryTable_OnCurrentCellChanged(object? sender, EventArgs e)
    {
        if (sender is DataGrid dataGrid)
        {
            // Setting -1 clears the selection after each cell change, so clicking a cell leaves no
            // row selected.
            dataGrid.SelectedIndex = -1;
        }
    }
}
