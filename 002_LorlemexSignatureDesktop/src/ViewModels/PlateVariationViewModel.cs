/*
 * Drives a plate-variation box-plot view for the current run unit or panel selection, using the
 * ProjectManager for both the current project and the selection context. Refresh first rebuilds
 * the assay list and display options from the selected panel. It then builds a new plot view model
 * from the data returned by Converter.GenerateData. The SelectedAssayName and DisplayType setters
 * also regenerate the plot, except while _isUpdatingSelection is set, so a refresh ends in a
 * single GenerateView call rather than one per changed property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models.Plots.ZScore;
using Lorlemex.Signature.Desktop.QCViewConverters.ZScore;
using Lorlemex.Signature.Desktop.ViewModels;
using Plate = Lorlemex.Signature.Core.Plate;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class PlateVariationViewModel : MultipleRunUnitsViewModelBase, IApplicationView
{
    /// <summary>
    /// First entry of every assay list; when it is selected, the plot view model is told it is
    /// showing all assays rather than one.
    /// </summary>
    private const string AllAssays = "All assays";
    private readonly ProjectManager _projectManager;

    [ObservableProperty]
    private bool _currentSelectionHasData;

    [ObservableProperty]
    private bool _hasData;

    [ObservableProperty]
    private bool _showHelpText;

    [ObservableProperty]
    private PlateVariationPlotViewModel _plateVariationPlotViewModel;

    [ObservableProperty]
    private string _normalizationMethod;

    [ObservableProperty]
    private bool _isAbsQuant;

    [ObservableProperty]
    private List<string> _assays;

    private DisplayType _displayType = DisplayType.NpxValue;
    private string _selectedAssayName;
    /// <summary>
    /// True only inside UpdateSelection(), so the property setters skip GenerateView while several
    /// values change together.
    /// </summary>
    private bool _isUpdatingSelection;

    public PlateVariationViewModel(ProjectManager projectManager)
    {
        _projectManager = projectManager;
    }

    public string SelectedAssayName
    {
        get => _selectedAssayName;

        set
        {
            // A null value is ignored, so the previously selected assay stays in place.
            if (value == null)
                return;
            SetProperty(ref _selectedAssayName, value);
            if (!_isUpdatingSelection)
                GenerateView();
        }
    }

    public DisplayType DisplayType
    {
        get => _displayType;
        set
        {
            SetProperty(ref _displayType, value);
            if (!_isUpdatingSelection)
                GenerateView();
        }
    }

    /// <summary>
    /// Rebuilds the assay choices for a panel, with "All assays" first and then each assay's
    /// display name in panel order, and resets the selection to "All assays".
    /// </summary>
    private void UpdateSelection(PanelId panelId, NormalizationMethod normalizationMethod)
    {
        NormalizationMethod = normalizationMethod.GetDisplayName();
        var panel = _projectManager.CurrentProject.GetSelectedPanel(panelId);
        var assays = new List<string>
        {
            AllAssays,
        };
        assays.AddRange(panel.Assays.Select(a => a.DisplayName).ToList());
        Assays = assays;
        SelectedAssayName = Assays[0];

        // Quantified display is kept only for AbsQ-normalized panels; any other panel falls back
        // to NPX values.
        IsAbsQuant = panel.NormalizationType == NormalizationType.AbsQ;
        if (!IsAbsQuant && (DisplayType == DisplayType.Quantified))
        {
            DisplayType = DisplayType.NpxValue;
        }
    }

    private void GenerateView()
    {
        var project = _projectManager.CurrentProject as Project;
        var selectionContext = _projectManager.SelectionContext;
        var boxPlotInfo = Converter.GenerateData(project, selectionContext.RunUnitId, selectionContext.PanelId, DisplayType, SelectedAssayName);
        // Counts the box plots actually produced, while HasData below only reflects whether
        // anything is selected at all.
        CurrentSelectionHasData = boxPlotInfo.BoxPlotInfos.Count > 0;
        HasData = selectionContext.SelectionType != SelectionType.None;
        // A new plot view model is created on every call, so the bound plot is replaced rather
        // than updated.
        PlateVariationPlotViewModel = new PlateVariationPlotViewModel(
            boxPlotInfo,
            SelectedAssayName == AllAssays,
            DisplayType.ToString());
    }

    internal override Task Refresh()
    {
        // The assay list and display type must be settled before GenerateView reads
        // SelectedAssayName and DisplayType.
        UpdateSelection();
        GenerateView();
        return Task.CompletedTask;
    }

    private void UpdateSelection()
    {
        var project = _projectManager.CurrentProject;
        var currentContext = _projectManager.SelectionContext;
        // With nothing selected, only CurrentSelectionHasData is cleared; Refresh still calls
        // GenerateView afterward.
        if (currentContext.SelectionType == SelectionType.None)
        {
            CurrentSelectionHasData = false;
            return;
        }
        _isUpdatingSelection = true;
        if (currentContext.SelectionType == SelectionType.RunUnit)
            UpdateSelection(project.GetPlateByRunUnitId(currentContext.RunUnitId!.Value).PanelId, project.NormalizationMethod);
        if (currentContext.SelectionType == SelectionType.Panel)
            UpdateSelection(currentContext.PanelId!.Value, project.NormalizationMethod);
        _isUpdatingSelection = false;
    }

    [RelayCommand]
    private void ToggleHelpText()
    {
        ShowHelpText = !ShowHelpText;
    }
}
