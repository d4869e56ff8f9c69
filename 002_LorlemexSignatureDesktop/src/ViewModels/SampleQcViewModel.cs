/*
 * Builds the sample QC page for one selected run unit. On refresh it reads the project manager's
 * current selection. If that is a run unit, it looks up the plate and builds a scatter plot view
 * model and a QC result table view model from it. Otherwise it clears both and sets HasData to
 * false. The scatter data lists Sample wells first, then other types except Ipc, with each group
 * ordered by column and then row.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models.Plots.Scatter;
using Lorlemex.Signature.Common.domain.enumerations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class SampleQcViewModel : SingleRunUnitViewModelBase, IApplicationView
    {
        /// <summary>
        /// Read again on every refresh, so each rebuild uses the selection and project current at
        /// that moment.
        /// </summary>
        private readonly ProjectManager _projectManager;

        [ObservableProperty]
        private bool _hasData;

        [ObservableProperty]
        private bool _showHelpText;

        [ObservableProperty] private SamplePlotViewModel _samplePlotViewModel;
        [ObservableProperty] private QcResultTableViewModel _qcResultTableViewModel;

        private SelectionContext _selectionContext;

        public SampleQcViewModel(ProjectManager projectManager)
        {
            _projectManager = projectManager;
        }

        private void PopulateView(Plate plate)
        {
            var scatterPlotInfo = CreateScatterPlotInfo(plate);
            SamplePlotViewModel = new SamplePlotViewModel(scatterPlotInfo);
            QcResultTableViewModel = new QcResultTableViewModel(plate);
        }

        private void PopulateEmpty()
        {
            SamplePlotViewModel = null;
            QcResultTableViewModel = null;
        }

        private void RunPopulateView()
        {
            var selectionContext = _projectManager.SelectionContext;
            // Any selection other than a run unit clears both child view models and hides the
            // data.
            if (selectionContext.SelectionType != SelectionType.RunUnit)
            {
                PopulateEmpty();
                HasData = false;
                return;
            }
            HasData = true;
            // Reads RunUnitId.Value, so a run-unit selection is expected to carry an id.
            var plate = _projectManager.CurrentProject.GetPlateByRunUnitId(selectionContext.RunUnitId.Value);
            PopulateView(plate);
        }

        /// <summary>
        /// Does all of its work synchronously and returns an already completed task.
        /// </summary>
        internal override Task Refresh()
        {
            RunPopulateView();
            return Task.CompletedTask;
        }

        private static ScatterPlotInfo CreateScatterPlotInfo(Plate plate)
        {
            var firstItems = plate.Samples.Where(s => s.Type == SampleType.Sample)
                .OrderBy(s => s.WellIndex.Column)
                .ThenBy(s => s.WellIndex.Row)
                .ToList();

            // The number of Sample-type wells marks where the second group starts. For example, 40
            // samples and 8 controls give splitAt 40, so items 40 to 47 are the controls.
            var splitAt = firstItems.Count;

            firstItems.AddRange(plate.Samples
                .Where(s => s.Type != SampleType.Sample && s.Type != SampleType.Ipc)
                .OrderBy(s => s.WellIndex.Column)
                .ThenBy(s => s.WellIndex.Row));

            var scatterPlotInfoItems = new List<ScatterPlotInfoItem>();
            foreach (var sample in firstItems)
            {
                // A sample missing from either deviation map gets NaN instead of causing a lookup
                // failure.
                var incCtrlDevFromMedian = plate.QcResult.IncCtrlMedianDeviation.GetValueOrDefault(sample, double.NaN);
                var detCtrlDevFromMedian = plate.QcResult.DetCtrlMedianDeviation.GetValueOrDefault(sample, double.NaN);
                // Unlike the deviations, this is indexed directly, so each listed sample is
                // expected to have a warning entry.
                var sampleWarns = plate.QcResult.SampleQcWarn[sample];

                // y stays NaN unless at least one deviation is missing, in which case it is set to
                // -0.3.
                double y = double.NaN;
                if (double.IsNaN(incCtrlDevFromMedian) || double.IsNaN(detCtrlDevFromMedian))
                    y = -0.3;

                var incCtrlDevAboveThreshold = sampleWarns.HasFlag(SampleQcWarn.QcSampleAbsDevInc);
                var detCtrlDevAboveThreshold = sampleWarns.HasFlag(SampleQcWarn.QcSampleAbsDevDet);

                scatterPlotInfoItems.Add(new ScatterPlotInfoItem(plate.Id, sample.WellIndex, sample.SampleId.Value,
                    sample.Type.GetDisplayName(), incCtrlDevFromMedian, detCtrlDevFromMedian, incCtrlDevAboveThreshold, detCtrlDevAboveThreshold, y, sample.Failed, sample.Warned));
            }
            var scatterPlotInfo = new ScatterPlotInfo(scatterPlotInfoItems, splitAt);
            return scatterPlotInfo;
        }

        [RelayCommand]
        private void ToggleHelpText()
        {
            ShowHelpText = !ShowHelpText;
        }
    }
}
