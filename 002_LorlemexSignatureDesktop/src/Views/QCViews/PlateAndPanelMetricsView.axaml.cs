using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorlemex.Signature.Desktop.Views.QCViews;

public partial class PlateAndPanelMetricsView : UserControl
{
    public PlateAndPanelMetricsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Runs on every current-cell move, so the table never keeps a row selected and its rows stay
    /// uncoloured.
    /// </summary>
    private void MetricsDataTable_OnCurrentCellChanged(object? sender, EventArgs e)
    {
        // -1 means no selection; skipping it avoids re-entering when the reset itself fires this
        // event.
        if (sender is DataGrid { SelectedIndex: not -1 } grid)
        {
            //Prevent color change when a data grid selects a cell;
            grid.SelectedIndex = -1;
        }
    }
}
