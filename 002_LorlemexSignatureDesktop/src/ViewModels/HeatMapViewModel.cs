/*
 * Builds a heat map for whatever run unit or panel the project manager currently has selected.
 * Refresh reads the selection, works out which display units and sample types can be offered,
 * fills both combo boxes and then regenerates the plot once. Afterwards, changing the sample type,
 * display unit, axis orientation or sort order each starts a new regeneration through
 * UpdateHeatmapAsync. That method runs the converter on a background task and drops any result
 * whose request has been superseded. Raw-intensity units take a separate converter path, which is
 * offered only when raw probe values and inlet chip order both exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.Views;
using Lorlemex.Verity.Controls.Plots;
using System.Collections.ObjectModel;
using Lorlemex.Signature.Desktop.QCViewConverters.HeatMap;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class HeatMapViewModel : MultipleRunUnitsViewModelBase, IApplicationView
{
    private readonly IsBusyService _isBusyService;
    private readonly ProjectManager _projectManager;
    /// <summary>
    /// Taken only while a finished plot is published to HeatmapPlotViewModel.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// Incremented for each regeneration request; a request whose id no longer matches when its
    /// data arrives discards that data. For example, if requests 1 and 2 are both running and
    /// request 1 finishes last, 1 != 2 and its result is ignored.
    /// </summary>
    private int _heatmapRequestId;

    [ObservableProperty]
    private HeatMapPlotViewModel? _heatmapPlotViewModel;

    [ObservableProperty]
    private ObservableCollection<SampleTypeOption> _availableSampleTypes = [];

    [ObservableProperty]
    private bool _quantAvailable;

    [ObservableProperty]
    private bool _rawIntensityAvailable;

    [ObservableProperty]
    private bool _rawIntensitySelected;

    [ObservableProperty]
    private bool _hasPlates;

    [ObservableProperty]
    private bool _showHelpText;

    [ObservableProperty]
    private ObservableCollection<DisplayTypeOption> _displayTypes = [];

    private HeatmapSortOrder SelectedSortOrder { get; set; }
    private DisplayType SelectedDataUnit { get; set; }

    public SampleTypeOption SelectedSampleType
    {
        get => _selectedSampleType;
        set
        {
            // Re-selecting the same option returns early, so no redundant regeneration is started.
            if (value == _selectedSampleType)
            {
                return;
            }

            SetProperty(ref _selectedSampleType, value);

            if (_selectedSampleType is not null)
            {
                // Regeneration is started but not awaited, so the setter returns before the new
                // plot exists.
                UpdateHeatmapAsync();
            }
        }
    }

    private SampleTypeOption? _selectedSampleType;

    public bool AssayOnY
    {
        get => _assayOnY;
        set
        {
            // SetProperty returns true only when the value actually changed, which keeps
            // regeneration from running for an unchanged orientation.
            if (SetProperty(ref _assayOnY, value))
            {
                UpdateHeatmapAsync();
            }
        }
    }

    private bool _assayOnY;

    public DisplayTypeOption SelectedDisplayType
    {
        get => _selectedDisplayType;
        set
        {
            if (value == _selectedDisplayType)
            {
                return;
            }

            SetProperty(ref _selectedDisplayType, value);
            
            if (_selectedDisplayType is not null)
            {
                // The unit and the raw-intensity flag must be updated before regeneration, because
                // GenerateHeatmapData reads both to choose the converter.
                SetDataUnit(value.DisplayType);
                UpdateHeatmapAsync();
            }
        }
    }

    private DisplayTypeOption? _selectedDisplayType;

    public HeatMapViewModel(IsBusyService isBusyService, ProjectManager projectManager)
    {
        _isBusyService = isBusyService;
        _projectManager = projectManager;
    }

    /// <summary>
    /// Quantified is offered only for AbsQ-normalized panels. The previously chosen unit is kept if
    /// it is still in the list; otherwise the first entry is used. For example, if Quantified was
    /// chosen and the panel is not AbsQ, FirstOrDefault yields null and NpxValue is selected.
    /// </summary>
    private void PopulateDisplayTypeComboBox()
    {
        DisplayTypes.Clear();
        DisplayTypes.Add(new DisplayTypeOption(DisplayType.NpxValue));
        DisplayTypes.Add(new DisplayTypeOption(DisplayType.CtValue));
        if (QuantAvailable)
        {
            DisplayTypes.Add(new DisplayTypeOption(DisplayType.Quantified));
        }
        DisplayTypes.Add(new DisplayTypeOption(DisplayType.RawIntensity1));
        DisplayTypes.Add(new DisplayTypeOption(DisplayType.RawIntensity2));

        // Uses the internal setter so repopulating does not trigger a regeneration; Refresh
        // regenerates once after both lists are rebuilt.
        SetSelectedDisplayTypeInternal(
            DisplayTypes.FirstOrDefault(dt => dt.DisplayType == SelectedDataUnit)
            ?? DisplayTypes.First());
    }

    private void PopulateSampleTypesComboBox()
    {
        AvailableSampleTypes.Clear();
        var uniqueSampleTypes = GetUniqueSampleTypes();
        SampleTypeOption.AddAllOption(AvailableSampleTypes, uniqueSampleTypes);
        SampleTypeOption.AddExternalControlsOption(AvailableSampleTypes, uniqueSampleTypes);
        SampleTypeOption.AddSampleTypeOptions(AvailableSampleTypes, uniqueSampleTypes);

        // The sample-type selection resets to the first option on every refresh.
        SetSelectedSampleTypeInternal(AvailableSampleTypes.First());
    }

    /// <summary>
    /// Assigns the backing field and raises change notification without the public setter's
    /// regeneration.
    /// </summary>
    private void SetSelectedSampleTypeInternal(SampleTypeOption value)
    {
        _selectedSampleType = value;
        OnPropertyChanged(nameof(SelectedSampleType));
    }

    private void SetSelectedDisplayTypeInternal(DisplayTypeOption value)
    {
        _selectedDisplayType = value;
        SetDataUnit(value.DisplayType);
        OnPropertyChanged(nameof(SelectedDisplayType));
    }

    /// <summary>
    /// The two count units are raw intensities, which routes generation to the raw-intensity
    /// converter.
    /// </summary>
    private void SetDataUnit(DisplayType displayType)
    {
        SelectedDataUnit = displayType;
        RawIntensitySelected = displayType is DisplayType.RawIntensity1 or DisplayType.RawIntensity2;
    }

    /// <summary>
    /// Returns every plate, unless a run unit with an id is selected, in which case only that
    /// unit's plate is returned.
    /// </summary>
    private IEnumerable<Plate> GetIncludedPlates()
    {
        var project = _projectManager.CurrentProject;
        var selectionContext = _projectManager.SelectionContext;
        var includedPlates = project.GetPlates(PlateFilter.All);

        if (selectionContext != null && selectionContext.RunUnitId.HasValue && selectionContext.SelectionType == SelectionType.RunUnit)
        {
            includedPlates = [project.GetPlateByRunUnitId(selectionContext.RunUnitId.Value)];
        }

        return includedPlates;
    }

    /// <summary>
    /// Lists the distinct sample types found in the included plates, in sorted order, as the basis
    /// for the sample-type options.
    /// </summary>
    private IEnumerable<SampleType> GetUniqueSampleTypes() =>
        GetIncludedPlates()
            .SelectMany(p => p.Samples)
            .Select(x => x.Type)
            .Distinct()
            .Order();

    private async Task UpdateHeatmapAsync()
    {
        var requestId = ++_heatmapRequestId;
        // Clearing the plot first means the view shows no stale map while the new one is
        // generated.
        HeatmapPlotViewModel = null;
        var heatmapData = await GenerateHeatmapDataWithBusyStateAsync();
        // A newer request has started since this one began, so its result takes precedence.
        if (requestId != _heatmapRequestId)
        {
            return;
        }
        // Matrices with zero rows or zero columns leave the plot cleared.
        if (HasValidData(heatmapData))
        {
            lock (_lock)
            {
                HeatmapPlotViewModel = new(heatmapData, false);
            }
        }
    }

    private static bool HasValidData(HeatMapModel? model) =>
        model is not null && model.Intensities.GetLength(0) > 0 && model.Intensities.GetLength(1) > 0;

    /// <summary>
    /// Runs on a thread-pool thread via Task.Run. Returns null when there are no included plates,
    /// or when a raw-intensity unit is chosen but raw data is unavailable.
    /// </summary>
    private HeatMapModel? GenerateHeatmapData()
    {
        var project = _projectManager.CurrentProject as Project;
        var plates = project.GetPlates(PlateFilter.IncludedPlates);
        if (!plates.Any())
        {
            return null;
        }

        var selectionContext = _projectManager.SelectionContext;

        if (RawIntensitySelected)
        {
            // The raw-intensity units stay in the list even when unusable, so this guard produces
            // an empty result instead of calling the converter.
            if (!RawIntensityAvailable)
            {
                return null;
            }

            return Converter.ToRawIntensity(
                project,
                selectionContext,
                SelectedDataUnit,
                SelectedSampleType?.SampleTypes,
                _assayOnY
            );
        }

        return Converter.ToHeatMap(
            project,
            selectionContext,
            SelectedSortOrder,
            SelectedDataUnit,
            SelectedSampleType?.SampleTypes,
            _assayOnY
        );
    }

    /// <summary>
    /// Sort order is passed only to ToHeatMap; the raw-intensity path ignores it.
    /// </summary>
    public void SetSortOrderCol()
    {
        SelectedSortOrder = HeatmapSortOrder.Column;
        UpdateHeatmapAsync();
    }

    public void SetSortOrderRow()
    {
        SelectedSortOrder = HeatmapSortOrder.Row;
        UpdateHeatmapAsync();
    }

    private async Task<HeatMapModel?> GenerateHeatmapDataWithBusyStateAsync()
    {
        var selectionContext = _projectManager.SelectionContext;
        // The busy indicator is shown only for panel selections, which span several plates.
        var shouldSetBusy = selectionContext.SelectionType == SelectionType.Panel;

        if (shouldSetBusy)
        {
            _isBusyService.SetBusyForProcessing("Processing, please wait...");
        }

        try
        {
            return await Task.Run(GenerateHeatmapData);
        }
        finally
        {
            // The busy state is cleared even if generation throws.
            if (shouldSetBusy)
            {
                _isBusyService.UnsetBusy();
            }
        }
    }

    /// <summary>
    /// Availability flags are set before the combo boxes are filled, because
    /// PopulateDisplayTypeComboBox reads QuantAvailable. A None selection clears the flags and
    /// leaves the lists and plot as they were.
    /// </summary>
    internal override async Task Refresh()
    {
        var selectionContext = _projectManager.SelectionContext;

        if (selectionContext.SelectionType == SelectionType.None)
        {
            HasPlates = false;
            RawIntensityAvailable = false;
            return;
        }

        // Any selection other than None is expected to carry a PanelId.
        var panel = _projectManager.CurrentProject.GetSelectedPanel(selectionContext.PanelId!.Value);
        HasPlates = HasPlatesToDisplay(_projectManager.CurrentProject, selectionContext);
        QuantAvailable = panel.NormalizationType == NormalizationType.AbsQ;
        RawIntensityAvailable = HasRawIntensityData(_projectManager.CurrentProject, selectionContext) && HasChipOrder();

        PopulateDisplayTypeComboBox();
        PopulateSampleTypesComboBox();
        await UpdateHeatmapAsync();
    }

    private static bool HasPlatesToDisplay(IProject project, SelectionContext selectionContext)
    {
        // A run unit yields its single plate, a panel yields that panel's plates, and any other
        // selection type throws.
        var plates = selectionContext.SelectionType switch
        {
            SelectionType.RunUnit => [project.GetPlateByRunUnitId(selectionContext.RunUnitId!.Value)],
            SelectionType.Panel => project.GetPlates(PlateFilter.All)
                .Where(p => p.PanelId == selectionContext.PanelId)
                .OrderBy(p => p.SortOrderHelper)
                .ToList(),
            _ => throw new Exception("Invalid selection context for raw intensity heatmap.")
        };
        return plates.Count > 0;
    }

    private static bool HasRawIntensityData(IProject project, SelectionContext selectionContext)
    {
        var plates = selectionContext.SelectionType switch
        {
            SelectionType.RunUnit => [project.GetPlateByRunUnitId(selectionContext.RunUnitId!.Value)],
            SelectionType.Panel => project.GetPlates(PlateFilter.All)
                .Where(p => p.PanelId == selectionContext.PanelId)
                .OrderBy(p => p.SortOrderHelper)
                .ToList(),
            _ => throw new Exception("Invalid selection context for raw intensity heatmap.")
        };

        // True when any plate has at least one raw probe entry holding at least one value.
        return plates.Any(p => project.GetPlateRawProbeFam(p.Id).RawProbeFam.Any(x => x.Value.Values.Any(v => v.Values.Count > 0)));
    }

    private bool HasChipOrder()
    {
        // Only the first included plate is checked. When there are none, DefaultIfEmpty yields a
        // single null, which the null test turns into false.
        return _projectManager.CurrentProject.GetPlates(PlateFilter.IncludedPlates).DefaultIfEmpty().Take(1)
            .Any(p => p is not null && p.Samples.Any(s => s.IfcInletChipOrder.HasValue));
    }

    /// <summary>
    /// The generated command flips whether the help text is shown.
    /// </summary>
    [RelayCommand]
    private void ToggleHelpText()
    {
        ShowHelpText = !ShowHelpText;
    }
}
