/*
 * This view model drives a project overview screen by reading the current project from
 * ProjectManager and turning its included plates, panels, audit items and notes into display
 * strings, counts and per-panel rows. Refresh recomputes all fields and rebuilds the table view
 * model, and Receive triggers that on project events when the view has focus, otherwise marking it
 * dirty. Project name and sample matrix share a two-state edit button: the first call enters edit
 * mode, and the second writes a changed value back and re-reads it from the project. Internal
 * notes are edited through Comment, whose validity and difference from the stored notes gate
 * saving and discarding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels.QCViews;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls;

using Plate = Lorlemex.Signature.Core.Plate;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class OverviewViewModel : ViewModelBase, IApplicationView, IRecipient<ProjectEventMessage>
{
    private readonly IProjectService _projectService;
    private readonly ProjectManager _projectManager;
    /// <summary>
    /// Set in the constructor, PopulateFields and PopulateTable; SetProductTyp reads it to derive
    /// the four product flags.
    /// </summary>
    private ProductType _productType;

    [ObservableProperty] private string _instrumentRuns;
    [ObservableProperty] private bool _isFlex;
    [ObservableProperty] private bool _isFocus;
    [ObservableProperty] private bool _isTarget48;
    [ObservableProperty] private bool _isTarget96;
    [ObservableProperty] private string _plateManifest;
    [ObservableProperty] private string _plateRuns;
    [ObservableProperty] private string _plates;
    [ObservableProperty] private string _product;
    [ObservableProperty] private string _projectCreationDateString;
    [ObservableProperty] private IEnumerable<Panel> _projectPanels;
    [ObservableProperty] private string _runs;
    [ObservableProperty] private ObservableCollection<ProjectOverviewPanelInformation> _projectOverviewPanelInformation;
    [ObservableProperty] private int _totalProjectPlateRuns;
    [ObservableProperty] private int _totalProjectSamples;
    [ObservableProperty] private double _reviewedPercent;
    [ObservableProperty] private bool _isNextEnabled;
    [ObservableProperty] private bool _isPreviousEnabled;
    [ObservableProperty] private OverviewTableViewModel _overviewTableViewModel;
    [ObservableProperty] private string _analysisReportInfo;
    [ObservableProperty] private bool _showHelpText;

    /// <summary>
    /// Starts as Resources.Edit and swaps with Resources.Done each time EditOrSubmitProjectName
    /// toggles edit mode.
    /// </summary>
    [ObservableProperty]
    private string _projectNameButtonText = Resources.Edit;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(OverviewViewModel), nameof(ValidateProjectName))]
    private string _projectName;

    [ObservableProperty] private bool _validProjectName;
    [ObservableProperty] private bool _isEditingProjectName;

    [ObservableProperty] private string _sampleMatrixButtonText = Resources.Edit;
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(OverviewViewModel), nameof(ValidateSampleMatrix))]
    private string _sampleMatrix;
    [ObservableProperty] private bool _validSampleMatrix;
    [ObservableProperty] private bool _isEditingSampleMatrix;

    /// <summary>
    /// Backing field for the hand-written Comment property, whose setter must be able to reject a
    /// value without storing it.
    /// </summary>
    private string _comment = "";

    [ObservableProperty] private int _maxLength = 5000;
    [ObservableProperty] private bool _commentIsValid;
    [ObservableProperty] private bool _hasChanges;


    public string Comment
    {
        get => _comment;
        set
        {
            // Invalid text is not stored: _comment keeps its previous value and only
            // CommentIsValid becomes false, so save and discard both do nothing until a valid
            // value arrives.
            if (Notes.IsInvalid(value, out _))
            {
                CommentIsValid = false;

                return;
            }

            SetProperty(ref _comment, value);
            // Compared against the stored notes on every set, so typing the saved text back clears
            // HasChanges again.
            HasChanges = _comment != _projectService.GetInternalNotes().ToString();
            CommentIsValid = true;
        }
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task; the field values are filled first,
    /// then the product flags, then a fresh table view model built from the same project manager.
    /// </summary>
    internal override Task Refresh()
    {
        PopulateFields();
        PopulateTable();
        OverviewTableViewModel = new OverviewTableViewModel(_projectManager);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only refreshes the product type and its flags from the current project; the table view model
    /// itself is replaced in Refresh.
    /// </summary>
    private void PopulateTable()
    {
        var project = _projectManager.CurrentProject;
        _productType = project.ProductType;
        SetProductTyp();
    }

    /// <summary>
    /// Reads CurrentProject straight away, so a project must already be loaded; the displayed
    /// fields stay unset until Refresh runs.
    /// </summary>
    public OverviewViewModel(IProjectService projectService, ProjectManager projectManager)
    {
        _projectService = projectService;
        _projectManager = projectManager;

        var project = _projectManager.CurrentProject;

        _productType = project.ProductType;
        _projectPanels = project.GetAllUsedPanelsInProject();
        // This single collection is later cleared and refilled in place by FillPanelStatusInfo
        // rather than replaced.
        ProjectOverviewPanelInformation = new ObservableCollection<ProjectOverviewPanelInformation>();
    }

    /// <summary>
    /// Exactly one flag is true when the type is one of these four products; for any other type all
    /// four are false.
    /// </summary>
    private void SetProductTyp()
    {
        IsTarget96 = _productType == ProductType.Target96;
        IsTarget48 = _productType == ProductType.Target48;
        IsFlex = _productType == ProductType.Flex;
        IsFocus = _productType == ProductType.Focus;
    }

    private void PopulateFields()
    {
        var project = _projectManager.CurrentProject;
        // Only plates passing the IncludedPlates filter are counted; the list is materialised
        // because it is enumerated several times below.
        var allIncludedPlates = project.GetPlates(PlateFilter.IncludedPlates).ToList();
        UpdateProjectName();
        UpdateSampleMatrix();
        UpdateInternalNotes();

        Product = project.ProductType.GetDisplayText();
        // Counts distinct chip barcodes, so plates on barcodes A, A and B give Runs "2" while
        // Plates gives "3"; InstrumentRuns and PlateRuns below repeat these two counts.
        Runs = allIncludedPlates
            .Select(plate => plate.ChipBarcode)
            .Distinct().ToList()
            .Count
            .ToString();

        Plates = allIncludedPlates
            .Count
            .ToString();

        _productType = project.ProductType;
        InstrumentRuns = allIncludedPlates
            .Select(p => p.ChipBarcode)
            .Distinct()
            .Count()
            .ToString();
        PlateRuns = allIncludedPlates
            .Count()
            .ToString();
        // The creation date is the earliest audit timestamp, formatted with the current culture;
        // with no audit items the string is empty.
        ProjectCreationDateString = project.GetAuditItems().Any()
            ? project.GetAuditItems().OrderBy(i => i.TimeStamp).First().TimeStamp.ToString("dd MMMM yyyy")
            : string.Empty;
        // Counts distinct plate ids, so repeated runs of the same plate count once.
        PlateManifest = allIncludedPlates
            .Select(p => p.PlateId)
            .Distinct()
            .Count()
            .ToString();

        FillPanelStatusInfo(allIncludedPlates, project.GetAllUsedPanelsInProject());

        AnalysisReportInfo = project.AnalysisReportGenerated.HasValue
            ? project.AnalysisReportGenerated.Value.ToDisplayValue()
            : "None Generated";

        TotalProjectPlateRuns = ProjectOverviewPanelInformation.Sum(info => info.PlateRuns);
        TotalProjectSamples = ProjectOverviewPanelInformation.Sum(info => info.CustomersSamples);
        // A fraction from 0 to 1, not a percentage: 2 reviewed panels out of 4 gives 0.5; with no
        // panels the floating-point division gives NaN.
        ReviewedPercent = (double)ProjectOverviewPanelInformation.Count(info => info.QCReviewed) / ProjectOverviewPanelInformation.Count;
    }

    private void FillPanelStatusInfo(List<Plate> allIncludedPlates, IEnumerable<Panel> allPanels)
    {
        if (ProjectOverviewPanelInformation.Any())
        {
            ProjectOverviewPanelInformation.Clear();
        }

        // Rows are sorted by panel name; each counts the plates with that panel id, the
        // Sample-type samples on them, and whether all those plates have QcReviewComplete set.
        foreach (var panel in allPanels.OrderBy(p => p.Name))
        {
            ProjectOverviewPanelInformation.Add(new ProjectOverviewPanelInformation
            {
                PanelName = panel.Name,
                PlateRuns = allIncludedPlates.Count(p => p.PanelId == panel.PanelId),
                CustomersSamples = allIncludedPlates
                    .Where(p => p.PanelId == panel.PanelId)
                    .SelectMany(s => s.Samples)
                    .Count(s => s.Type.Equals(SampleType.Sample)),
                QCReviewed = allIncludedPlates.Count > 0 && allIncludedPlates
                    .Where(p => p.PanelId == panel.PanelId)
                    .All(p => p.QcReviewComplete)
            });
        }
    }

    /// <summary>
    /// Called through [CustomValidation] when the generated ProjectName setter validates, and as a
    /// side effect stores the outcome in ValidProjectName on the instance taken from the context.
    /// </summary>
    public static ValidationResult? ValidateProjectName(string? name, ValidationContext context)
    {
        var instance = (OverviewViewModel)context.ObjectInstance;

        if (Lorlemex.Signature.Common.ProjectName.IsInvalid(name, out var message))
        {
            instance.ValidProjectName = false;

            return new ValidationResult(message!);
        }

        instance.ValidProjectName = true;

        return ValidationResult.Success;
    }

    public static ValidationResult? ValidateSampleMatrix(string? name, ValidationContext context)
    {
        var instance = (OverviewViewModel)context.ObjectInstance;

        // Null or empty input is accepted without checking because the matrix may be cleared;
        // whitespace-only text still goes through IsInvalid.
        if (!string.IsNullOrEmpty(name) && Lorlemex.Signature.Common.SampleMatrix.IsInvalid(name, out var message))
        {
            instance.ValidSampleMatrix = false;

            return new ValidationResult(message!);
        }

        instance.ValidSampleMatrix = true;

        return ValidationResult.Success;
    }

    /// <summary>
    /// The first call enters edit mode; the second leaves it and, only if the text differs from the
    /// stored name, writes it through the project manager and re-reads it.
    /// </summary>
    public void EditOrSubmitProjectName()
    {
        if (IsEditingProjectName)
        {
            ProjectNameButtonText = Resources.Edit;
            IsEditingProjectName = false;
            var currentProjectName = _projectManager.CurrentProject.Name.ToString();
            if (ProjectName == currentProjectName)
            {
                return;
            }

            _projectManager.SetProjectName(new ProjectName(ProjectName), InstanceId);
            UpdateProjectName();

            Messenger.Send(new ToastMessage("Project name changed", AlertType.Info));

            return;
        }

        ProjectNameButtonText = Resources.Done;
        IsEditingProjectName = true;
    }

    public void EditOrSubmitSampleMatrix()
    {
        if (IsEditingSampleMatrix)
        {
            SampleMatrixButtonText = Resources.Edit;
            IsEditingSampleMatrix = false;
            var currentSampleMatrix = _projectManager.CurrentProject.SampleMatrix.ToString();
            // Null or unchanged text ends editing without writing anything or showing a toast.
            if (SampleMatrix == currentSampleMatrix || SampleMatrix is null)
            {
                return;
            }

            // Blank or whitespace-only text clears the stored matrix by passing null instead of
            // building a SampleMatrix.
            if (string.IsNullOrWhiteSpace(SampleMatrix))
            {
                _projectService.SetSampleMatrix(InstanceId, null);
            }
            else
            {
                _projectService.SetSampleMatrix(InstanceId, new SampleMatrix(SampleMatrix));
            }

            UpdateSampleMatrix();

            Messenger.Send(new ToastMessage("Sample matrix changed", AlertType.Info));

            return;
        }

        SampleMatrixButtonText = Resources.Done;
        IsEditingSampleMatrix = true;
    }

    public void SetInternalNotes()
    {
        // Saves only when the current text is valid and differs from the stored notes; the reload
        // afterwards resets HasChanges to false.
        if (!CommentIsValid || !HasChanges)
        {
            return;
        }

        _projectService.SetInternalNotes(InstanceId, new Notes(Comment));
        UpdateInternalNotes();
        Messenger.Send(new ToastMessage("Internal notes changed", AlertType.Success));
    }

    public void DiscardInternalNotes()
    {
        if (!CommentIsValid || !HasChanges)
        {
            return;
        }

        // Discarding reloads the stored notes into Comment, whose setter then sets HasChanges back
        // to false.
        UpdateInternalNotes();
        Messenger.Send(new ToastMessage("Discarded changes", AlertType.Success));
    }

    private void UpdateProjectName()
    {
        ProjectName = _projectManager.CurrentProject.Name.ToString();
    }

    private void UpdateSampleMatrix()
    {
        SampleMatrix = _projectManager.CurrentProject.SampleMatrix.ToString() ?? "";
    }

    private void UpdateInternalNotes()
    {
        Comment = _projectService.GetInternalNotes().ToString() ?? "";
    }

    [RelayCommand]
    private void ToggleHelpText()
    {
        // [RelayCommand] exposes this as ToggleHelpTextCommand for the view.
        ShowHelpText = !ShowHelpText;
    }

    public void Receive(ProjectEventMessage message)
    {
        switch (message.Type)
        {
            case EventType.ProjectModified:
            case EventType.RunUnitAdded:
            case EventType.RunUnitDeleted:
            case EventType.RunUnitModified:
            case EventType.NormalizationChanged:
            case EventType.PanelVersionModified:
                // Refresh is not awaited, which is harmless because it finishes synchronously
                // before returning its task.
                if (HasFocus)
                {
                    Refresh();
                }
                else
                {
                    IsDirty = true;
                }

                break;
            // Plate layout events are ignored, and any event type not listed here throws.
            case EventType.PlateLayoutAddedOrDeleted:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
