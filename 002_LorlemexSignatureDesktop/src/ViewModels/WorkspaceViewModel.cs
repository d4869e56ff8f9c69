using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models.Workspace;
using Lorlemex.Signature.Desktop.QCViewConverters.Workspace;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Verity.Controls;
using Plate = Lorlemex.Signature.Core.Plate;

namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// The Workspace QC view: a table of samples by assays for the selected panel or plate, where
/// samples, assays and data points are selected and manually failed or reset.
/// </summary>
public partial class WorkspaceViewModel : MultipleRunUnitsViewModelBase, IApplicationView
{
    private readonly IProjectService _projectService;
    private readonly ProjectManager _projectManager;
    private readonly IsBusyService _isBusyService;

    private TableSelectionStateWorkSpace _tableSelectionState = new();
    private Panel? _selectedPanel;
    private List<Plate> _plates = [];
    private SelectionType _selectionType;
    private SampleTypeOption? _selectedSampleType;

    [ObservableProperty]
    private ObservableCollection<ColumnHeader> _columnHeaders = [];

    [ObservableProperty]
    private ObservableCollection<PlateHeader> _plateHeaders = [];

    [ObservableProperty]
    private ObservableCollection<RowHeader> _rowHeaders = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MaxRowWidth))]
    private ObservableCollection<Row> _data = [];

    [ObservableProperty]
    private List<LodRowHeader> _lodRowHeaders = [];

    [ObservableProperty]
    private List<LodRow> _lodData = [];

    [ObservableProperty]
    private bool _showLodData;

    [ObservableProperty]
    private ObservableCollection<SampleTypeOption> _availableSampleTypes = [];

    [ObservableProperty]
    private bool _showHelpText;

    [ObservableProperty]
    private bool _hasData;

    [ObservableProperty]
    private bool _assayStatusBannerDismissed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowPlateName))]
    private bool _allPlatesSelected;

    [ObservableProperty]
    private bool _hasSelected;

    [ObservableProperty]
    private string _selectedItemsText = string.Empty;

    [ObservableProperty]
    private bool _quantAvailable;

    [ObservableProperty]
    private bool _lessThanLodLegendVisible;

    [ObservableProperty]
    private string _outsideLoqLegendText = string.Empty;

    [ObservableProperty]
    private ActionComboBoxItem _selectedAction;

    public WorkspaceViewModel(IProjectService projectService, ProjectManager projectManager, IsBusyService isBusyService)
    {
        _projectService = projectService;
        _projectManager = projectManager;
        _isBusyService = isBusyService;

        ActionItems =
        [
            new ActionComboBoxItem { DisplayName = "Fail", WorkSpaceAction = WorkSpaceAction.Fail },
            new ActionComboBoxItem { DisplayName = "Reset", WorkSpaceAction = WorkSpaceAction.Reset }
        ];
        _selectedAction = ActionItems[0];
    }

    public List<ActionComboBoxItem> ActionItems { get; }

    public Vector OffsetDataScrollViewer { get; set; }

    /// <summary>
    /// The plate column is shown when the whole panel, and so several plates, is in the table.
    /// </summary>
    public bool ShowPlateName => AllPlatesSelected;

    /// <summary>
    /// 100 units per cell of the widest row, so every row reports the same horizontal extent.
    /// </summary>
    public double MaxRowWidth => (Data.Any() ? Data.Max(row => row.DataCells.Count) : 0) * 100;

    /// <summary>
    /// The data unit is kept in AppState, so it survives switching views and is reset with the
    /// project.
    /// </summary>
    public DisplayType SelectedDataUnit
    {
        get => AppState.WorkspaceViewState.DisplayType;
        set
        {
            AppState.WorkspaceViewState.DisplayType = value;
            OnPropertyChanged();
        }
    }

    public SampleTypeOption? SelectedSampleType
    {
        get => _selectedSampleType;
        set
        {
            // The same option again does not rebuild the table; a null option (the list being
            // refilled) is stored but leaves the table as it is.
            if (value == _selectedSampleType) return;
            SetProperty(ref _selectedSampleType, value);
            if (_selectedSampleType != null) BuildTable();
        }
    }

    internal override async Task Refresh()
    {
        OffsetDataScrollViewer = new Vector(0, 0);
        ClearTable();

        var context = _projectManager.SelectionContext;
        _selectionType = context.SelectionType;
        if (_selectionType == SelectionType.None) return;

        var project = _projectManager.CurrentProject;
        _selectedPanel = project.GetSelectedPanel(context.PanelId!.Value);
        // A run unit shows its own plate; a panel shows all its plates.
        _plates = _selectionType == SelectionType.RunUnit
            ? [project.GetPlateByRunUnitId(context.RunUnitId!.Value)]
            : project.GetPlates(PlateFilter.All)
                .Where(p => p.PanelId == _selectedPanel.PanelId)
                .OrderBy(p => p.SortOrderHelper).ToList();

        QuantAvailable = _selectedPanel.NormalizationType == NormalizationType.AbsQ;
        if (!QuantAvailable && SelectedDataUnit == DisplayType.Quantified) SelectedDataUnit = DisplayType.NpxValue;

        PopulateSampleTypesComboBox();
        // The backing field is set directly so that the table is built once, below.
        _selectedSampleType = AvailableSampleTypes.First();
        OnPropertyChanged(nameof(SelectedSampleType));

        await BuildTable();
    }

    private void ClearTable()
    {
        _plates = [];
        ColumnHeaders = [];
        PlateHeaders = [];
        RowHeaders = [];
        Data = [];
        HasData = false;
        UpdateLodTable();
        UpdateLegend();
        _tableSelectionState = new TableSelectionStateWorkSpace();
        UpdateSelection();
    }

    private void PopulateSampleTypesComboBox()
    {
        AvailableSampleTypes.Clear();

        // Plate controls are not in the table, so they get no option.
        var allSampleTypes = _plates.SelectMany(p => p.Samples).Select(s => s.Type)
            .Where(t => t != SampleType.Ipc).Distinct().Order().ToList();

        SampleTypeOption.AddAllOption(AvailableSampleTypes, allSampleTypes);
        SampleTypeOption.AddExternalControlsOption(AvailableSampleTypes, allSampleTypes);
        SampleTypeOption.AddSampleTypeOptions(AvailableSampleTypes, allSampleTypes);
    }

    private async Task<Spreadsheet> ToSpreadsheetAsync()
    {
        _isBusyService.SetBusyForProcessing();
        try
        {
            return await Task.Run(() =>
                _plates.ToSpreadsheet(_selectedPanel!.Assays, SelectedDataUnit, _selectionType, _selectedSampleType));
        }
        finally
        {
            _isBusyService.UnsetBusy();
        }
    }

    /// <summary>
    /// Builds the table anew for the shown plates and sample type; the selection starts empty.
    /// </summary>
    private async Task BuildTable()
    {
        var spreadsheet = await ToSpreadsheetAsync();

        _tableSelectionState = new TableSelectionStateWorkSpace();
        _tableSelectionState.Init(spreadsheet.ColumnHeaders.ToLorlemexIds(), spreadsheet.RowHeaders.ToRowIds());

        ColumnHeaders = new ObservableCollection<ColumnHeader>(spreadsheet.ColumnHeaders);
        PlateHeaders = new ObservableCollection<PlateHeader>(spreadsheet.PlateHeaders);
        RowHeaders = new ObservableCollection<RowHeader>(spreadsheet.RowHeaders);
        Data = new ObservableCollection<Row>(spreadsheet.Rows);
        HasData = spreadsheet.Rows.Count != 0;
        AllPlatesSelected = _selectionType == SelectionType.Panel;
        AssayStatusBannerDismissed = _projectManager.CurrentProject.AssayStatusBannerDismissedForWorkspace;

        UpdateLodTable();
        UpdateLegend();
        UpdateSelection();
    }

    /// <summary>
    /// Copies the new QC flags and values into the rows and headers already shown, so the
    /// selection and the scroll position stay as they are.
    /// </summary>
    private async Task UpdateTable()
    {
        var spreadsheet = await ToSpreadsheetAsync();

        for (var i = 0; i < ColumnHeaders.Count; i++)
            ColumnHeaders[i].Update(spreadsheet.ColumnHeaders[i], _selectionType);

        for (var i = 0; i < RowHeaders.Count; i++)
        {
            PlateHeaders[i].Update(spreadsheet.PlateHeaders[i]);
            RowHeaders[i].Update(spreadsheet.RowHeaders[i]);
            for (var j = 0; j < Data[i].DataCells.Count; j++)
                Data[i].DataCells[j].Update(spreadsheet.Rows[i].DataCells[j], SelectedDataUnit);
        }

        UpdateLodTable();
    }

    private void UpdateLodTable()
    {
        var lodTable = _selectedPanel is null ? LodTable.Empty() : _plates.ToLodTable(_selectedPanel.Assays, SelectedDataUnit);
        LodRowHeaders = lodTable.RowHeaders;
        LodData = lodTable.Rows;
        ShowLodData = HasData && LodData.Count > 0;
    }

    private void UpdateLegend()
    {
        // Ct has no limits; NPX marks values below LOD and Quant values outside the LOQ range.
        LessThanLodLegendVisible = HasData && SelectedDataUnit != DisplayType.CtValue;
        OutsideLoqLegendText = SelectedDataUnit == DisplayType.Quantified ? "<> LOQ" : "< LOD";
    }

    public void SetDataUnitCt() => SetDataUnit(DisplayType.CtValue);

    public void SetDataUnitNpx() => SetDataUnit(DisplayType.NpxValue);

    public void SetDataUnitQuant() => SetDataUnit(DisplayType.Quantified);

    private void SetDataUnit(DisplayType dataUnit)
    {
        SelectedDataUnit = dataUnit;
        foreach (var cell in Data.SelectMany(row => row.DataCells))
            cell.SetData(dataUnit);

        UpdateLodTable();
        UpdateLegend();
    }

    [RelayCommand]
    private void SelectAssay(ColumnHeader header)
    {
        _tableSelectionState.ToggleAssay(header.Assay.LorlemexId, header.IsCtrlPressed);
        UpdateSelection();
    }

    [RelayCommand]
    private void SelectSample(RowHeader header)
    {
        _tableSelectionState.ToggleSample(header.RowId.PlateId, header.RowId.WellIndex, header.IsCtrlPressed);
        UpdateSelection();
    }

    [RelayCommand]
    private void SelectDataPoint(DataCell cell)
    {
        _tableSelectionState.ToggleDataPoint(cell.Id.RowId.PlateId, cell.Id.RowId.WellIndex, cell.Id.LorlemexId, cell.IsCtrlPressed);
        UpdateSelection();
    }

    public void ClearSelection()
    {
        _tableSelectionState.ClearAllSelection();
        UpdateSelection();
    }

    private void UpdateSelection()
    {
        foreach (var header in ColumnHeaders)
            header.IsSelected = _tableSelectionState.IsAssaySelected(header.Assay.LorlemexId);

        foreach (var header in RowHeaders)
            header.IsSelected = _tableSelectionState.IsSampleSelected(header.RowId.PlateId, header.RowId.WellIndex);

        // A cell shows as selected when its sample, its assay or the cell itself is selected.
        foreach (var cell in Data.SelectMany(row => row.DataCells))
            cell.IsSelected = _tableSelectionState.IsDataPointSelected(cell.Id.RowId.PlateId, cell.Id.RowId.WellIndex, cell.Id.LorlemexId)
                              || _tableSelectionState.IsSampleSelected(cell.Id.RowId.PlateId, cell.Id.RowId.WellIndex)
                              || _tableSelectionState.IsAssaySelected(cell.Id.LorlemexId);

        var count = HasData ? _tableSelectionState.GetAllDataPoints().Count : 0;
        HasSelected = count > 0;
        SelectedItemsText = $"{count} data points selected";
    }

    /// <summary>
    /// Applies the fail or reset to the selection on every plate it touches, renormalizes those
    /// plates and tells the other views.
    /// </summary>
    public async Task CommitChanges(WorkspaceReasonResult result)
    {
        var selectedPlateIds = _tableSelectionState.GetSelectedPlates();
        var plates = _plates.Where(p => selectedPlateIds.Contains(p.PlateId)).ToList();
        var runUnitIds = plates.Select(p => p.Id).ToList();

        try
        {
            foreach (var toastMessages in _projectService.UpdateManualQc(plates, _tableSelectionState, result))
                Messenger.Send(new ToastMessage(string.Join('\n', toastMessages), AlertType.Information));
        }
        catch (Exception ex)
        {
            // Plates handled before the failing one keep their change, so all of them are still
            // renormalized below.
            ex.Handle();
        }

        _isBusyService.SetBusyForProcessing();
        await _projectService.NormalizeRunUnitsAsync(runUnitIds);
        _isBusyService.UnsetBusy();

        _projectManager.OnProjectAndSelectionChanged(EventType.RunUnitModified, InstanceId, runUnitIds);
        await UpdateTable();
    }

    [RelayCommand]
    private void ToggleHelpText()
    {
        ShowHelpText = !ShowHelpText;
    }

    public void DismissAssayStatusBanner()
    {
        // The dismissal is stored on the project, so BuildTable restores it on every rebuild.
        _projectManager.CurrentProject.AssayStatusBannerDismissedForWorkspace = true;
        AssayStatusBannerDismissed = true;
    }
}
