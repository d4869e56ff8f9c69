/*
 * Shows QC metrics for the plate chosen in the project manager's selection context beside the
 * metrics of the panel that plate belongs to. Refresh either resets the counts and rows when no
 * run unit is selected, or recomputes metrics for all used panels and plates on a background task
 * under the busy indicator, then builds the table rows and sets the product-type flags, in that
 * order. Project and context-change messages start Refresh only while the view has focus and
 * otherwise just set IsDirty. The table is a collection of MetricsData rows, each holding panel
 * and plate cells for normalized and Ct values.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Controls;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels.QCViews
{
    public partial class PlateAndPanelMetricsViewModel : ViewModelBase, IApplicationView, IRecipient<ProjectEventMessage>, IRecipient<ContextChangedMessage>
    {
        private ProjectManager _projectManager;
        private IsBusyService _isBusyService;
        /// <summary>
        /// Replaced as a whole by PopulateView and cleared in place by Refresh when nothing is
        /// selected; the constructor assigns the field directly, so no change notification is
        /// raised for that first empty collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MetricsData> _metricsData;
        [ObservableProperty]
        private int _platesInPanel;
        [ObservableProperty]
        private int _samplesInPanel;
        [ObservableProperty]
        private int _samplesInSelectedPlate;
        [ObservableProperty]
        private bool _isFlex;
        [ObservableProperty]
        private bool _isFocus;
        [ObservableProperty]
        private bool _isTarget48;
        [ObservableProperty]
        private bool _isTarget96;
        [ObservableProperty]
        private string _normalizationMethod;
        [ObservableProperty]
        private bool _hasData;
        [ObservableProperty]
        private bool _showHelpText;
        [ObservableProperty]
        private string _selectedPanelTitle;

        /// <summary>
        /// Holds the shared ProjectManager whose CurrentProject and SelectionContext every refresh
        /// reads, and the IsBusyService used to show progress.
        /// </summary>
        public PlateAndPanelMetricsViewModel(ProjectManager projectManager, IsBusyService isBusyService)
        {
            _projectManager = projectManager;
            _isBusyService = isBusyService;
            _metricsData = new ObservableCollection<MetricsData>();
        }

        internal override async Task Refresh()
        {
            // With no run unit selected the counts and rows are emptied, but NormalizationMethod,
            // SelectedPanelTitle and the product flags keep whatever the last populated plate set.
            if (!_projectManager.SelectionContext.RunUnitId.HasValue)
            {
                PlatesInPanel = 0;
                SamplesInPanel = 0;
                SamplesInSelectedPlate = 0;
                MetricsData.Clear();
                HasData = false;
                return;
            }

            // PopulateView reads the project's PlateMetrics and PanelMetrics, so it runs only
            // after the awaited metrics update has completed.
            await UpdateDataAsync();
            PopulateView();
            SetProductType();
        }

        /// <summary>
        /// Recomputes metrics for every used panel and every plate, not just the selected one, on a
        /// thread-pool task so the UI thread stays free while the busy message shows.
        /// </summary>
        private Task UpdateDataAsync()
        {
            var project = (Core.Project)_projectManager.CurrentProject;
            _isBusyService.SetBusyForProcessing("Processing, please wait...");
            // UnsetBusy runs in a ContinueWith continuation whatever the computation's outcome,
            // and the returned task is that continuation, so awaiting it resumes only after the
            // busy state is cleared.
            return Task.Run(() =>
            {
                Core.Metrics.UpdateProjectMetrics(project, project.GetAllUsedPanelsInProject(), project.GetPlates());
            }).ContinueWith(task => { _isBusyService.UnsetBusy(); });
        }

        private void PopulateView()
        {
            var project = (Core.Project)_projectManager.CurrentProject;
            var context = _projectManager.SelectionContext;
            // The nullable RunUnitId is cast to its value because Refresh has already returned
            // when it is null; plate and panel metrics are looked up by indexer, so entries must
            // exist for this run unit and the plate's panel.
            var plate = project.GetPlateByRunUnitId((RunUnitId)context.RunUnitId);
            var plateMetrics = project.PlateMetrics[(RunUnitId)context.RunUnitId];
            var panelMetrics = project.PanelMetrics[plate.PanelId];

            NormalizationMethod = project.NormalizationMethod.ToPanelSpecificName(project.ProductType);
            // Joins the selected panel's name and the plate id with " - ".
            SelectedPanelTitle = $"{project.GetSelectedPanel(plate.PanelId).Name} - {plate.PlateId}";
            PlatesInPanel = panelMetrics.NumberOfPlates;
            SamplesInPanel = panelMetrics.NumberOfCustomerSamples;
            SamplesInSelectedPlate = plateMetrics.NumberOfCustomerSamples;

            // Percent cells divide AssayCount by TotalAssays as doubles and format with P2 in the
            // invariant culture, so 3 of 92 assays gives "3.26 %"; a TotalAssays of 0 yields NaN
            // or infinity text rather than an exception. Plate ANOVA has no plate-level value, so
            // those cells read "N/A" and their percents stay null and hidden.
            var arrayMetricsData = new MetricsData()
            {
                Header = "Plate ANOVA (p < 0.05)",
                PanelMetricsNormalized = $"{panelMetrics.PlateAnovaNpx.AssayCount}/{panelMetrics.PlateAnovaNpx.TotalAssays}",
                PanelMetricsNormalizedPercent = ((double)panelMetrics.PlateAnovaNpx.AssayCount / (double)panelMetrics.PlateAnovaNpx.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PlateMetricsNormalized = $"N/A",
                PanelMetricsCt = $"{panelMetrics.PlateAnovaCt.AssayCount}/{panelMetrics.PlateAnovaCt.TotalAssays}",
                PanelMetricsCtPercent = ((double)panelMetrics.PlateAnovaCt.AssayCount / (double)panelMetrics.PlateAnovaCt.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PlateMetricsCt = $"N/A",
            };
            // Row and column ANOVA fill all four cells with count/total plus a percent, at both
            // panel and plate level, for normalized and Ct values.
            var rowMetricsData = new MetricsData()
            {
                Header = "Row ANOVA (p < 0.05)",
                PanelMetricsNormalized = $"{panelMetrics.RowAnovaNpx.AssayCount}/{panelMetrics.RowAnovaNpx.TotalAssays}",
                PanelMetricsNormalizedPercent = ((double)panelMetrics.RowAnovaNpx.AssayCount / (double)panelMetrics.RowAnovaNpx.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PlateMetricsNormalized = $"{plateMetrics.RowAnovaNpx.AssayCount}/{plateMetrics.RowAnovaNpx.TotalAssays}",
                PlateMetricsNormalizedPercent = ((double)plateMetrics.RowAnovaNpx.AssayCount / (double)plateMetrics.RowAnovaNpx.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PanelMetricsCt = $"{panelMetrics.RowAnovaCt.AssayCount}/{panelMetrics.RowAnovaCt.TotalAssays}",
                PanelMetricsCtPercent = ((double)panelMetrics.RowAnovaCt.AssayCount / (double)panelMetrics.RowAnovaCt.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PlateMetricsCt = $"{plateMetrics.RowAnovaCt.AssayCount}/{plateMetrics.RowAnovaCt.TotalAssays}",
                PlateMetricsCtPercent = ((double)plateMetrics.RowAnovaCt.AssayCount / (double)plateMetrics.RowAnovaCt.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
            };
            var colMetricsData = new MetricsData()
            {
                Header = "Col ANOVA (p < 0.05)",
                PanelMetricsNormalized = $"{panelMetrics.ColumnAnovaNpx.AssayCount}/{panelMetrics.ColumnAnovaNpx.TotalAssays}",
                PanelMetricsNormalizedPercent = ((double)panelMetrics.ColumnAnovaNpx.AssayCount / (double)panelMetrics.ColumnAnovaNpx.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PlateMetricsNormalized = $"{plateMetrics.ColumnAnovaNpx.AssayCount}/{plateMetrics.ColumnAnovaNpx.TotalAssays}",
                PlateMetricsNormalizedPercent = ((double)plateMetrics.ColumnAnovaNpx.AssayCount / (double)plateMetrics.ColumnAnovaNpx.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PanelMetricsCt = $"{panelMetrics.ColumnAnovaCt.AssayCount}/{panelMetrics.ColumnAnovaCt.TotalAssays}",
                PanelMetricsCtPercent = ((double)panelMetrics.ColumnAnovaCt.AssayCount / (double)panelMetrics.ColumnAnovaCt.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
                PlateMetricsCt = $"{plateMetrics.ColumnAnovaCt.AssayCount}/{plateMetrics.ColumnAnovaCt.TotalAssays}",
                PlateMetricsCtPercent = ((double)plateMetrics.ColumnAnovaCt.AssayCount / (double)plateMetrics.ColumnAnovaCt.TotalAssays).ToString("P2", CultureInfo.InvariantCulture),
            };
            // Counts only, so every percent is null and its Visible flag false; Ct cells are fixed
            // at "N/A".
            var warnedMetricsData = new MetricsData()
            {
                Header = "Warned/Failed samples",
                PanelMetricsNormalized = panelMetrics.NumberOfWarnedOrFailedCustomerSamples.ToString(),
                PanelMetricsNormalizedPercent = null,
                PlateMetricsNormalized = plateMetrics.NumberOfWarnedOrFailedCustomerSamples.ToString(),
                PlateMetricsNormalizedPercent = null,
                PanelMetricsCt = "N/A",
                PanelMetricsCtPercent = null,
                PlateMetricsCt = "N/A",
                PlateMetricsCtPercent = null,
            };
            // N0 uses the current culture and rounds to a whole number, so 1234 shows as "1,234"
            // in an English culture; a null value shows "no data".
            var aboveLodMetricsData = new MetricsData()
            {
                Header = "Proteins > 75%",
                PanelMetricsNormalized = panelMetrics.ProteinsAboveLod is not null ? panelMetrics.ProteinsAboveLod.Value.ToString("N0") : "no data",
                PanelMetricsNormalizedPercent = null,
                PlateMetricsNormalized = $"N/A",
                PanelMetricsCt = "N/A",
                PlateMetricsCt = "N/A",
            };
            // Averages every value of AverageInterCv, showing "no data" only when it has no
            // entries.
            var cvInterMetricsData = new MetricsData()
            {
                Header = "% CV (Inter)",
                PanelMetricsNormalized = panelMetrics.AverageInterCv.Any() ? panelMetrics.AverageInterCv.Values.Average().ToString("N0") : "no data",
                PanelMetricsNormalizedPercent = null,
                PlateMetricsNormalized = $"N/A",
                PanelMetricsCt = "N/A",
                PlateMetricsCt = "N/A",
            };
            // Non-finite values are dropped before averaging, so values 10, NaN and 14 give 12,
            // shown as "12"; if none are finite the cell shows "no data".
            var cvIntraMetricsData = new MetricsData()
            {
                Header = "% CV (Intra)",
                PanelMetricsNormalized = panelMetrics.AverageIntraCv.Any(v => double.IsFinite(v.Value)) ? panelMetrics.AverageIntraCv.Where(v => double.IsFinite(v.Value)).Average(v => v.Value).ToString("N0") : "no data",
                PanelMetricsNormalizedPercent = null,
                PlateMetricsNormalized = plateMetrics.AverageIntraCv.Any(v => double.IsFinite(v.Value)) ? plateMetrics.AverageIntraCv.Where(v => double.IsFinite(v.Value)).Average(v => v.Value).ToString("N0") : "no data",
                PanelMetricsCt = "N/A",
                PlateMetricsCt = "N/A",
            };
            // Rows are held in this fixed order, and assigning a new collection raises the
            // property change for MetricsData.
            MetricsData = new ObservableCollection<MetricsData>()
            {
                arrayMetricsData,
                rowMetricsData,
                colMetricsData,
                warnedMetricsData,
                aboveLodMetricsData,
                cvInterMetricsData,
                cvIntraMetricsData,
            };
            // True at this point, since seven rows were just added; it is false only after the
            // empty-selection branch of Refresh.
            HasData = MetricsData.Count > 0;
        }

        /// <summary>
        /// Refresh is started and not awaited, so Receive returns before recomputation ends; while
        /// the view lacks focus the message only sets IsDirty and nothing is recomputed.
        /// </summary>
        public async void Receive(ProjectEventMessage message)
        {
            if (HasFocus)
            {
                _ = Refresh();
            }
            else
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Handles a selection change the same way as a project event, since the selected run unit
        /// decides which plate and panel are shown.
        /// </summary>
        public async void Receive(ContextChangedMessage message)
        {
            if (HasFocus)
            {
                _ = Refresh();
            }
            else
            {
                IsDirty = true;
            }
        }


        /// <summary>
        /// Compares the current project's product type with each of four values, so at most one
        /// flag is true and any other type leaves all four false.
        /// </summary>
        private void SetProductType()
        {
            var productType = _projectManager.CurrentProject.ProductType;
            IsTarget96 = productType == ProductType.Target96;
            IsTarget48 = productType == ProductType.Target48;
            IsFlex = productType == ProductType.Flex;
            IsFocus = productType == ProductType.Focus;
        }

        /// <summary>
        /// Generates a ToggleHelpTextCommand that flips ShowHelpText on each invocation.
        /// </summary>
        [RelayCommand]
        private void ToggleHelpText()
        {
            ShowHelpText = !ShowHelpText;
        }
    }

    /// <summary>
    /// One table row: panel and plate cells for normalized and Ct values, each with an optional
    /// percent string; each Visible property is true only when its percent is non-empty, so null
    /// percents stay hidden.
    /// </summary>
    public class MetricsData
    {
        public string Header { get; set; }
        public string PanelMetricsNormalized { get; set; }
        public string PanelMetricsNormalizedPercent { get; set; }
        public bool PanelMetricsNormalizedPercentVisible => !string.IsNullOrEmpty(PanelMetricsNormalizedPercent);
        public string PlateMetricsNormalized { get; set; }
        public string PlateMetricsNormalizedPercent { get; set; }
        public bool PlateMetricsNormalizedPercentVisible => !string.IsNullOrEmpty(PlateMetricsNormalizedPercent);
        public string PanelMetricsCt { get; set; }
        public string PanelMetricsCtPercent { get; set; }
        public bool PanelMetricsCtPercentVisible => !string.IsNullOrEmpty(PanelMetricsCtPercent);
        public string PlateMetricsCt { get; set; }
        public string PlateMetricsCtPercent { get; set; }
        public bool PlateMetricsCtPercentVisible => !string.IsNullOrEmpty(PlateMetricsCtPercent);
    }
}
