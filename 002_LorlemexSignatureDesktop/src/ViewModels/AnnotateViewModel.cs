/*
 * Drives the annotation step that pairs each previewed run with a panel and a plate ID before the
 * plates are imported. Init reads the current project's plate layouts, selected panels and preview
 * runs, restores any saved on-boarding choices, and reconciles them with the current project. One
 * PrePlateRun is shown at a time, and each run can have one or two run units. Every selection
 * change updates the chosen run unit, rebuilds the plate ID drop-down lists, reruns the detection
 * flags and republishes form validity to the wrapper. ImportRuns sends all runs to the project
 * service under one transaction ID and commits that transaction once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;

using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Verity.Controls.Extensions;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class AnnotateViewModel : ViewModelBase
    {
        /// <summary>
        /// Ordinal-sorted plate IDs from every plate layout, with an empty string at index 0 as the
        /// "no plate" entry; FilterPlateIds relies on that blank staying first.
        /// </summary>
        private List<string> _allPlateIds = [];

        /// <summary>
        /// Saved on-boarding choices keyed by run ID; Init replaces it with an empty instance when
        /// the project has no saved state.
        /// </summary>
        private OnBoardingPrePlateInfo _onBoardingPrePlateInfo;

        [ObservableProperty]
        private List<Panel> _panels;

        [ObservableProperty]
        private ObservableCollection<string> _runUnit1PlateIds = [];

        [ObservableProperty]
        private ObservableCollection<string> _runUnit2PlateIds = [];

        [ObservableProperty]
        private string _numberOfRunsText;

        [ObservableProperty]
        private string _runUnit1Text;

        [ObservableProperty]
        private string _runUnit2Text = "RUN 2 OF 2";

        [ObservableProperty]
        private bool _currentRunContainsTwoRunUnits;

        [ObservableProperty]
        private bool _isNextRunButtonEnabled;

        [ObservableProperty]
        private bool _isPreviousRunButtonEnabled;

        [ObservableProperty]
        private List<PrePlateRun> _prePlateRuns;

        /// <summary>
        /// The run currently on screen; it must be an element of PrePlateRuns because navigation
        /// and the "FILE n OF m" text use its index in that list.
        /// </summary>
        [ObservableProperty]
        private PrePlateRun _prePlateRun;

        [ObservableProperty]
        private string _runUnit1Header;

        [ObservableProperty]
        private string _runUnit2Header;

        [ObservableProperty]
        private Panel _runUnit1SelectedPanel;

        [ObservableProperty]
        private Panel _runUnit2SelectedPanel;

        [ObservableProperty]
        private string _runUnit1SelectedPlateId;

        [ObservableProperty]
        private string _runUnit2SelectedPlateId;

        [ObservableProperty]
        private bool _panel1Detected;

        [ObservableProperty]
        private bool _panel1DetectedWarning;

        [ObservableProperty]
        private string _panel1DetectedWarningMessage;

        [ObservableProperty]
        private bool _panel2Detected;

        [ObservableProperty]
        private bool _panel2DetectedWarning;

        [ObservableProperty]
        private string _panel2DetectedWarningMessage;

        [ObservableProperty]
        private bool _plate1Detected;

        [ObservableProperty]
        private bool _plate1DetectedMismatch;

        [ObservableProperty]
        private bool _plate2Detected;

        [ObservableProperty]
        private bool _plate2DetectedMismatch;

        private readonly INavigableView           _parent;
        private readonly IProjectService          _projectService;
        private readonly ProjectManager           _projectManager;
        private readonly IConfirmationService     _confirmationService;
        private readonly IAnnotateWrapper         _wrapper;
        private readonly IPanelService            _panelService;

        public AnnotateViewModel(IProjectService projectService, ProjectManager projectManager,
            IAnnotateWrapper wrapper, IPanelService panelService)
        {
            _projectService = projectService;
            _projectManager = projectManager;
            _wrapper = wrapper;
            _panelService = panelService;
        }

        public void Init()
        {
            // The blank entry is inserted after sorting so it stays at index 0 in both drop-down
            // lists.
            _allPlateIds = _projectManager.CurrentProject.GetAllPlateLayouts()
                .Select(pl => pl.PlateId.ToString()).Order(StringComparer.Ordinal).ToList();
            _allPlateIds.Insert(0, string.Empty);
            RunUnit1PlateIds = new ObservableCollection<string>(_allPlateIds);
            RunUnit2PlateIds = new ObservableCollection<string>(_allPlateIds);

            // Panels is sorted by name, so the Panels[0] fallbacks below pick the alphabetically
            // first panel; an empty panel selection would make those fallbacks throw.
            Panels = _projectManager.CurrentProject.GetAllSelectedPanels()
                .Select(kvp => _panelService.GetPanel(kvp.Key, kvp.Value)).OrderBy(p => p.Name).ToList();

            _onBoardingPrePlateInfo = _projectManager.CurrentProject.OnBoarding.HasState() ? _projectManager.CurrentProject.OnBoarding.GetState() : new();
            // Detection runs on the project's preview runs before any PrePlateRun is built, so
            // their detected panel and plate IDs are ready for the fallbacks and warnings.
            _projectManager.CurrentProject.PreviewRuns.ForEach(r =>
            {
                r.PerformPanelDetection(_panelService);
                r.PerformPlateLayoutDetection(_projectManager.CurrentProject.GetAllPlateLayouts());
            });

            // Saved entries are reconciled with the current panels and plate layouts before they
            // are reused below, because the same objects end up in PrePlateRuns.
            HandlePanelChanges();
            HandlePlateLayoutChanges(_allPlateIds);

            PrePlateRuns = _projectManager.CurrentProject.PreviewRuns.Select(r =>
            {
                // A saved entry is reused when its run ID matches. Otherwise a new one starts on
                // the first run unit's detected panel, or on Panels[0]. Saved entries for runs no
                // longer in the preview are dropped.
                var prePlateRun = _onBoardingPrePlateInfo.PrePlateRunsDict.GetValueOrDefault(r.RunId) ??
                       new PrePlateRun(r, Panels.FirstOrDefault(p => p.PanelId == r.RunUnits[0].DetectedPanelId) ?? Panels[0]);
                return prePlateRun;
            }).ToList();
            // First() throws when the project has no preview runs.
            PrePlateRun = PrePlateRuns.First();

            LoadPrePlateRunUnitData();
            PerformDetection();
            ValidateForm();
        }

        private void HandlePanelChanges()
        {
            // A saved panel is matched by name rather than ID. If no panel of that name exists any
            // more, the run unit falls back to its detected panel, then to the first panel.
            foreach (PrePlateRun run in _onBoardingPrePlateInfo.PrePlateRunsDict.Values)
            {
                // handle custom panel changes by checking name then fall back to detected panel or the first panel in the list
                run.RunUnit1.Panel = Panels.FirstOrDefault(p => p.Name.Equals(run.RunUnit1.Panel?.Name)) ?? 
                Panels.FirstOrDefault(p => p.PanelId == run.RunUnit1.RunUnit.DetectedPanelId) ?? Panels[0];
                if (run.RunUnit2 != null)
                {
                    // handle custom panel changes by checking name then fall back to detected panel or the first panel in the list
                    run.RunUnit2.Panel = Panels.FirstOrDefault(p => p.Name.Equals(run.RunUnit2.Panel?.Name)) ?? 
                    Panels.FirstOrDefault(p => p.PanelId == run.RunUnit2.RunUnit.DetectedPanelId) ?? Panels[0];
                }
            }
        }

        private void HandlePlateLayoutChanges(List<string> plateIds)
        {
            // Plate IDs saved for layouts that no longer exist are cleared. The ?. handles runs
            // whose RunUnit2 is null.
            var save = _onBoardingPrePlateInfo.PrePlateRunsDict.Values
                .SelectMany(ar => new List<PrePlateRunUnit>(2) { ar.RunUnit1, ar.RunUnit2 })
                .Where(ru => ru?.PlateId != null && !plateIds.Contains(ru.PlateId.Value.Value))
                .ToList();
            save.ForEach(ru => ru.PlateId = null);
        }

        private void LoadPrePlateRunUnitData()
        {
            CurrentRunContainsTwoRunUnits = PrePlateRun.RunUnit2 != null;
            // For three runs with the second one shown, the index is 1, giving "FILE 2 OF 3" with
            // both navigation buttons enabled.
            NumberOfRunsText = $"FILE {PrePlateRuns.IndexOf(PrePlateRun) + 1} OF {PrePlateRuns.Count}";
            IsPreviousRunButtonEnabled = PrePlateRuns.IndexOf(PrePlateRun) > 0;
            IsNextRunButtonEnabled = PrePlateRuns.IndexOf(PrePlateRun) + 1 < PrePlateRuns.Count;

            RunUnit1Text = "RUN 1 OF 1";
            RunUnit1Header = PrePlateRun.Run.RunUnits[0].Name;
            RunUnit1SelectedPanel = PrePlateRun.RunUnit1.Panel;
            // The list is filtered before the selected ID is set, so the saved ID is already
            // present in the list when the view selects it.
            FilterPlateIds(PrePlateRun.RunUnit1.PlateId, PrePlateRun.RunUnit1.Panel?.PanelId, RunUnit1PlateIds);
            RunUnit1SelectedPlateId = PrePlateRun.RunUnit1.PlateId?.Value ?? string.Empty;

            // Single-unit runs skip the second unit's setup, so its header, panel and selected ID
            // keep the values of the last two-unit run shown.
            if (!CurrentRunContainsTwoRunUnits)
            {
                return;
            }

            RunUnit1Text = "RUN 1 OF 2";
            RunUnit2Header = PrePlateRun.Run.RunUnits[1].Name;
            RunUnit2SelectedPanel = PrePlateRun.RunUnit2.Panel;
            FilterPlateIds(PrePlateRun.RunUnit2.PlateId, PrePlateRun.RunUnit2.Panel?.PanelId, RunUnit2PlateIds);
            RunUnit2SelectedPlateId = PrePlateRun.RunUnit2.PlateId?.Value ?? string.Empty;
        }

        /// <summary>
        /// Rebuilds filterList in place for one run unit. The list keeps the blank entry, keeps the
        /// current plateId, and shows only other IDs not used by an existing project plate of
        /// panelId or assigned to a run unit whose panel is panelId or unset.
        /// </summary>
        private void FilterPlateIds(PlateId? plateId, PanelId? panelId, ObservableCollection<string> filterList)
        {
            // The list covers every run unit in every PrePlateRun, including this unit's own ID;
            // that own ID is spared by the final removal step.
            List<string> assignedPlateIds = PrePlateRuns.SelectMany(ar => new List<PrePlateRunUnit>(2) { ar.RunUnit1, ar.RunUnit2 })
                .Where(ru => ru?.PlateId != null)
                .Where(ru => ru.Panel == null || ru.Panel.PanelId.Equals(panelId))
                .Select(ru => ru.PlateId.ToString())
                .ToList();
            // Concat is deferred, so platesFromProject is only evaluated at the final removal
            // step.
            IEnumerable<string> platesFromProject = _projectManager.CurrentProject
                .GetPlates(PlateFilter.All)
                .Where(p => p.PanelId == panelId)
                .Select(p => p.PlateId.ToString())
                .Concat(assignedPlateIds);

            // remove all but default list item and current Id
            filterList.Skip(1).Where(id => !id.Equals(plateId?.Value)).ToList().ForEach(id => filterList.Remove(id));

            // add the remaining id's from the data file order them numerically into this unfiltered list
            var index = 1;
            // _allPlateIds is sorted, so IDs below the current one are inserted just after it in
            // order, and the rest are appended. Example: all = ["", "A", "B", "C"] and current "B"
            // leaves ["", "B"]; "A" goes in at index 1 and "C" is appended, giving ["", "A", "B",
            // "C"]. With no current ID, every ID sorts above "" and is appended.
            foreach (var id in _allPlateIds.Where(id => !filterList.Contains(id)))
            {
                if (String.Compare(id, plateId?.Value ?? string.Empty, StringComparison.Ordinal) < 0)
                {
                    filterList.Insert(index++, id);
                }
                else
                {
                    filterList.Add(id);
                }
            }

            // remove assigned plate IDs except for the current Id
            platesFromProject.Where(id => !id.Equals(plateId?.Value)).ToList().ForEach(id => filterList.Remove(id));
        }

        /// <summary>
        /// Returns true when every run was created and committed. Any exception is passed to Handle
        /// and reported as false.
        /// </summary>
        public async Task<bool> ImportRuns()
        {
            try
            {
                await ImportRunDataAsync();
                return true;
            }
            catch (Exception ex)
            {
                ex.Handle();
            }
            return false;
        }

        private async Task ImportRunDataAsync()
        {
            // One transaction ID is shared by every run, so all plates are committed together
            // after the loop.
            var transactionId = Guid.NewGuid();
            foreach (PrePlateRun run in PrePlateRuns)
            {
                // A run unit with no plate ID makes .Value throw InvalidOperationException, which
                // ImportRuns turns into a false result.
                var plateIds = new List<PlateId>(1) { run.RunUnit1.PlateId.Value };
                var panels = new List<Panel>(1) { run.RunUnit1.Panel };
                if (run.RunUnit2 != null)
                {
                    plateIds.Add(run.RunUnit2.PlateId.Value);
                    panels.Add(run.RunUnit2.Panel);
                }

                await _projectService.CreatePlatesAsync(run.Run, panels, plateIds, transactionId);
            }

            await _projectService.CommitPlatesAsync(transactionId);
        }

        /// <summary>
        /// Must be called after PrePlateRun changes or one of its run units is edited, because the
        /// detection flags describe only the run currently shown.
        /// </summary>
        private void PerformDetection()
        {
            PerformPanelDetection();
            PerformPlateLayoutDetection();
        }

        /// <summary>
        /// A detected panel missing from the project's panels always warns. Otherwise it warns only
        /// when a different panel has been chosen manually; with no panel chosen there is nothing
        /// to compare.
        /// </summary>
        private bool HasPanelDetectionWarningMessage(PanelId detectedPanelId, Panel actualPanel, out string warningMessage)
        {
            warningMessage = null;
            if (!Panels.Select(p => p.PanelId).Contains(detectedPanelId))
            {
                warningMessage = Resources.PanelDetectionNotInProjectWarning;
                return true;
            }

            if (actualPanel== null || actualPanel.PanelId == detectedPanelId)
            {
                return false;
            }

            warningMessage = Resources.PanelDetectionManualSelectionWarning;
            return true;
        }

        private void PerformPanelDetection()
        {
            // panel1 detection
            PanelId? detectedPanelId1 = PrePlateRun.RunUnit1.RunUnit.DetectedPanelId;
            Panel1Detected = detectedPanelId1 != null;
            // When nothing is detected, only Panel1Detected is reset; the warning flag and message
            // keep their previous values.
            if (Panel1Detected)
            {
                if (HasPanelDetectionWarningMessage(detectedPanelId1.Value, PrePlateRun.RunUnit1.Panel,
                    out var warningMessage1))
                {
                    Panel1DetectedWarning = true;
                    Panel1DetectedWarningMessage = warningMessage1;
                }
                else
                {
                    Panel1DetectedWarning = false;
                }
            }

            // panel2 detection
            PanelId? detectedPanelId2 = PrePlateRun.RunUnit2?.RunUnit.DetectedPanelId;
            Panel2Detected = detectedPanelId2 != null;
            // Runs without a second unit produce a null detected ID here, so Panel2Detected is
            // false and the method stops.
            if (!Panel2Detected)
            {
                return;
            }

            if (HasPanelDetectionWarningMessage(detectedPanelId2.Value, PrePlateRun.RunUnit2.Panel, out var warningMessage2))
            {
                Panel2DetectedWarning = true;
                Panel2DetectedWarningMessage = warningMessage2;
            }
            else
            {
                Panel2DetectedWarning = false;
            }
        }

        private void PerformPlateLayoutDetection()
        {
            // Run unit1 plate layout detection
            PlateId? detectedPlateId1 = PrePlateRun.RunUnit1.RunUnit.DetectedPlateId;
            Plate1Detected = detectedPlateId1 != null;
            // A mismatch is only raised when a plate was actually detected; an empty selection
            // against a detected plate also counts as a mismatch.
            Plate1DetectedMismatch = PrePlateRun.RunUnit1.PlateId != detectedPlateId1 && Plate1Detected;

            PlateId? detectedPlateId2 = PrePlateRun.RunUnit2?.RunUnit.DetectedPlateId;
            Plate2Detected = detectedPlateId2 != null;
            // For a single-unit run both sides are null, so Plate2Detected and
            // Plate2DetectedMismatch end up false.
            Plate2DetectedMismatch = PrePlateRun.RunUnit2?.PlateId != detectedPlateId2 && Plate2Detected;
        }

        public void NextPrePlateRun()
        {
            // There is no bounds check; IsNextRunButtonEnabled mirrors the only index range for
            // which this lookup succeeds.
            PrePlateRun = PrePlateRuns[PrePlateRuns.IndexOf(PrePlateRun) + 1];
            LoadPrePlateRunUnitData();
            PerformDetection();
        }

        public void PreviousPrePlateRun()
        {
            // Throws on the first run; IsPreviousRunButtonEnabled is false exactly in that case.
            PrePlateRun = PrePlateRuns[PrePlateRuns.IndexOf(PrePlateRun) - 1];
            LoadPrePlateRunUnitData();
            PerformDetection();
        }

        public void SetSelectedPrePlateRun(PrePlateRun prePlateRun)
        {
            PrePlateRun = prePlateRun;
            LoadPrePlateRunUnitData();
            PerformDetection();
        }

        public void SetSelectedPlateIdRunUnit1(string plateId)
        {
            // A blank or whitespace choice, including the list's empty first entry, clears the
            // plate ID.
            PrePlateRun.RunUnit1.PlateId = string.IsNullOrWhiteSpace(plateId) ? null : new PlateId(plateId);

            // Only the other unit's list is rebuilt, so an ID taken here disappears from it. This
            // unit's own list is left as it is while the user is selecting from it.
            if (PrePlateRun.RunUnit2 != null)
            {
                FilterPlateIds(PrePlateRun.RunUnit2.PlateId, PrePlateRun.RunUnit2.Panel?.PanelId, RunUnit2PlateIds);
            }

            PerformPlateLayoutDetection();
            ValidateForm();
        }

        public void SetSelectedPlateIdRunUnit2(string plateId)
        {
            PrePlateRun.RunUnit2.PlateId = string.IsNullOrWhiteSpace(plateId) ? null : new PlateId(plateId);

            FilterPlateIds(PrePlateRun.RunUnit1.PlateId, PrePlateRun.RunUnit1.Panel?.PanelId, RunUnit1PlateIds);

            PerformPlateLayoutDetection();
            ValidateForm();
        }

        public void SetSelectedPanelRunUnit1(Panel panel)
        {
            // Plate lists depend on the panel, so switching to a different panel clears the chosen
            // plate. Re-selecting the same panel keeps it.
            if (!panel.PanelId.Equals(PrePlateRun.RunUnit1.Panel?.PanelId))
            {
                PrePlateRun.RunUnit1.PlateId = null;
                RunUnit1SelectedPlateId = null;
            }
            PrePlateRun.RunUnit1.Panel = panel;

            // Both lists are rebuilt because the plates assigned to the run's other unit are
            // filtered against the panel chosen here.
            FilterPlateIds(PrePlateRun.RunUnit1.PlateId, PrePlateRun.RunUnit1.Panel?.PanelId, RunUnit1PlateIds);
            if (PrePlateRun.RunUnit2 != null)
            {
                FilterPlateIds(PrePlateRun.RunUnit2.PlateId, PrePlateRun.RunUnit2.Panel?.PanelId, RunUnit2PlateIds);
            }

            PerformDetection();
            ValidateForm();
        }

        public void SetSelectedPanelRunUnit2(Panel panel)
        {
            // This method assumes the current run has a second unit; RunUnit2 is dereferenced
            // without a null check.
            if (!panel.PanelId.Equals(PrePlateRun.RunUnit2.Panel?.PanelId))
            {
                PrePlateRun.RunUnit2.PlateId = null;
                RunUnit2SelectedPlateId = null;
            }
            PrePlateRun.RunUnit2.Panel = panel;

            FilterPlateIds(PrePlateRun.RunUnit1.PlateId, PrePlateRun.RunUnit1.Panel?.PanelId, RunUnit1PlateIds);

            FilterPlateIds(PrePlateRun.RunUnit2.PlateId, PrePlateRun.RunUnit2.Panel?.PanelId, RunUnit2PlateIds);

            PerformDetection();
            ValidateForm();
        }

        public void SaveOnBoardingState()
        {
            // The dictionary is rebuilt from PrePlateRuns, so the saved state covers exactly the
            // runs in the current preview. A duplicate run ID would make ToDictionary throw.
            _onBoardingPrePlateInfo.PrePlateRunsDict = PrePlateRuns.ToDictionary(r => r.Run.RunId, r => r);
            _projectManager.CurrentProject.OnBoarding.SetState(_onBoardingPrePlateInfo);
        }

        private void ValidateForm()
        {
            // Validity covers every run, not just the one shown, so the form stays invalid until
            // every file is complete.
            _wrapper.FormIsValid = PrePlateRuns.All(ar => ar.IsValid);
        }

        /// <summary>
        /// Nothing is reloaded here; the view model's data is only loaded by Init.
        /// </summary>
        internal override Task Refresh()
        {
            return Task.CompletedTask;
        }
    }
}
