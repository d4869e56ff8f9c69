/*
 * Backs the details panel for the single plate picked in the project's selection context.
 * PopulateView looks that plate up by its run-unit id, copies its run, panel, notes and rerun
 * fields into observable properties, lists the plate layouts it may switch to, and rebuilds the
 * well grid and legend. Edits such as excluding the plate, saving notes, changing the rerun
 * reference and swapping the layout write to the ProjectManager's current project and then raise a
 * RunUnitModified event tagged with this view's InstanceId. Deletion goes through the project
 * service instead. Incoming context and project messages rebuild the view at once when it has
 * focus and otherwise set IsDirty. _currentPlate is the state every action reads; it is null when
 * no plate matches, and the actions that check it return early then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Services;
using System.ComponentModel.DataAnnotations;
using Avalonia.Threading;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.ViewModels;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Verity.Controls.Enumerations;
using Lorlemex.Verity.Controls.Models;

using Plate = Lorlemex.Signature.Core.Plate;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    /// <summary>
    /// Exposes information about a specific plate
    /// (a.k.a assay file, signature sheet, fluidigm file etc.) in a project.
    /// </summary>
    public partial class PlateDetailsViewModel: ViewModelBase, IApplicationView,
        IRecipient<ContextChangedMessage>, IRecipient<ProjectEventMessage>
    {
        private readonly IProjectService projectService;
        private readonly IConfirmationService _confirmationService;
        private readonly ProjectManager _projectManager;
        /// <summary>
        /// The plate whose details are shown. Only PopulateView sets it, and it is null when the
        /// selection matches no plate.
        /// </summary>
        private Plate? _currentPlate;
        /// <summary>
        /// Held by PopulateView so that rebuilds started from different threads run one at a time.
        /// </summary>
        private readonly object _lock = true;

        /// <summary>
        /// PlateDetailsViewModel constructor
        /// </summary>
        /// <param name="projectService"></param>
        /// <param name="confirmationService"></param>
        /// <param name="projectManager"></param>
        public PlateDetailsViewModel(IProjectService projectService, IConfirmationService confirmationService,
            ProjectManager projectManager)
        {
            this.projectService = projectService;
            _confirmationService = confirmationService;
            _projectManager = projectManager;
            // Starts with an empty list so the layout picker has a collection before the first
            // PopulateView fills it.
            _plateLayouts = [];
            // The view starts outside rerun edit mode, so the button shows the Edit label until
            // IsEditingRerunOf changes it.
            _rerunOfButtonText = Desktop.Assets.Resources.Edit;
        }

        #region Properties

        /// <summary>
        /// Model of the well grid. PopulatePlate replaces it on each rebuild and uses a placeholder
        /// grid when no plate is loaded.
        /// </summary>
        [ObservableProperty] 
        private PlateViewModel _plateViewModel;

        /// <summary>
        /// True if the plate has at least one well with sample sample type
        /// </summary>
        [ObservableProperty]
        private bool _hasSample;
        
        /// <summary>
        /// True if the plate has at least one well with IPC sample type
        /// </summary>
        [ObservableProperty]
        private bool _hasIpc;
        
        /// <summary>
        /// True if the plate has at least one well with regular sample control sample type
        /// </summary>
        [ObservableProperty]
        private bool _hasSampleControl;
        
        /// <summary>
        /// True if the plate has at least one well with regular calibrator sample type
        /// </summary>
        [ObservableProperty]
        private bool _hasCalibrator;
        
        /// <summary>
        /// True if the plate has at least one well with negative control sample type
        /// </summary>
        [ObservableProperty]
        private bool _hasNegCtrl;
        
        /// <summary>
        /// Gets the value of sample control color in the legend
        /// </summary>
        [ObservableProperty]
        private bool _sampleControlLegendIsChequered;
        
        /// <summary>
        /// Gets the value of calibrator color in the legend
        /// </summary>
        [ObservableProperty]
        private bool _calibratorLegendIsSectored;

        /// <summary>
        /// Static legend labels, one for each sample type that the Has flags above report.
        /// </summary>
        public static string Sample => SampleType.Sample.GetDisplayName();

        public static string Ipc => SampleType.Ipc.GetDisplayName();

        public static string NegCtrl => SampleType.NegCtrl.GetDisplayName();

        public static string SampleControl => SampleType.Control.GetDisplayName();

        public static string Calibrator => SampleType.Calibrator.GetDisplayName();

        [ObservableProperty]
        private string _plateId;

        [ObservableProperty] 
        private ObservableCollection<PlateId> _plateLayouts;

        [ObservableProperty] 
        private bool _canApplyPlateLayout;

        [ObservableProperty] 
        private string _runName;

        [ObservableProperty] 
        private DateTime? _runDate;

        [ObservableProperty] 
        private string _instrument;

        [ObservableProperty] 
        private string _barcode;

        [ObservableProperty] 
        private string _runFilePath;

        [ObservableProperty] 
        private string _panelType;

        [ObservableProperty] 
        private string _panelVersion;

        /// <summary>
        /// True when no plate matched the selection; PopulateView sets it alongside the empty
        /// defaults.
        /// </summary>
        [ObservableProperty] 
        private bool _isPlateNull;

        [ObservableProperty] 
        private bool _isExcluded;

        [RelayCommand]
        public void SetExcluded(bool exclude)
        {
            // Nothing happens without a plate or when the requested state already matches the
            // plate's. Repeating the current state therefore neither rewrites the project nor
            // raises events.
            if (_currentPlate == null || exclude == _currentPlate.UserExcluded) return;
            string action = exclude ? "Excluded" : "Included";
            try
            {
                if(exclude)
                    _projectManager.CurrentProject.ExcludePlate(_currentPlate);
                else
                    _projectManager.CurrentProject.IncludePlate(_currentPlate);

                // Other views are told that this run unit was modified, and the event carries this
                // view's InstanceId.
                _projectManager.OnProjectAndSelectionChanged(EventType.RunUnitModified, InstanceId,
                    [_currentPlate.Id]);
                Messenger.Send(new ToastMessage($"{action} plate {PlateId}.", AlertType.Information));
            }
            catch(Exception ex)
            {
                // On failure the bound flag goes back to the plate's real state, so the toggle
                // does not show a change that was not applied.
                IsExcluded = _currentPlate.UserExcluded;
                ex.Handle();
            }
        }

        [ObservableProperty] 
        private bool _hasNotesChanges;

        [ObservableProperty] 
        private bool _showHelpText;

        /// <summary>
        /// Validated through ValidateRerunOf on every change; NotifyDataErrorInfo exposes the
        /// resulting error to bindings.
        /// </summary>
        [ObservableProperty]
        [CustomValidation(typeof(PlateDetailsViewModel), nameof(ValidateRerunOf))]
        [NotifyDataErrorInfo]
        private string _rerunOf;

        /// <summary>
        /// Mirrors the last validation outcome and is set as a side effect of ValidateRerunOf.
        /// </summary>
        [ObservableProperty]
        private bool _validRerunOf;

        [ObservableProperty] 
        private string _rerunOfButtonText;

        private bool _isEditingRerunOf;

        public bool IsEditingRerunOf
        {
            get => _isEditingRerunOf;
            set
            {
                SetProperty(ref _isEditingRerunOf, value);
                // The button label follows the mode: Done while editing, Edit otherwise.
                RerunOfButtonText = value ? Desktop.Assets.Resources.Done : Desktop.Assets.Resources.Edit;
            }
        }

        /// <summary>
        /// Static because CustomValidation calls a static method. It reaches the instance through
        /// context.ObjectInstance so it can update ValidRerunOf before returning the result.
        /// </summary>
        public static ValidationResult? ValidateRerunOf(string rerunOf, ValidationContext context)
        {
            var viewModel = (PlateDetailsViewModel)context.ObjectInstance;
            if (Lorlemex.Signature.Common.RerunOf.IsInvalid(rerunOf, out string errorMessage))
            {
                viewModel.ValidRerunOf = false;
                return new ValidationResult(errorMessage);
            }

            viewModel.ValidRerunOf = true;
            return ValidationResult.Success;
        }

        private PlateId? _selectedPlateLayout;

        public PlateId? SelectedPlateLayout
        {
            get => _selectedPlateLayout;
            set
            {
                SetProperty(ref _selectedPlateLayout, value);
                // Apply is offered only when the picked layout differs from the applied one, so
                // picking the applied layout again disables it.
                CanApplyPlateLayout = AppliedPlateLayout != value;
                // Raises a second change notification for SelectedPlateLayout after the one from
                // SetProperty.
                OnPropertyChanged();
            }
        }

        private PlateId? _appliedPlateLayout;

        public PlateId? AppliedPlateLayout
        {
            get => _appliedPlateLayout;
            private set
            {
                SetProperty(ref _appliedPlateLayout, value);
                // Recomputes the same flag from the other side, so whichever of the pair is set
                // last decides it.
                CanApplyPlateLayout = value != SelectedPlateLayout;
            }
        }

        private string _plateNotes;

        public string PlateNotes
        {
            get => _plateNotes;
            set
            {
                // With no plate loaded the notes are forced to empty whatever is typed, and
                // HasNotesChanges keeps its previous value.
                if (_currentPlate == null)
                {
                    SetProperty(ref _plateNotes, string.Empty);
                    return;
                }
                SetProperty(ref _plateNotes, value);
                // Unsaved-change flag, found by comparing the edited text with the plate's stored
                // review comments.
                HasNotesChanges = _plateNotes != _currentPlate.ReviewComments;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Save changes to the notes variable
        /// to the current plates review comments
        /// </summary>
        public void SetPlateNotes()
        {
            // Saving is skipped without a plate or when the text already equals the stored
            // comments.
            if(_currentPlate == null || !HasNotesChanges) 
                return;

            _projectManager.CurrentProject.SetReviewComments(_currentPlate, _plateNotes);
            // Reloads the text from the plate after saving, so HasNotesChanges is recomputed
            // against the newly stored value.
            UpdateNotes();
            _projectManager.OnProjectAndSelectionChanged(EventType.RunUnitModified, InstanceId,
                [_currentPlate.Id]);
            Messenger.Send(new ToastMessage("Plate notes successfully updated.", AlertType.Information));
        }

        /// <summary>
        /// Discard changes to to the notes variable 
        /// and reset it to the current plates review comments 
        /// </summary>
        public void DiscardNotes()
        {
            if(_currentPlate == null || !HasNotesChanges)
                return;

            // Reverts by reloading the stored comments. The project is not touched, so no project
            // event is raised.
            UpdateNotes();
            Messenger.Send(new ToastMessage("Discarded changes"));
        }

        /// <summary>
        /// Update the notes variable with the 
        /// current plates review comments
        /// </summary>
        private void UpdateNotes()
        {
            // Falls back to an empty string when the plate has no comments.
            PlateNotes = _currentPlate.ReviewComments?.ToString() ?? "";
        }

        /// <summary>
        /// Updates all the view properties from the 
        /// <see cref="Plate"/> object with the current
        /// <see cref="Plate.Id"/> property matching the <see cref="SelectionContext.RunUnitId"/>,
        /// and the <see cref="PlateLayout"/> object with a matching <see cref="PlateId"/>.
        /// </summary>
        private void PopulateView()
        {
            lock (_lock)
            {
                var project = _projectManager.CurrentProject;
                // The plate is matched by its Id against the run unit in the shared selection
                // context. No match leaves _currentPlate null, and every field below then takes
                // its empty default.
                _currentPlate = project.GetPlates().FirstOrDefault(p => p.Id == _projectManager.SelectionContext.RunUnitId);
                var panel = _currentPlate is null ? null : projectService.GetSelectedPanel(_currentPlate.PanelId);
                // Any rerun edit in progress is abandoned whenever the view is rebuilt.
                IsEditingRerunOf = false;
                IsPlateNull = _currentPlate is null;
                IsExcluded = _currentPlate?.UserExcluded ?? false;
                PlateId = _currentPlate?.PlateId.Value ?? Desktop.Assets.Resources.NoneSelected;
                RerunOf = _currentPlate?.RerunOf.Value;
                RunName = _currentPlate?.RunName ?? string.Empty;
                RunDate = _currentPlate?.RunDate;
                Instrument = _currentPlate?.InstrumentName ?? string.Empty;
                Barcode = _currentPlate?.ChipBarcode ?? string.Empty;
                RunFilePath = _currentPlate?.FluidigmFile ?? string.Empty;
                PanelType = panel?.Name ?? string.Empty;
                // The version is shown with a 'v.' prefix, so a version of 2 becomes 'v.2'. No
                // panel or no version gives an empty string.
                PanelVersion = panel?.PanelVersion is null ? string.Empty : $"v.{panel.PanelVersion.ToString()}";
                PlateNotes = _currentPlate?.ReviewComments ?? string.Empty;
                // The layout list is refreshed before the selection is set, so the plate's own
                // layout is in the list it is selected from.
                UpdateAvailablePlateLayouts();
                // Selected and applied are both set to the plate's current layout. This leaves
                // CanApplyPlateLayout false until the user picks another layout.
                SelectedPlateLayout = _currentPlate?.PlateId;
                AppliedPlateLayout = _currentPlate?.PlateId;

                // The grid is built last, from the layout of the plate just loaded.
                PopulatePlate();
            }
        }

        private void PopulatePlate()
        {
            if (_currentPlate?.PlateId is not null)
            {
                var plateLayout = _projectManager.CurrentProject.GetPlateLayout(_currentPlate.PlateId);
                // Wells become cell models for a NON_CC grid, and the distinct sample types of the
                // same wells drive the legend flags.
                PlateViewModel = new PlateViewModel(plateLayout.GetPlateCellModels().ToList(), PlateType.NON_CC);
                var sampleTypes = plateLayout?.Wells.Select(w => w.SampleType).Distinct().ToList() ?? [];
                SetLegendColorBoxes(sampleTypes);
            }
            else
            {
                // Without a plate layout the grid shows a single placeholder message, and the Has
                // legend flags are cleared.
                PlateViewModel = new PlateViewModel([
                        new EmptyPlateModel("No plate selected", ["Select a plate in order to view this content"]),
                    ],
                    PlateType.NON_CC);
                SetLegendColorBoxes([]);
            }
        }

        /// <summary>
        /// Changes the value of <see cref="PlateLayouts"/> to the current array
        /// of plate layouts in the project.
        /// </summary>
        /// <remarks>
        /// This method excludes plate layouts that are already in use
        /// by other plates of the same panel.
        /// </remarks>
        private void UpdateAvailablePlateLayouts()
        {
            var project = _projectManager.CurrentProject;
            var allPlateLayouts = project.GetAllPlateLayouts();
            // Collects the layouts held by other plates of the same panel. The current plate is
            // left out so its own layout stays selectable.
            var plateLayoutInUse = project.GetPlates(PlateFilter.All)
                .Where(p => p.PanelId == _currentPlate?.PanelId && p.Id != _currentPlate?.Id)
                .Select(p => p.PlateId)
                .ToList();
            // Example: with layouts L1, L2 and L3, the current plate on L1 and another plate of
            // its panel on L2, the list becomes L1, L3, ordered by PlateId.
            var availablePlateLayouts = allPlateLayouts
                .Where(m => !plateLayoutInUse.Contains(m.PlateId) || m.PlateId == _currentPlate?.PlateId)
                .Select(m => m.PlateId)
                .OrderBy(id => id)
                .ToList();

            PlateLayouts = new ObservableCollection<PlateId>(availablePlateLayouts);
        }

        /// <summary>
        /// Send a message to the user asking to cancel
        /// deletion of the loaded plate. If the user
        /// does not cancel, send a message to try and
        /// delete the plate.
        /// </summary>
        public async Task DeletePlate()
        {
            // True only when a plate is loaded and the dialog returned anything other than Cancel.
            // With no plate the dialog is never shown.
            var requestCancellation = _currentPlate is not null 
                                      && !await HasUserRequestedCancellation();

            if (requestCancellation)
            {
                // Deletion goes through the project service rather than the project itself,
                // passing this view's InstanceId.
                projectService.DeletePlates([_currentPlate.Id], InstanceId);
            }
        }

        /// <summary>
        /// Shows a message dialog asking for permission to delete the plate
        /// and tells whether the user cancelled
        /// </summary>
        /// <returns>bool</returns> 
        private async Task<bool> HasUserRequestedCancellation()
        {
            // The confirmation dialog is built for deleting exactly one plate.
            var result = await _confirmationService.RequestConfirmationAsync(
                BuildDialogHelper.ForDeletePlates(1));

            // Only an explicit Cancel counts as cancelling; every other result lets DeletePlate go
            // ahead.
            return result == ConfirmationResult.Cancel;
        }

        #endregion

        #region Private methods

        [RelayCommand]
        private void ToggleHelpText()
        {
            ShowHelpText = !ShowHelpText;
        }

        /// <summary>
        /// Method to set the new plate layout of a plate
        /// </summary>
        public void SetPlateLayout()
        {
            // A layout must be picked first. Otherwise the user gets a warning toast and nothing
            // changes.
            if (SelectedPlateLayout == null)
            {
                Messenger.Send(new ToastMessage($"Need to select sample manifest.", AlertType.Warning));
                return;
            }

            var previousValue = AppliedPlateLayout;
            try
            {
                // AppliedPlateLayout is updated before the swap and restored in the catch block if
                // SwapPlate or the later steps throw.
                AppliedPlateLayout = SelectedPlateLayout;
                _projectManager.CurrentProject.SwapPlate(_currentPlate!.Id, AppliedPlateLayout.Value);
                // Rebuilding reloads the plate, so Selected and Applied both take the swapped
                // layout and the available list is recomputed.
                PopulateView();
                _projectManager.OnProjectAndSelectionChanged(EventType.RunUnitModified, InstanceId,
                    [_currentPlate.Id]);
                Messenger.Send(
                    new ToastMessage($"Successfully changed manifest to {AppliedPlateLayout}", AlertType.Information));
            }
            catch (Exception ex)
            {
                AppliedPlateLayout = previousValue;
                ex.Handle();
            }
        }

        public void EditOrSubmitRerunOf()
        {
            // Works as a toggle: the first call opens editing, and the second leaves edit mode and
            // submits.
            if (IsEditingRerunOf)
            {
                IsEditingRerunOf = false;

                // An unchanged value leaves edit mode without saving or auditing.
                if(RerunOf == _currentPlate.RerunOf.Value) return;

                // The comparison above uses the untrimmed text. So ' R1' against a stored 'R1'
                // still counts as a change, stores 'R1' and writes an audit entry.
                string newRerunOf = RerunOf.Trim();
                _currentPlate.RerunOf = new RerunOf(newRerunOf); 
                // Each applied rerun value is recorded in the project audit trail before other
                // views are notified.
                _projectManager.CurrentProject.Audit(AuditItem.Create($"Rerun of '{newRerunOf}' applied for plate '{_currentPlate}'",
                    AuditAction.RerunApplied));
                _projectManager.OnProjectAndSelectionChanged(
                    EventType.RunUnitModified, InstanceId, [_currentPlate.Id]);
            }
            else
            {
                IsEditingRerunOf = true;
            }
        }

        /// <summary>
        /// Sets the color boxes that explain what colors mean
        /// in the well layout. This depends on what sample types
        /// the well layout contains
        /// </summary>
        /// <param name="sampleTypes">All sample types in well layout</param>
        private void SetLegendColorBoxes(List<SampleType> sampleTypes)
        {
            HasSample = sampleTypes.Contains(SampleType.Sample);
            HasIpc = sampleTypes.Contains(SampleType.Ipc);
            HasSampleControl = sampleTypes.Contains(SampleType.Control);
            HasCalibrator = sampleTypes.Contains(SampleType.Calibrator);
            HasNegCtrl = sampleTypes.Contains(SampleType.NegCtrl);

            // Types that fall between Control and Calibrator in enum order count as sample
            // controls and switch the legend to the chequered style.
            if (sampleTypes.Any(x =>
                    x > SampleType.Control &&
                    x < SampleType.Calibrator))
            {
                HasSampleControl = true;
                SampleControlLegendIsChequered = true;
            }

            // In the same way, types between Calibrator and Ipc count as calibrators and switch
            // the legend to the sectored style.
            if (sampleTypes.Any(x =>
                    x > SampleType.Calibrator &&
                    x < SampleType.Ipc))
            {
                HasCalibrator = true;
                CalibratorLegendIsSectored = true;
            }
        }

        #endregion

        #region Methods from base classes

        public void Receive(ContextChangedMessage message)
        {
            // A focused view rebuilds at once; an unfocused one only sets IsDirty instead of
            // rebuilding.
            if (HasFocus)
                PopulateView();
            else
                IsDirty = true;
        }

        public void Receive(ProjectEventMessage message)
        {
            switch (message.Type)
            {
                // Each listed project change triggers the same focus-dependent rebuild as a
                // context change.
                case EventType.ProjectModified:
                case EventType.RunUnitAdded:
                case EventType.RunUnitDeleted:
                case EventType.RunUnitModified:
                case EventType.PlateLayoutAddedOrDeleted:
                case EventType.PanelVersionModified:
                    if (HasFocus)
                        PopulateView();
                    else
                        IsDirty = true;
                    break;
                // Normalization changes are ignored here.
                case EventType.NormalizationChanged:
                    break;
                default:
                    // Any event type not listed above throws, so a new EventType value needs a
                    // case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rebuilds regardless of focus and completes synchronously.
        /// </summary>
        internal override Task Refresh()
        {
            PopulateView();
            return Task.CompletedTask;
        }

        #endregion
    }
}
