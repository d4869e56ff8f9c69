/*
 * Code-behind for a view that lists panel data in an outer DataGrid with expandable per-row detail
 * grids and paged navigation. Clicking a row toggles its details and keeps PanelData.IsExpanded in
 * step, then a background-priority post nudges the vertical scrollbar to make the grid lay out
 * again. Page buttons, Next and Previous write PageNavigationInfo.CurrentPage on the PanelData
 * reached through DataContext. Import asks the top level for a file and hands its local path to
 * the view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using System.Linq;

namespace Lorlemex.Signature.Desktop.Views;

public partial class PanelDataFilesView : ViewBase
{
    public PanelDataFilesView()
    {
        InitializeComponent();
        // Tunnel routing lets this handler see Enter before the grid's own key handling does.
        OverviewGrid.AddHandler(KeyDownEvent, OverviewGrid_KeyDown, RoutingStrategies.Tunnel);
    }

    private void OverviewGrid_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Marking Enter handled keeps it from reaching the grid's default key handling.
            e.Handled = true;
        }
    }

    public async void ImportPanelDataClick(object sender, RoutedEventArgs args)
    {
        var files = (await TopLevel.GetTopLevel(this)!.SelectPanelDataFile())!;
        // An empty selection, such as a cancelled dialog, returns without touching the view model;
        // otherwise only the first file is imported.
        if (!files.Any())
        {
            return;
        }

        await GetDataContext<PanelDataFilesViewModel>()!.ImportPanelDataFile(files[0].Path.LocalPath);
    }

    private void OverViewDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!(sender is DataGrid)) { return; }
        // Deselected rows get IsExpanded cleared, matching VisibleWhenSelected mode, which hides
        // details for unselected rows.
        foreach (var details in e.RemovedItems)
        {
            ((PanelData)details).IsExpanded = false;
        }
    }

    private void DetailDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Marking the event handled keeps selection changes in a detail grid from bubbling to the
        // outer grid's handler, which casts removed items to PanelData.
        e.Handled = true;
    }

    private void ExpandCollapseDetailGrid(object sender, DataGridCellPointerPressedEventArgs e)
    {
        if (!((sender is DataGrid grid) && (e.Row.DataContext is PanelData panelData))) { return; }

        if (e.Row.AreDetailsVisible)
        {
            e.Row.AreDetailsVisible = false;
            panelData.IsExpanded = false;
            // Switching the mode to Collapsed and back makes the grid apply its details visibility
            // again.
            grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
            grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
        }
        else
        {
            grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
            grid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
            e.Row.AreDetailsVisible = true;
            panelData.IsExpanded = true;
        }

        // Background priority runs the nudge after the pending layout work for the details change.
        Avalonia.Threading.Dispatcher.UIThread.Post(() => NudgeDataGridScrollBar(grid), Avalonia.Threading.DispatcherPriority.Background);
    }

    private void NudgeDataGridScrollBar(DataGrid dataGrid)
    {
        Avalonia.Controls.Primitives.ScrollBar scrollBar = GetVerticalScrollBar(dataGrid);

        if (scrollBar != null && scrollBar.Maximum > 0)
        {
            double original = scrollBar.Value;
            // Example: with Value 10 and Maximum 50, nudged is 11, Maximum becomes 51, Value goes
            // to 12 and then back to 10.
            double nudged = System.Math.Min(original + 1, scrollBar.Maximum);

            scrollBar.Maximum += 1;
            scrollBar.Value = nudged + 1;
            scrollBar.Value = original;
        }
    }

    private Avalonia.Controls.Primitives.ScrollBar GetVerticalScrollBar(DataGrid dataGrid)
    {
        // Takes the first child, then that child's first child, and searches it for the vertical
        // scrollbar; a null result is tolerated by NudgeDataGridScrollBar.
        var firstLayer = dataGrid.GetVisualChildren().FirstOrDefault();
        if (firstLayer == null) return null;

        var secondLayer = firstLayer.GetVisualChildren().FirstOrDefault();
        if (secondLayer == null) return null;

        return secondLayer.GetVisualChildren()
                          .OfType<Avalonia.Controls.Primitives.ScrollBar>()
                          .FirstOrDefault(sb => sb.Orientation == Avalonia.Layout.Orientation.Vertical);
    }

    // PAGINATION

    public void PaginationPageClicked(object sender, RoutedEventArgs args)
    {
        if (!(sender is Button button))
        {
            return;
        }
        var parent = FindItemsControl(button);
        // The page number is the button's one-based position among all Button descendants of the
        // nearest ItemsControl, so the third button selects page 3.
        var buttonIndex = parent.GetVisualDescendants().OfType<Button>().ToList().IndexOf(button) + 1;
        if (parent.DataContext is PanelData overviewData)
        {
            overviewData.PageNavigationInfo.CurrentPage = buttonIndex;
        }
    }

    private ItemsControl FindItemsControl(Visual visual)
    {
        // The search starts at the button itself and walks up its visual parents, returning null
        // if it reaches the root without an ItemsControl.
        var current = visual;
        while (current != null)
        {
            if (current is ItemsControl itemsControl)
            {
                return itemsControl;
            }
            current = current.GetVisualParent();
        }
        return null;
    }

    private void NextButtonClicked(object sender, RoutedEventArgs e)
    {
        if (!(sender is Button))
        {
            return;
        }
        var parent = sender as Button;
        // CurrentPage advances only while it is below TotalPages, so page 5 of 5 stays on 5.
        if ((parent.DataContext as PanelData).PageNavigationInfo.TotalPages > (parent.DataContext as PanelData).PageNavigationInfo.CurrentPage)
        {
            (parent.DataContext as PanelData).PageNavigationInfo.CurrentPage += 1;
        }
    }
    private void PreviousButtonClicked(object sender, RoutedEventArgs e)
    {
        if (!(sender is Button))
        {
            return;
        }
        var parent = sender as Button;
        // CurrentPage never drops below page 1.
        if ((parent.DataContext as PanelData).PageNavigationInfo.CurrentPage > 1)
        {
            (parent.DataContext as PanelData).PageNavigationInfo.CurrentPage -= 1;
        }
    }

    private void DataGrid_EffectiveViewportChanged_1(object sender, Avalonia.Layout.EffectiveViewportChangedEventArgs e)
    {
        // Each viewport change makes the outer grid measure, arrange and render again, and runs
        // layout at once.
        OverviewGrid.InvalidateMeasure();
        OverviewGrid.InvalidateArrange();
        OverviewGrid.InvalidateVisual();
        OverviewGrid.UpdateLayout();
    }
}
