/*
 * Lists the panels of the current project's product type, grouped by name, and keeps each group's
 * selection and enabled state in step with the project. `_allProductTypePanels` is the master
 * list, and `Panels` is a filtered, name-sorted view of the same group objects, so flag changes
 * show in both. `InitViewModel` must run first, with a current project set. Each update or removal
 * writes to the project and then recomputes all state from scratch, also after a failure, so the
 * display follows the project.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class SetPanelViewModel(
    IProjectService projectService,
    ProjectManager projectManager,
    IPanelService panelService,
    ISetPanelWrapper wrapper) : ViewModelBase
{
    private readonly IProjectService _projectService = projectService;
    private readonly ProjectManager _projectManager = projectManager;
    private readonly IPanelService _panelService = panelService;
    private readonly ISetPanelWrapper _wrapper = wrapper;
    /// <summary>
    /// Backing field kept by hand so that the setter can rerun the filter.
    /// </summary>
    private string? _searchText;

    [ObservableProperty]
    private ObservableCollection<PanelSelectionGroupModel> _panels = [];

    private List<PanelSelectionGroupModel> _allProductTypePanels = [];

    public string? SearchText
    {
        get => _searchText;
        set
        {
            SetProperty(ref _searchText, value);
            // Every assignment reruns the filter. Null becomes an empty string, which matches
            // every name.
            ApplyFilter(value ?? string.Empty);
        }
    }

    public void InitViewModel()
    {
        var allPanelInfo = _panelService.GetAllPanelInfoByType(_projectManager.CurrentProject!.ProductType);

        // Each name group lists its versions newest first: ordering by value and then reversing
        // turns 1, 3, 2 into 3, 2, 1. The group takes the normalization type of its first entry. A
        // missing id or version throws when `.Value` is read.
        _allProductTypePanels = [.. allPanelInfo
            .GroupBy(p => p.Name)
            .Select(panelNameGroup => new PanelSelectionGroupModel(
                panelNameGroup.Key,
                [.. panelNameGroup
                    .Select(p => new PanelSelectionModel(p.Id!.Value, p.PanelVersion!.Value))
                    .OrderBy(p => p.PanelVersion.Value)
                    .Reverse()],
                panelNameGroup.First().NormalizationType))];

        SelectedPanelChanged();
        ApplyFilter(SearchText ?? string.Empty);
        ApplyState();
    }

    private void ApplyState()
    {
        // Every group is disabled in the loop below. A group ends up enabled only if the project
        // has a selection for one of its panel ids and that panel is not in use.
        ResetState();
        var project = _projectManager.CurrentProject!;

        foreach (var groupPanelModel in _allProductTypePanels)
        {
            groupPanelModel.IsEnabled = false;

            // Several versions share one id, so each id is checked once. A later matching id
            // overwrites an earlier one's result.
            foreach (var groupPanelId in groupPanelModel.PanelVersions.Select(v => v.PanelId).Distinct())
            {
                if (project.TryGetSelectedPanel(groupPanelId, out var panelVersion))
                {
                    groupPanelModel.IsEnabled = !project.IsPanelInUse(groupPanelId);
                    // Becomes null if the selected version is not among the listed versions.
                    groupPanelModel.SelectedPanel = groupPanelModel.PanelVersions.FirstOrDefault(pv => pv.PanelId == groupPanelId && pv.PanelVersion == panelVersion);
                }
            }
        }

        // These steps read the flags and selections set by the loop, so they must run after it.
        DisableSinglePanelSelection();
        DisablePanelsWithMismatchingNormalizationType();
        SelectedPanelChanged();
    }

    private void DisableSinglePanelSelection()
    {
        var allSelectedPanels = _projectManager.CurrentProject!.GetAllSelectedPanels();

        // With zero or several selections, the flags stay as the loop set them.
        if (allSelectedPanels.Count != 1)
        {
            return;
        }

        var selectedPanelId = allSelectedPanels.First().Key;

        // Throws if the selected id belongs to no group of this product type.
        var selectedNormalPanel = _allProductTypePanels.First(p => p.PanelVersions.Any(v => v.PanelId == selectedPanelId));

        selectedNormalPanel.IsEnabled = false;
    }

    private void ResetState()
    {
        foreach (var panelModel in _allProductTypePanels)
        {
            panelModel.IsEnabled = true;
            panelModel.HasNormalizationTypeMismatch = false;
        }
    }

    private void DisablePanelsWithMismatchingNormalizationType()
    {
        // The reference type comes from the first group, in list order, that has a selection. The
        // cast makes `FirstOrDefault` return null when nothing is selected, instead of the enum's
        // default value.
        var groupNormalizationType = _allProductTypePanels
            .Where(p => p.SelectedPanel is not null)
            .Select(p => (NormalizationType?)p.NormalizationType)
            .FirstOrDefault();

        foreach (var panelGroupModel in _allProductTypePanels)
        {
            // Groups whose type differs are disabled and flagged. With no selection, nothing
            // changes.
            if (groupNormalizationType.HasValue)
            {
                if (panelGroupModel.NormalizationType != groupNormalizationType)
                {
                    panelGroupModel.IsEnabled = false;
                    panelGroupModel.HasNormalizationTypeMismatch = true;
                }
            }
        }
    }

    public void UpdateSelectedPanelVersion(PanelSelectionModel panelModel)
    {
        try
        {
            _projectService.UpdateSelectedPanelVersion(panelModel.PanelId, panelModel.PanelVersion);
            ApplyState();

            // Set only when the update succeeds.
            _wrapper.SendProjectEventMessageOnClose = true;
        }
        catch (Exception ex)
        {
            ExceptionExtensions.Handle(ex);
            // Reapplies the state so the display matches the project after the failed change.
            ApplyState();
        }
    }

    public void RemoveSelectedPanelVersion(PanelSelectionGroupModel panelGroupModel)
    {
        try
        {
            var panelId = panelGroupModel.SelectedPanel!.PanelId;
            var panelVersion = panelGroupModel.SelectedPanel!.PanelVersion;
            // `ApplyState` never clears `SelectedPanel` for a group without a project selection,
            // so it is cleared here first.
            panelGroupModel.SelectedPanel = null;
            _projectManager.CurrentProject!.RemoveSelectedPanel(panelId, panelVersion);
            ApplyState();
            _wrapper.SendProjectEventMessageOnClose = true;
        }
        catch (Exception ex)
        {
            ExceptionExtensions.Handle(ex);
            ApplyState();
        }
    }

    /// <summary>
    /// Case-insensitive substring match, so "ab" matches "Cable". Each call builds a new
    /// collection.
    /// </summary>
    private void ApplyFilter(string text) =>
        Panels = [.. _allProductTypePanels
            .Where(p => p.PanelName.Contains(text, StringComparison.OrdinalIgnoreCase))
            .OrderBy(p => p.PanelName)];

    /// <summary>
    /// Counts selections in every group, including groups the filter hides.
    /// </summary>
    public void SelectedPanelChanged() => _wrapper.EnableSaveButtons = _allProductTypePanels.Any(p => p.SelectedPanel is not null);
}
