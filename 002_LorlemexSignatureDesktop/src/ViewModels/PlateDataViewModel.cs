/*
 * Builds the plate heat-map shown for the selected run unit. Refresh clears all state, loads the
 * run's samples and panel, fills the assay choices with an "All internal controls" entry first,
 * then builds the plates. Changing SelectedAssay or SelectedDataUnit rebuilds the plates from the
 * stored Samples through PopulatePlates. Each well's colour value is its deviation from the median
 * of the shown values, multiplied by a plate scale factor. The legend's min and max use the same
 * transform.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Converters;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Models;
using Lorlemex.Verity.Controls.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class PlateDataViewModel : SingleRunUnitViewModelBase, IApplicationView
    {
        [ObservableProperty]
        private bool _hasData;
        [ObservableProperty]
        private bool _showCtrlAssayTitle;
        [ObservableProperty]
        private bool _quantAvailable;
        [ObservableProperty]
        private bool _showHelpText;
        [ObservableProperty]
        private ObservableCollection<PlateDataAssayModel> _assays;
        [ObservableProperty]
        private ObservableCollection<PlateDataPlateModel> _plates;
        private readonly ProjectManager _projectManager;
        /// <summary>
        /// Replaced with an empty list by Reset and filled from the run in Refresh; GetPlateModel
        /// and GetWells read it on every rebuild.
        /// </summary>
        private List<Lorlemex.Signature.Common.domain.legacy.SampleVM> Samples { get; set; }

        private PlateDataAssayModel _selectedAssay;

        public PlateDataAssayModel SelectedAssay
        {
            get => _selectedAssay;
            set
            {
                SetProperty(ref _selectedAssay, value);
                // Rebuilds the plates on every set, even when the value is unchanged, because the
                // result of SetProperty is not checked.
                PopulatePlates(_projectManager.SelectionContext);
            }
        }

        private DisplayType _selectedDataUnit;

        public DisplayType SelectedDataUnit
        {
            get => _selectedDataUnit;
            set
            {

                SetProperty(ref _selectedDataUnit, value);
                // Changing the unit only recomputes the plates; the assay list stays as it is.
                PopulatePlates(_projectManager.SelectionContext);
            }
        }

        /// <summary>
        /// The collections exist before the first Refresh so bindings start with empty, non-null
        /// lists.
        /// </summary>
        public PlateDataViewModel(ProjectManager projectManager)
        {
            _projectManager = projectManager;
            _assays = new ObservableCollection<PlateDataAssayModel>();
            _plates = new ObservableCollection<PlateDataPlateModel>();
        }

        internal override Task Refresh()
        {
            Reset();

            var currentProject = (Project)_projectManager.CurrentProject;

            QuantAvailable = false;
            var currentContext = _projectManager.SelectionContext;

            // Reset does not clear the selected assay, so this branch still leads to the no-data
            // plate only because PopulatePlates checks the selection type first.
            if (currentContext.SelectionType != SelectionType.RunUnit)
            {
                HasData = false;
            }
            else
            {
                // Get the RunVM and panel for this RunUnit
                var runVm = RunTranslator.GetRunVmFromLorlemex(currentProject.GetPlateByRunUnitId(currentContext.RunUnitId.Value), currentProject, true);
                // The panel is looked up by the run's panel id, and its assays drive the assay
                // list.
                var panel = currentProject.GetSelectedPanel(runVm.PanelId);

                // Quantification is only useful for NPX data.
                QuantAvailable = panel.NormalizationType == NormalizationType.AbsQ;

                HasData = true;
                PopulateAssayComboBox(panel);
                // The PopulatePlates call triggered by SelectedAssay inside PopulateAssayComboBox
                // runs while Samples is still the empty list from Reset. Only the call below draws
                // this run's samples.
                Samples = runVm.Samples;
            }

            PopulatePlates(currentContext);
            return Task.CompletedTask;
        }

        private void PopulateAssayComboBox(Panel panel)
        {
            // Index -1 is the marker PopulatePlates uses for "one plate per internal-control
            // assay". InternalControl is false here, so the marker entry is never drawn itself.
            Assays.Add(new PlateDataAssayModel("All internal controls", -1, false));
            foreach (var assay in panel.Assays)
            {
                Assays.Add(new PlateDataAssayModel(assay.DisplayName, assay.Index, assay.InternalControl));
            }

            // Setting the property, not the field, runs the setter and so triggers a plate
            // rebuild.
            SelectedAssay = Assays[0];
        }

        private void PopulatePlates(SelectionContext currentContext)
        {
            // A new collection is assigned instead of clearing the old one, so the view gets a
            // property-changed notification for Plates.
            Plates = new ObservableCollection<PlateDataPlateModel>();

            // Outside a run unit, or before any assay is chosen, a single empty plate shows the
            // no-data resource text with an all-zero legend.
            if (currentContext.SelectionType != SelectionType.RunUnit || SelectedAssay == null)
            {
                ShowCtrlAssayTitle = false;
                var noDataTitle = Resources.NoDataTitle;
                var noDataText = new List<string> { Resources.PlateDataNoDataText };
                var noDataWells = new List<PlateCellModel> { new EmptyPlateModel(noDataTitle, noDataText, PlateType.Individual) };
                var emptyLegend = new BarLegendValuesModel(0.0, 0.0, 0.0, string.Empty, string.Empty, string.Empty);
                Plates.Add(new PlateDataPlateModel(new PlateViewModel(noDataWells, PlateType.Individual), emptyLegend, ""));
                return;
            }

            if (SelectedAssay.Index == -1)
            {
                ShowCtrlAssayTitle = true;
                // Each internal-control assay gets its own plate, titled with its display name.
                foreach (var assay in Assays.Where(assay => assay.InternalControl).ToList())
                {
                    Plates.Add(GetPlateModel(assayIndex: assay.Index, ctrlAssayDisplayName: assay.DisplayName));
                }
            }
            else
            {
                ShowCtrlAssayTitle = false;
                Plates.Add(GetPlateModel(assayIndex: SelectedAssay.Index));
            }
        }

        private PlateDataPlateModel GetPlateModel(int assayIndex, string ctrlAssayDisplayName = "")
        {
            // Data points use an assay index one higher than the assay model's index. For example,
            // model index 0 matches data points with AssayIndex 1.
            int index = assayIndex + 1;
            // NotUsed samples are left out, and NaN values are dropped below, so the median and
            // scale factor use only stored values.
            var values = Samples.Where(s => s.SampleType != SampleType.NotUsed).SelectMany(s => s.DataPoints).Where(d => d.AssayIndex == index);

            // get the relevant values for calculations
            List<double> plateValues = SelectedDataUnit switch
            {
                DisplayType.CtValue => values.Select(x => x.CtValue).Where(v => !double.IsNaN(v)).ToList(),
                DisplayType.NpxValue => values.Select(x => x.NpxValue).Where(v => !double.IsNaN(v)).ToList(),
                DisplayType.Quantified => values.Select(x => x.QuantifiedValue).Where(v => !double.IsNaN(v)).ToList(),
                _ => throw new ArgumentException("Display type not supported in view"),
            };

            // calculate the scale factor
            var median = plateValues.Median();
            // The same median and factor feed both the wells and the legend, so well colours and
            // legend positions stay consistent.
            var plateDataScaleFactor = QCViewConverters.ScaleFactor.CalculatePlateDataScaleFactor([.. plateValues], median);

            // update the main plate
            var wells = GetWells(assayIndex, plateDataScaleFactor, median).ToList();
            var plate = new PlateViewModel(wells, PlateType.Individual);
            var legend = GetLegendValues(plateValues, plateDataScaleFactor, median);

            // add the new plate
            var plateModel = new PlateDataPlateModel(plate, legend, ctrlAssayDisplayName);
            return plateModel;
        }

        private IEnumerable<PlateCellModel> GetWells(int index, double scaleFactor, double median)
        {
            // Same one-higher index mapping as GetPlateModel.
            int assayIndex = index + 1;

            foreach (var sample in Samples)
            {
                if (sample.SampleType == SampleType.NotUsed)
                {
                    // NotUsed samples still take their coordinates, drawn transparent, so the gap
                    // fill below does not add them again.
                    yield return new TransparentWellModel(sample.PlateRow, sample.PlateColumn);
                }
                else
                {
                    // SingleOrDefault throws if a sample has more than one data point for this
                    // assay.
                    var value = sample.DataPoints.SingleOrDefault(d => d.AssayIndex == assayIndex);

                    double dataValue = SelectedDataUnit switch
                    {
                        DisplayType.CtValue => value.CtValue,
                        DisplayType.NpxValue => value.NpxValue,
                        DisplayType.Quantified => value.QuantifiedValue,
                        _ => throw new ArgumentException("Display type not supported in view"),
                    };

                    // reminder that the value can be nan if there is no data stored for that cell.
                    var scaledDataValue = CalculateScaledDeviation(dataValue, scaleFactor, median);
                    // The tooltip holds the sample id, then the value with two decimals, or empty
                    // text for NaN.
                    var wellTooltip = new List<string> { sample.SampleId.Value, ToDisplayValue(dataValue) };
                    if (!string.IsNullOrWhiteSpace(sample.FailedReason))
                    {
                        wellTooltip.Add("Failed Reason: " + sample.FailedReason);
                    }

                    // Only non-Sample types, such as controls, get an abbreviation as well text.
                    var wellDisplayText = sample.SampleType != SampleType.Sample ? sample.SampleType.ToSampleTypeAbbrv() : null;
                    yield return new PlateDataWellModel(
                        sample.PlateRow,
                        sample.PlateColumn,
                        sample.Warned,
                        sample.Failed,
                        ToDisplayValue(dataValue).Truncate(8),
                        wellDisplayText,
                        scaledDataValue,
                        wellTooltip);
                }
            }

            // Add transparent wells for unused spots if there are not at least 96
            if (Samples.Count >= 96)
            {
                // With 96 or more samples, the grid is treated as full and no filler wells are
                // added.
                yield break;
            }

            var presentWells = Samples.Select(x => (row: x.PlateRow, col: x.PlateColumn));
            var cols = Enumerable.Range(1, WellIndex.Columns).ToList();

            // Every (row, column) pair of the one-based grid, minus those already taken by a
            // sample. Except compares the tuples by value, so with 90 samples only the remaining
            // coordinates get transparent wells.
            var nonPresentWells = Enumerable.Range(1, WellIndex.Rows).SelectMany(row => cols, (row, col) => (row, col)).ToList().Except(presentWells);

            foreach (var coord in nonPresentWells)
            {
                yield return new TransparentWellModel(coord.row, coord.col);
            }
        }

        private BarLegendValuesModel GetLegendValues(List<double> values, double scaleFactor, double median)
        {
            double min = 0.0;
            double max = 0.0;
            // For an empty list, min and max stay 0, so the legend still builds without an
            // exception.
            if (values.Count != 0)
            {
                max = values.Max();
                min = values.Min();
            }

            var minScaledDev = CalculateScaledDeviation(min, scaleFactor, median);
            var maxScaledDev = CalculateScaledDeviation(max, scaleFactor, median);

            // The middle position is 0 because (median − median) × factor is always 0.
            return new BarLegendValuesModel(minScaledDev, 0.0, maxScaledDev, ToDisplayValue(min), ToDisplayValue(median), ToDisplayValue(max));
        }

        private static string ToDisplayValue(double d)
        {
            // Formats with two decimals and invariant culture, so 3.14159 becomes "3.14". NaN and
            // infinities become empty text.
            return double.IsFinite(d) ? d.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
        }

        private static double CalculateScaledDeviation(double dataValue, double scaleFac, double medianValue)
        {
            // For example, value 12, median 10 and factor 0.5 give (12 − 10) × 0.5 = 1.0. A NaN
            // value gives NaN.
            return (dataValue - medianValue) * scaleFac;
        }

        private void Reset()
        {
            // Clears the collections and flags, but keeps SelectedAssay and SelectedDataUnit.
            Plates = new ObservableCollection<PlateDataPlateModel>();
            HasData = false;
            QuantAvailable = false;
            Assays = new ObservableCollection<PlateDataAssayModel>();
            Samples = new List<Lorlemex.Signature.Common.domain.legacy.SampleVM>();
            ShowCtrlAssayTitle = false;
        }

        [RelayCommand]
        private void ToggleHelpText()
        {
            // Flips the flag bound to the help text; the generated command is named
            // ToggleHelpTextCommand.
            ShowHelpText = !ShowHelpText;
        }
    }
}
