/*
 * Holds the QC summary table for the project, reloads it from the project manager on refresh, and
 * lets the user include, exclude or remove selected rows in bulk. Project events from other
 * instances trigger an awaited reload when the view has focus, or set the dirty flag otherwise.
 * Choosing a bulk action enables the apply command. Applying it either sets UserExcluded on each
 * selected row or, after a confirmation dialog, deletes the selected run units and reloads.
 * Refresh shows the busy indicator while loading and replaces the table as a whole collection
 * instead of editing it in place.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Models.QcSummary;
using Lorlemex.Signature.Desktop.QCViewConverters.QcSummary;
using Lorlemex.Signature.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Lorlemex.Signature.Desktop.Views;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class QcSummaryViewModel : ViewModelBase,
    IApplicationView,
    IRecipient<ProjectEventMessage>
{
    /// <summary>
    /// Remove goes through the project service after confirmation, while Include and Exclude only
    /// set UserExcluded on the selected rows.
    /// </summary>
    public enum BulkActionType
    {
        Include,
        Exclude,
        Remove
    }

    private readonly IProjectService _projectService;
    private readonly IConfirmationService _confirmationService;
    private readonly ProjectManager _projectManager;
    private IsBusyService _isBusyService { get; }
    private readonly object _lock = new();

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<QcSummaryTableModel>? _qcSummaryTable = [];

    [ObservableProperty]
    private bool _isFirstPage = true;

    [ObservableProperty]
    private bool _allSelected = false;

    [ObservableProperty]
    [NotNull]
    private List<BulkAction>? _bulkActions = null;

    [ObservableProperty]
    private bool _canApplySelectedBulkAction = false;

    public QcSummaryViewModel(IProjectService projectService, IConfirmationService confirmationService, ProjectManager projectManager, IsBusyService isBusyService)
    {
        _projectService = projectService;
        _confirmationService = confirmationService;
        _projectManager = projectManager;
        _isBusyService = isBusyService;

        BulkActions =
        [
            new BulkAction(Resources.QcSummaryBulkActionInclude, BulkActionType.Include),
            new BulkAction(Resources.QcSummaryBulkActionExclude, BulkActionType.Exclude),
            new BulkAction(Resources.QcSummaryBulkActionRemove, BulkActionType.Remove)
        ];
    }

    private BulkAction? _selectedBulkAction = null;
    public BulkAction? SelectedBulkAction
    {
        get => _selectedBulkAction;
        set
        {
            SetProperty(ref _selectedBulkAction, value);
            // CanApplySelectedBulkAction follows the selection, so the null assigned after each
            // apply disables it again.
            CanApplySelectedBulkAction = (value != null);
        }
    }

    public async void Receive(ProjectEventMessage message)
    {
        switch (message.Type)
        {
            case EventType.ProjectModified:
            case EventType.RunUnitAdded:
            case EventType.RunUnitDeleted:
            case EventType.RunUnitModified:
            case EventType.NormalizationChanged:
            case EventType.PanelVersionModified:
                // Refresh is awaited here, so the busy indicator stays set until the reload ends.
                // ApplyBulkAction passes InstanceId to DeletePlates and refreshes on its own, and
                // messages carrying that SenderGuid are skipped.
                if (HasFocus)
                {
                    if (message.SenderGuid != InstanceId)
                    {
                        await Refresh();
                    }
                }
                else if (message.SenderGuid != InstanceId)
                {
                    IsDirty = true;
                }

                break;
            case EventType.PlateLayoutAddedOrDeleted:
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }


    [RelayCommand]
    private void ChangePage()
    {
        // Flips between the two pages, and IsFirstPage starts as true.
        IsFirstPage = !IsFirstPage;
    }

    [RelayCommand]
    private async Task ApplyBulkAction()
    {
        // Only rows with Selected set are acted on. With none selected, the method returns early
        // and SelectedBulkAction stays set.
        var modelsToApplyActionTo = QcSummaryTable.Where(a => a.Selected).ToList();

        if (modelsToApplyActionTo.Count == 0)
        {
            return;
        }

        // The null-forgiving operator relies on a bulk action being selected, and
        // CanApplySelectedBulkAction is true only in that case.
        if (SelectedBulkAction!.BulkActionType == BulkActionType.Remove)
        {
            var runUnitIds = modelsToApplyActionTo.Select(p => p.RunUnitId).ToList();

            // Confirm deletion
            var cancelDeleteTask = HasUserRequestedCancellation(runUnitIds);

            // Deletion runs only when the dialog result is not Cancel, and the table is then
            // reloaded so deleted run units drop out of it.
            if (!await cancelDeleteTask)
            {
                _projectService.DeletePlates(runUnitIds, InstanceId);

                await Refresh();
            }
        }
        else
        {
            // Exclude sets UserExcluded to true and Include sets it to false; for example, three
            // selected rows under Include all end up with UserExcluded false.
            modelsToApplyActionTo.ForEach(p => p.UserExcluded = SelectedBulkAction.BulkActionType == BulkActionType.Exclude);
        }

        // Going through the property setter also resets CanApplySelectedBulkAction to false.
        SelectedBulkAction = null;
    }

    private async Task<bool> HasUserRequestedCancellation(List<RunUnitId> runUnitIds)
    {
        // Confirm deletion
        var count = runUnitIds.Count;
        // Returns true only for ConfirmationResult.Cancel, and any other result counts as consent;
        // the dialog is built for the run-unit count, for example 4 selected rows give a dialog
        // for 4 plates.
        return (await _confirmationService.RequestConfirmationAsync(
                BuildDialogHelper.ForDeletePlates(count)))
            == ConfirmationResult.Cancel;
    }

    #region Help text

    [ObservableProperty] private bool _showHelpText = false;

    [RelayCommand]
    private void ToggleHelpText()
    {
        ShowHelpText = !ShowHelpText;
    }

    #endregion Help text

    /// <summary>
    /// Pairs a display name with the action it stands for, and both are fixed at construction.
    /// </summary>
    public class BulkAction
    {
        public BulkAction(string name, BulkActionType bulkActionType)
        {
            Name = name;
            BulkActionType = bulkActionType;
        }

        public string Name { get; }
        public BulkActionType BulkActionType { get; }
    }

    /// <summary>
    /// The busy indicator is cleared once the table is replaced, and also when loading it throws.
    /// </summary>
    internal override async Task Refresh()
    {
        UpdateBusyState(isBusy: true);

        try
        {
            // Loads rows for this instance through the project manager. If that throws, the table
            // and AllSelected keep their old values, and the finally block still clears the busy
            // state.
            var data = await _projectManager.ToQcSummaryTable(InstanceId);

            QcSummaryTable = new ObservableCollection<QcSummaryTableModel>(data);

            AllSelected = false;
        }
        finally
        {
            UpdateBusyState(isBusy: false);
        }
    }

    /// <summary>
    /// When isBusy is true, sets a determinate busy state with the processing text and progress 1;
    /// when false, clears it.
    /// </summary>
    private void UpdateBusyState(bool isBusy)
    {
        if (isBusy)
        {
            _isBusyService.SetBusy(indeterminate: false);
            _isBusyService.SetProgressbarText(Resources.ProgressBarProcessing);
            _isBusyService.ReportProgress(1);
        }
        else
        {
            _isBusyService.UnsetBusy();
        }
    }
}
