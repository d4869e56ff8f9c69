using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls.Controls.Common;

namespace Lorlemex.Signature.Desktop.Views;

public partial class WorkspaceView : ViewBase
{
    private WorkspaceViewModel _viewModel;

    public WorkspaceView()
    {
        InitializeComponent();
        // The XAML is only a shell; the layout and its named controls are built in code.
        BuildLayout();

        // The handler is attached directly to each scroll viewer, so the wheel event is marked
        // handled there before it can scroll the viewer or reach its parents.
        PlateScrollViewer.AddHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Bubble);
        RowScrollViewer.AddHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Bubble);
        ColumnScrollViewer.AddHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Bubble);
        LodDataScrollViewer.AddHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Bubble);
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        _viewModel = GetDataContext<WorkspaceViewModel>();

        AttachWheelBlockers();

        // needs to happen after loaded to avoid resetting the offset prematurely
        SampleTypeSelector.SelectionChanged += OnComboBoxSelectionChanged;

        // Restored only after the selector handler is attached; the other scroll viewers are not
        // restored and start at zero.
        DataScrollViewer.Offset = _viewModel.OffsetDataScrollViewer;
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        // Handlers are removed on unload because OnLoaded adds the wheel and selector handlers on
        // every load.
        PlateScrollViewer.RemoveHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged);
        RowScrollViewer.RemoveHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged);
        ColumnScrollViewer.RemoveHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged);
        LodDataScrollViewer.RemoveHandler(PointerWheelChangedEvent,
            DisableScrolling_OnPointerWheelChanged);
        SampleTypeSelector.SelectionChanged -= OnComboBoxSelectionChanged;
        // The data grid offset is stored on the view model so OnLoaded can restore it when the
        // view is shown again.
        _viewModel.OffsetDataScrollViewer = DataScrollViewer.Offset;
    }

    private void AttachWheelBlockers()
    {
        foreach (var viewer in new Interactive[] { PlateScrollViewer, RowScrollViewer, ColumnScrollViewer, LodDataScrollViewer })
        {
            viewer.RemoveHandler(PointerWheelChangedEvent, DisableScrolling_OnPointerWheelChanged);
            viewer.AddHandler(PointerWheelChangedEvent,
                DisableScrolling_OnPointerWheelChanged, RoutingStrategies.Bubble);
        }
    }

    private static void DisableScrolling_OnPointerWheelChanged(object sender, PointerWheelEventArgs e)
    {
        // bubbling up from subcontrols must be disabled as there seems to be a bug where mouse wheel events are
        // handled once per control on the tree
        e.Handled = true;
    }

    // This is necessary to reset the scroll offset when the combobox selection is changed. Unfortunately, the grid is
    // already rendered, with the wrong offset and some columns are partially visible. It is a limitation of the
    // implementation and the simplest way of fixing it is by resetting the scroll offset for all the scroll viewers
    private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
        // Only a ComboBox sender resets the offsets; other senders are ignored.
        if (sender is not ComboBox)
        {
            return;
        }

        ClearScrollViewers();
    }

    private void ClearScrollViewers()
    {
        // All five viewers are reset together so the plate, row, column and data grids stay
        // aligned.
        DataScrollViewer.Offset = new(0, 0);
        PlateScrollViewer.Offset = new(0, 0);
        RowScrollViewer.Offset = new(0, 0);
        ColumnScrollViewer.Offset = new(0, 0);
        LodDataScrollViewer.Offset = new(0, 0);
    }

    private async void Apply(object sender, RoutedEventArgs e)
    {
        // The dialog provides a little bit of structure to the user, allowing to specify the reason why the action is being conducted. 
        // The action itself is stored for each reason, if any is provided. 
        // Not intended to be flexible or modularised but it is what it is.
        var initialResult = new WorkspaceReasonResult { WorkSpaceAction = WorkSpaceAction.Reset, Reason = ""};
        // Reset skips the dialog and is committed with an empty reason; a dialog result carrying
        // Cancel means the user backed out.
        var resultToConfirm = _viewModel.SelectedAction.WorkSpaceAction != WorkSpaceAction.Reset ? 
            await new WorkspaceReasonDialog(_viewModel.SelectedAction.WorkSpaceAction)
                .ShowDialog<WorkspaceReasonResult>((MainWindow)TopLevel.GetTopLevel(this)) :
            initialResult;

        // Nothing is committed for Cancel.
        if (resultToConfirm.WorkSpaceAction == WorkSpaceAction.Cancel)
        {
            return;
        }

        await _viewModel.CommitChanges(resultToConfirm);
    }
}
