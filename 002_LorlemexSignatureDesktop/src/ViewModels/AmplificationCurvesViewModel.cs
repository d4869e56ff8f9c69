/*
 * Backs a table of amplification-curve data for the selected panel, with one row per well, one
 * column per assay, and a plot of the selected cells. Refresh loads curves for every plate of the
 * panel into a dictionary and builds the spreadsheet from the plates in the current selection
 * context. The unfiltered spreadsheet is kept in the _all lists, and a sample-type filter copies a
 * subset of it into the observable collections the view binds to. Row, column and cell clicks
 * update a shared TableSelectionState, and GetAmp turns that selection into curve values for
 * plotting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Models.AmplificationCurves;
using Lorlemex.Signature.Desktop.QCViewConverters.AmplificationCurves;
using Lorlemex.Signature.Desktop.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class AmplificationCurvesViewModel : ViewModelBase,
                                                        IApplicationView,
                                                        IRecipient<ProjectEventMessage>,
                                                        IRecipient<ContextChangedMessage>
    {
        private readonly IProjectService _projectService;
        private readonly IsBusyService _isBusyService;
        private readonly ProjectManager _projectManager;

        /// <summary>
        /// Keyed by PlateId and filled by GetAllAmplificationCurvesForPanel. It holds only plates
        /// where at least one curve has one or more values, so membership here decides which plates
        /// get table rows.
        /// </summary>
        private readonly Dictionary<PlateId, PlateAmplificationCurves> _allAmplificationCurves;

        /// <summary>
        /// ClearSelection sets this to null and InitSelectionState rebuilds it, so it is populated
        /// only after PopulateTable has run.
        /// </summary>
        private TableSelectionState _tableSelectionState;
        /// <summary>
        /// Raised by ClearPlot each time the selection is cleared, so listeners drop any curves
        /// they have drawn.
        /// </summary>
        public EventHandler ClearAmplificationCurves;

        [ObservableProperty]
        private ObservableCollection<PlateHeader> _plateHeaders;

        [ObservableProperty]
        private ObservableCollection<RowModel> _data;

        [ObservableProperty]
        private ObservableCollection<SampleHeaderModel> _samples;

        [ObservableProperty]
        private ObservableCollection<AssayHeaderModel> _assays;
        
        /// <summary>
        /// The unfiltered spreadsheet from GetAllData. The observable collections above hold the
        /// copy that the current sample-type filter lets through.
        /// </summary>
        private List<PlateHeader> _allPlateHeaders;
        private List<RowModel> _allData;
        private List<SampleHeaderModel> _allSamples;
        private List<AssayHeaderModel> _allAssays;
        
        [ObservableProperty]
        private ObservableCollection<SampleTypeOption> _availableSampleTypes;

        [ObservableProperty]
        private bool _showHelpText;

        /// <summary>
        /// Set by Refresh from the context's PanelId, and used to pick plates, assays and assay
        /// indexes.
        /// </summary>
        private Panel _selectedPanel;

        private SampleTypeOption _selectedSampleType;

        [ObservableProperty]
        private bool _hasData;

        [ObservableProperty]
        private bool _hasAmpCurves;

        [ObservableProperty]
        private bool _assayStatusBannerDismissed;

        public AmplificationCurvesViewModel(IProjectService projectService, IsBusyService isBusyService, ProjectManager projectManager)
        {
            _projectService = projectService;
            _isBusyService = isBusyService;

            _projectManager = projectManager;

            _allAmplificationCurves = new Dictionary<PlateId, PlateAmplificationCurves>();

            _tableSelectionState = new TableSelectionState();

            OffsetDataScrollViewer = new Vector(0, 0);

            _plateHeaders = new ObservableCollection<PlateHeader>();
            _data = new ObservableCollection<RowModel>();
            _samples = new ObservableCollection<SampleHeaderModel>();
            _assays = new ObservableCollection<AssayHeaderModel>();
            
            _allPlateHeaders = new List<PlateHeader>();
            _allData = new List<RowModel>();
            _allSamples = new List<SampleHeaderModel>();
            _allAssays = new List<AssayHeaderModel>();
            
            _availableSampleTypes = new ObservableCollection<SampleTypeOption>();
        }

        /// <summary>
        /// With no curves loaded at all the text is NoAmpMessage. With curves but no rows, for
        /// example a run unit whose plate has none, it is NoPanelOrPlateSelected. Otherwise the
        /// text is empty.
        /// </summary>
        public string NoDataMessage
        {
            get
            {
                if (!HasData && !HasAmpCurves) return Resources.NoAmpMessage;
                if (!HasData) return Resources.NoPanelOrPlateSelected;
                return string.Empty;
            }
        }

        public Vector OffsetDataScrollViewer { get; set; }

        /// <summary>
        /// The widest row's point count times 100. For example, rows of 8 and 12 points give 1200,
        /// and an empty table gives 0.
        /// </summary>
        public double MaxRowWidth => (Data.Any() ? Data.Max(row => row.DataPoints.Count) : 0) * 100;

        public SampleTypeOption SelectedSampleType
        {
            get => _selectedSampleType;
            // Assigning the same instance does nothing. A null value is stored but does not
            // filter.
            set
            {
                if (value == _selectedSampleType) return;
                SetProperty(ref _selectedSampleType, value);
                if (_selectedSampleType != null) FilterOnSampleType();
            }
        }

        /// <summary>
        /// Clears the table and plot before anything else, so a context with no selection is left
        /// empty. The code assumes PanelId is set whenever the selection type is not None.
        /// </summary>
        internal override async Task Refresh()
        {
            OffsetDataScrollViewer = new Vector(0, 0);
            ClearPlotAndTable();

            var project = (Project) _projectManager.CurrentProject;
            var context = _projectManager.SelectionContext;

            if (context.SelectionType == SelectionType.None) return;

            _selectedPanel = project.GetSelectedPanel(context.PanelId!.Value);
            _isBusyService.SetBusyForProcessing("Processing, please wait...");
            // The finally block removes the busy indicator even if loading throws.
            try
            {
                await GetAllAmplificationCurvesForPanel();
            }
            finally
            {
                _isBusyService.UnsetBusy();
            }

            // Leaving the table empty here makes NoDataMessage show the no-curves text.
            if (_allAmplificationCurves.Count == 0)
            {
                HasAmpCurves = false;
                return;
            }

            HasAmpCurves = true;

            PopulateTable();
        }

        private void ClearPlotAndTable()
        {
            // Fresh collections are assigned rather than cleared, so the bound views get
            // property-change notifications.
            PlateHeaders = new ObservableCollection<PlateHeader>();
            Assays = new ObservableCollection<AssayHeaderModel>();
            Data = new ObservableCollection<RowModel>();
            Samples = new ObservableCollection<SampleHeaderModel>();
            HasData = false;

            ClearSelection();
        }

        private void ClearSelection()
        {
            _tableSelectionState = null;
            ClearPlot();
        }

        private void ClearPlot()
        {
            ClearAmplificationCurves?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads every plate of the panel, whatever the selection, one awaited call at a time. A
        /// plate that fails to load is logged and skipped, so the other plates still load. A
        /// duplicate PlateId makes Add throw, and that is logged the same way.
        /// </summary>
        private async Task GetAllAmplificationCurvesForPanel()
        {
            _allAmplificationCurves.Clear();

            var plates = GetPlates(PlateFilter.All);

            foreach (var plate in plates)
            {
                try
                {
                    var ampCurves = await _projectService.GetPlateAmplificationCurvesAsync(_projectManager.CurrentProject, plate.Id);

                    if (ampCurves.AmplificationCurves.Any(d => d.Value.Values.Any(curve => curve.Values.Count > 0)))
                        _allAmplificationCurves.Add(plate.PlateId, ampCurves);
                }
                catch (Exception e)
                {
                    e.AddToLog();
                }
            }
        }

        /// <summary>
        /// Refresh is not awaited here, so the handler returns before loading finishes. An
        /// unfocused view is only marked dirty.
        /// </summary>
        public void Receive(ContextChangedMessage message)
        {
            if (HasFocus) Refresh();
            else IsDirty = true;
        }

        /// <summary>
        /// Messages sent by this same instance are ignored, as are plate-layout changes. Any event
        /// type not listed throws.
        /// </summary>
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
                {
                    if (HasFocus && message.SenderGuid != InstanceId) Refresh();
                    else if (message.SenderGuid != InstanceId) IsDirty = true;
                    break;
                }
                case EventType.PlateLayoutAddedOrDeleted:
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns one value list per selected data point, in the order GetAllDataPoints yields
        /// them.
        /// </summary>
        public List<List<float>> GetAmp()
        {
            // Built outside the try, so a duplicate LorlemexId in the panel throws without the
            // wrapping below.
            var assayIndexByLorlemexId = _selectedPanel.Assays.ToDictionary(a => a.LorlemexId, a => a.Index);

            try
            {
                // Each selected point is resolved in three steps: plate to its curve set, well key
                // to the assays of that well, then LorlemexId to assay index through the panel's
                // table. A plate dropped from _allAmplificationCurves, or an assay missing from
                // the selected panel, throws here and is wrapped below.
                return _tableSelectionState.GetAllDataPoints().Select(dp 
                       => _allAmplificationCurves[dp.Item1.Item1].
                              AmplificationCurves[dp.Item1.Item2][new AssayIndex(assayIndexByLorlemexId[dp.Item2])].Values).
                                                                  ToList();
            }
            catch (Exception e)
            {
                // Any lookup failure reaches the caller as a SignatureException, with the original
                // as its inner exception.
                throw new SignatureException("No amplification curves available for selected data points.", e);
            }
        }

        /// <summary>
        /// The order matters. The sample-type options are read from _allSamples, which GetAllData
        /// fills. The first option is selected without running the filter, and the table is then
        /// shown unfiltered with every row allowed by the selection state.
        /// </summary>
        private void PopulateTable()
        {
            GetAllData();

            PopulateSampleTypesComboBox();
            SetSelectedSampleTypeInternal(AvailableSampleTypes.First());

            InitSelectionState();

            UpdateData(_allPlateHeaders, _allData, _allSamples);
        }

        /// <summary>
        /// Raises the change notification directly, skipping the public setter's filtering and
        /// selection update.
        /// </summary>
        private void SetSelectedSampleTypeInternal(SampleTypeOption value)
        {
            _selectedSampleType = value;
            OnPropertyChanged(nameof(SelectedSampleType));
        }

        private void GetAllData()
        {
            var selectedPlates = GetSelectedPlatesWithAmpCurves();
            var context = _projectManager.SelectionContext;

            var spreadsheet =
                Converter.ToSpreadsheet(selectedPlates, _selectedPanel.Assays, context.SelectionType);

            _allPlateHeaders = spreadsheet.PlateHeaders;
            _allAssays = spreadsheet.ColumnHeaders;
            _allData = spreadsheet.Rows;
            _allSamples = spreadsheet.RowHeaders;
        }

        /// <summary>
        /// ClearSelection also raises ClearAmplificationCurves. The new state knows every assay and
        /// row, and its filter starts with all rows.
        /// </summary>
        private void InitSelectionState()
        {
            ClearSelection();
            _tableSelectionState = new TableSelectionState();
            _tableSelectionState.Init(Converter.ToLorlemexIds(_allAssays), Converter.ToRowIds(_allSamples));
            _tableSelectionState.SetFilter(Converter.ToRowIds(_allSamples));
        }

        /// <summary>
        /// A run-unit selection uses only that run unit's plate, and any other selection uses every
        /// plate of the panel. Plates missing from the curve dictionary are then dropped, which
        /// also drops a plate belonging to another panel.
        /// </summary>
        private List<Plate> GetSelectedPlatesWithAmpCurves()
        {
            var context = _projectManager.SelectionContext;
            var plates = context.SelectionType != SelectionType.RunUnit ?
                      GetPlates(PlateFilter.All) : new List<Plate>(1) { _projectManager.CurrentProject.GetPlateByRunUnitId(context.RunUnitId!.Value) };

            return plates.Where(plate => _allAmplificationCurves.ContainsKey(plate.PlateId)).ToList();
        }

        /// <summary>
        /// Keeps only the selected panel's plates, ordered by SortOrderHelper so rows appear in a
        /// stable plate order.
        /// </summary>
        private List<Plate> GetPlates(PlateFilter filter)
        {
            return _projectManager.CurrentProject.GetPlates(filter)
                       .Where(p => p.PanelId == _selectedPanel.PanelId)
                       .OrderBy(p => p.SortOrderHelper).ToList();
        }

        /// <summary>
        /// Assay columns always come from _allAssays, since filtering removes rows and never
        /// columns. AllPlatesSelected is true only for a panel-level selection.
        /// </summary>
        private void UpdateData(List<PlateHeader> plateHeaders, List<RowModel> rows, List<SampleHeaderModel> sampleHeaders)
        {
            PlateHeaders = new ObservableCollection<PlateHeader>();
            Assays = new ObservableCollection<AssayHeaderModel>();
            Data = new ObservableCollection<RowModel>();
            Samples = new ObservableCollection<SampleHeaderModel>();

            HasData = rows.Count != 0;
            PlateHeaders = new ObservableCollection<PlateHeader>(plateHeaders);
            Assays = new ObservableCollection<AssayHeaderModel>(_allAssays);
            Data = new ObservableCollection<RowModel>(rows);
            Samples = new ObservableCollection<SampleHeaderModel>(sampleHeaders);
            AllPlatesSelected = _projectManager.SelectionContext.SelectionType == SelectionType.Panel;
            
            // Re-reads the dismissal flag stored on the project, so a banner dismissed earlier
            // stays hidden after each rebuild.
            RefreshAssayStatusBannerStatus();
        }

        /// <summary>
        /// The ctrlPressed flag is passed to the selection state unchanged. Each toggle is followed
        /// by a full pass that recomputes the highlight flags.
        /// </summary>
        public void SelectAssay(LorlemexId lorlemexId, bool ctrlPressed)
        {
            _tableSelectionState.ToggleAssay(lorlemexId, ctrlPressed);
            UpdateSelection();
        }

        public void SelectSample(RowId id, bool ctrlPressed)
        {
            _tableSelectionState.ToggleSample(id.PlateId, id.WellIndex, ctrlPressed);
            UpdateSelection();
        }

        public void SelectDataPoint(DataPointId id, bool ctrlPressed)
        {
            _tableSelectionState.ToggleDataPoint(id.RowId.PlateId, id.RowId.WellIndex, id.LorlemexId, ctrlPressed);
            UpdateSelection();
        }

        /// <summary>
        /// The selection filter is narrowed to the visible rows before the rebuild. UpdateSelection
        /// then runs again so the rebuilt collections show the current selection.
        /// </summary>
        private void FilterOnSampleType()
        {
            var sampleTypes = SelectedSampleType?.SampleTypes;

            var tuple = FilterOnSampleType(sampleTypes);
            var plateHeaders = tuple.Item1;
            var rows = tuple.Item2;
            var sampleHeaders = tuple.Item3;

            _tableSelectionState.SetFilter(Converter.ToRowIds(sampleHeaders));

            UpdateData(plateHeaders, rows, sampleHeaders);
            UpdateSelection();
        }

        private void PopulateSampleTypesComboBox()
        {
            // Options are added as "all" first, then external controls, then one per distinct
            // sorted sample type. Whichever is added first becomes PopulateTable's default.
            AvailableSampleTypes.Clear();

            var allSampleTypes = _allSamples.Select(x => x.SampleType).Distinct().Order().ToList();

            SampleTypeOption.AddAllOption(AvailableSampleTypes, allSampleTypes);
            SampleTypeOption.AddExternalControlsOption(AvailableSampleTypes, allSampleTypes);
            SampleTypeOption.AddSampleTypeOptions(AvailableSampleTypes, allSampleTypes);
        }

        /// <summary>
        /// Only the displayed headers and cells are updated. A cell is highlighted if it, its row
        /// or its column is selected, so selecting one assay column marks every cell in it.
        /// </summary>
        private void UpdateSelection()
        {
            foreach (var assay in Assays)
            {
                var isAssaySelected = _tableSelectionState.IsAssaySelected(assay.Assay.LorlemexId);
                assay.IsSelected = isAssaySelected;
            }

            foreach (var sample in Samples)
            {
                var isSampleSelected = _tableSelectionState.IsSampleSelected(sample.RowId.PlateId, sample.RowId.WellIndex);
                sample.IsSelected = isSampleSelected;
            }

            foreach (var row in Data)
            {
                foreach (var dataPoint in row.DataPoints)
                {
                    var isAssaySelected = _tableSelectionState.IsAssaySelected(dataPoint.DataPointId.LorlemexId);
                    var isSampleSelected = _tableSelectionState.IsSampleSelected(dataPoint.DataPointId.RowId.PlateId, dataPoint.DataPointId.RowId.WellIndex);
                    var isDataPointSelected = _tableSelectionState.IsDataPointSelected(dataPoint.DataPointId.RowId.PlateId, dataPoint.DataPointId.RowId.WellIndex, dataPoint.DataPointId.LorlemexId);
                    var isSelected = isDataPointSelected || isSampleSelected || isAssaySelected;
                    dataPoint.IsSelected = isSelected;
                }
            }
        }

        /// <summary>
        /// Walks _allSamples in order and, for each header of a wanted type, takes the first
        /// matching row and plate header by RowId. Rows are matched on their first data point, so
        /// every row needs at least one point. For example, headers A (Sample), B (Control) and C
        /// (Sample) filtered on Sample give A and C. If C had no row, the counts would be 2 headers
        /// against 1 row, and an exception would be thrown.
        /// </summary>
        private (List<PlateHeader>, List<RowModel>, List<SampleHeaderModel>) FilterOnSampleType(SampleType[] sampleTypes)
        {
            var filteredPlateHeaders = new List<PlateHeader>();
            var filteredRows = new List<RowModel>();
            var filteredSampleHeaders = new List<SampleHeaderModel>();
            foreach (var headerModel in _allSamples.Where(headerModel => sampleTypes.Contains(headerModel.SampleType)))
            {
                filteredSampleHeaders.Add(headerModel);

                foreach (var row in _allData.Where(
                             row => row.DataPoints.First().DataPointId.RowId.Equals(headerModel.RowId)))
                {
                    filteredRows.Add(row);
                    break;
                }

                foreach (var header in _allPlateHeaders.Where(
                             header => header.RowId.Equals(headerModel.RowId)))
                {
                    filteredPlateHeaders.Add(header);
                    break;
                }
            }

            // Only rows are counted against the sample headers; plate headers are not checked.
            if (filteredRows.Count != filteredSampleHeaders.Count)
                throw new InvalidDataException("Data is corrupted.");

            return (filteredPlateHeaders, filteredRows, filteredSampleHeaders);
        }

        /// <summary>
        /// The RelayCommand attribute generates a ToggleHelpTextCommand for the view to bind.
        /// </summary>
        [RelayCommand]
        private void ToggleHelpText()
        {
            ShowHelpText = !ShowHelpText;
        }

        /// <summary>
        /// The flag is stored on the project so that RefreshAssayStatusBannerStatus restores it on
        /// later rebuilds, and the property hides the banner at once.
        /// </summary>
        public void DismissAssayStatusBanner()
        {
            _projectManager.CurrentProject.AssayStatusBannerDismissedForAmp = true;
            AssayStatusBannerDismissed = true;
        }

        private void RefreshAssayStatusBannerStatus()
        {
            AssayStatusBannerDismissed = _projectManager.CurrentProject.AssayStatusBannerDismissedForAmp;
        }

        /// <summary>
        /// Set in UpdateData from the selection type.
        /// </summary>
        [ObservableProperty]
        private bool _allPlatesSelected;
    }
}
