/*
 * Keeps the detectability view in step with project and selection-context messages. When the view
 * has focus, a relevant change rebuilds it right away. Otherwise it only sets IsDirty. Refresh
 * clears the current table and, unless nothing is selected, shows a busy indicator. It then builds
 * the table model and the missing-frequency data on the thread pool and wraps them in a
 * DetectabilityPlotTableViewModel.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.QCViewConverters.Detectability;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class DetectabilityViewModel
    : ViewModelBase,
        IRecipient<ContextChangedMessage>,
        IRecipient<ProjectEventMessage>,
        IApplicationView
{
    private readonly ProjectManager _projectManager;
    private readonly IsBusyService _isBusyService;
    /// <summary>
    /// The panel the shown data was last built for. It is compared with the selection context to
    /// detect panel changes.
    /// </summary>
    private PanelId? _selectedPanelId;

    [ObservableProperty]
    private bool _hasData;

    [ObservableProperty]
    private DetectabilityPlotTableViewModel _detectabilityPlotTable;

    [ObservableProperty]
    private bool _showHelpText;

    public DetectabilityViewModel(
        IProjectService projectService,
        ProjectManager projectManager,
        IsBusyService isBusyService)
    {
        _projectManager = projectManager;
        _isBusyService = isBusyService;
        _selectedPanelId = _projectManager.SelectionContext.PanelId;
    }

    /// <summary>
    /// Messages sent by this same instance never trigger a refresh or set the dirty flag. Plate
    /// layout changes are ignored entirely.
    /// </summary>
    public async void Receive(ProjectEventMessage message)
    {
        switch (message.Type)
        {
            case EventType.PlateLayoutAddedOrDeleted:
                break;
            case EventType.ProjectModified:
            case EventType.RunUnitAdded:
            case EventType.RunUnitDeleted:
            case EventType.RunUnitModified:
            case EventType.NormalizationChanged:
            case EventType.PanelVersionModified:
                if (HasFocus && message.SenderGuid != InstanceId)
                {
                    await Refresh();
                }
                else if (message.SenderGuid != InstanceId)
                {
                    IsDirty = true;
                }
                break;
            default:
                // Any event type not listed above throws, so a new event type must be added to
                // this switch.
                throw new ArgumentOutOfRangeException();
        }
    }

    public async void Receive(ContextChangedMessage message)
    {
        var selectionContext = _projectManager.SelectionContext;

        // A focused view refreshes when no panel was recorded yet or when the panel changed. The
        // new panel id is stored only after Refresh completes.
        if (HasFocus && (_selectedPanelId is null || _selectedPanelId != selectionContext.PanelId))
        {
            await Refresh();
            _selectedPanelId = selectionContext.PanelId;
        }
        else if (_selectedPanelId is not null && _selectedPanelId != selectionContext.PanelId)
        {
            IsDirty = true;
        }
    }

    internal override async Task Refresh()
    {
        // Clearing happens before the early return, so a None selection leaves the view empty with
        // HasData false.
        DetectabilityPlotTable = null;
        HasData = false;
        IProject project = _projectManager.CurrentProject;
        var selectionContext = _projectManager.SelectionContext;

        if (selectionContext.SelectionType == SelectionType.None)
        {
            return;
        }

        // The busy state is set before try, and finally always unsets it, even if a conversion
        // throws.
        _isBusyService.SetBusyForProcessing("Processing, please wait...");
        try
        {
            // This assumes any selection other than None carries a panel id.
            var panelId = selectionContext.PanelId.Value;

            // The conversion runs off the UI thread. After the await, the result is applied to the
            // observable properties.
            var tableModel = await Task.Run(() => Converter.ToDetectabilityModel(project, panelId));
            HasData = tableModel.Rows.Count > 0;

            if (HasData)
            {
                // The legend text depends on how the selected panel is normalized.
                var isAbsQ = project.GetSelectedPanel(panelId).NormalizationType == NormalizationType.AbsQ;
                // AbsQ normalization labels values outside LOQ, and any other type labels values
                // below LOD.
                var outsideOfLoqLegendItemText = isAbsQ ? "<> LOQ" : "< LOD";

                // Missing-frequency data is computed only when the table has at least one row.
                // Otherwise DetectabilityPlotTable stays null.
                var missingFrequency = await Task.Run(() => Converter.ToMissingFrequency(project, panelId));
                DetectabilityPlotTable =
                    new DetectabilityPlotTableViewModel(missingFrequency, tableModel, outsideOfLoqLegendItemText);
            }
        }
        finally
        {
            _isBusyService.UnsetBusy();
        }
    }

    [RelayCommand]
    private void ToggleHelpText()
    {
        ShowHelpText = !ShowHelpText;
    }
}
