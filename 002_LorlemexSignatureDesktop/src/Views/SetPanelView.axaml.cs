/*
 * Code-behind that wires a panel-selection view to its SetPanelViewModel: loading initializes the
 * view model, and combo box or checkbox events pass the affected panel or group to it, then call
 * SelectedPanelChanged.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.ViewModels;
using Serilog;

namespace Lorlemex.Signature.Desktop.Views;

public partial class SetPanelView : ViewBase
{
    public SetPanelView() => InitializeComponent();

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // A DataContext that is not a SetPanelViewModel fails here; the handlers below cast it
        // without checking.
        var viewModel = DataContext as SetPanelViewModel ?? throw new InvalidOperationException();
        viewModel.InitViewModel();
    }

    private void ComboBoxSelectionChanged(object? sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
        // Skips events raised before the combo box has loaded, such as those from initial binding.
        if (sender is not ComboBox comboBox || !comboBox.IsLoaded)
        {
            return;
        }

        // Only consider adding-event
        PanelSelectionModel? selectedPanel;
        if (selectionChangedEventArgs.AddedItems.Count == 0
            || selectionChangedEventArgs.AddedItems[0] is not PanelSelectionModel panel)
        {
            return;
        }

        // Only combo boxes bound to a panel group update the selection.
        if (comboBox.DataContext is not PanelSelectionGroupModel)
        {
            return;
        }

        selectedPanel = panel;

        // Update selected panel
        ((SetPanelViewModel)DataContext).UpdateSelectedPanelVersion(selectedPanel);
        ((SetPanelViewModel)DataContext).SelectedPanelChanged();
    }

    private async void ChangeSelection(object? sender, RoutedEventArgs a)
    {
        // Expects a CheckBox bound to a group; any other sender throws on the cast.
        var panel = (PanelSelectionGroupModel)((CheckBox)sender!).DataContext!;
        ((SetPanelViewModel)DataContext!).RemoveSelectedPanelVersion(panel);
        ((SetPanelViewModel)DataContext!).SelectedPanelChanged();
    }
}
