/*
 * View model for an overlay that edits an analysis report's contact names, emails and comment,
 * saves them into the current project, and can then export the report to a file. The constructor
 * loads the stored report information and flags the project's product type. Each validated
 * property's custom validator calls back into RevalidateFields, which records that field's
 * validity and recomputes FieldsAreValid and Exportable. Both save paths set the busy state first,
 * send exceptions to Handle, clear the busy state and close the overlay.
 */
using System.ComponentModel.DataAnnotations;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Common;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class AnalysisReportInputOverlayViewModel : OverlayViewModelBase, IOverlayView
{
    private readonly IProjectService _projectService;
    private readonly ProjectManager _projectManager;
    private readonly IExportService _exportService;
    private readonly IsBusyService _isBusyService;
    /// <summary>
    /// Read once in the constructor and not refreshed afterwards.
    /// </summary>
    public readonly string ProjectName;
    
    /// <summary>
    /// Only the flag matching the project's product type is set true, by SetProductType; the other
    /// three stay false.
    /// </summary>
    [ObservableProperty] 
    private bool _isFlex;

    [ObservableProperty] 
    private bool _isFocus;
    
    [ObservableProperty] 
    private bool _isTarget48;
    
    [ObservableProperty] 
    private bool _isTarget96;

    /// <summary>
    /// NotifyDataErrorInfo makes the generated setter run the CustomValidation method on each
    /// assignment. ValidateName is shared by all three name fields.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateName))]
    private string? _customerName;
    
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateEmail))]
    private string? _customerEmail;
    
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateName))]
    private string? _analysisLabName;
    
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateEmail))]
    private string? _analysisLabEmail;
    
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateName))]
    private string? _businessDevelopmentName;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateEmail))]
    private string? _businessDevelopmentEmail;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [CustomValidation(typeof(AnalysisReportInputOverlayViewModel), nameof(ValidateComment))]
    private string? _reportComment;

    /// <summary>
    /// These start true because the constructor writes the backing fields directly, which skips the
    /// generated setters and so skips validation. A loaded value that would fail counts as valid
    /// until the user edits that field.
    /// </summary>
    private bool _customerNameValid = true;
    private bool _customerEmailValid = true;
    private bool _analysisLabNameValid = true;
    private bool _analysisLabEmailValid = true;
    private bool _businessDevelopmentNameValid = true;
    private bool _businessDevelopmentEmailValid = true; 
    private bool _reportCommentValid = true;
    
    /// <summary>
    /// True only when all seven per-field flags are true; recomputed in RevalidateFields.
    /// </summary>
    [ObservableProperty] 
    private bool _fieldsAreValid = true;
    
    /// <summary>
    /// Requires both valid fields and a positive answer from the export service for the current
    /// project.
    /// </summary>
    [ObservableProperty] 
    private bool _exportable;

    public AnalysisReportInputOverlayViewModel(IProjectService projectService,
        ProjectManager projectManager,
        IsBusyService isBusyService,
        IExportService exportService)
    {
        _projectService = projectService;
        _projectManager = projectManager;
        _exportService = exportService;
        _isBusyService = isBusyService;

        // The null-forgiving operator assumes the current project always has a name.
        ProjectName = _projectManager.CurrentProject.Name!.Value;
        AnalysisReportInformation arInfo = _projectService.GetAnalysisReportInformation();

        // The `?? ""` fallback turns a null string from ToString into an empty string so the field
        // starts empty rather than null.
        _customerName = arInfo.CustomerName.ToString() ?? "";
        _customerEmail = arInfo.CustomerEmail.ToString() ?? "";
        _businessDevelopmentName = arInfo.BusinessDevelopmentManagerName.ToString() ?? "";
        _businessDevelopmentEmail = arInfo.BusinessDevelopmentManagerEmail.ToString() ?? "";
        _analysisLabName = arInfo.AnalysisLabName.ToString() ?? "";
        _analysisLabEmail = arInfo.AnalysisLabEmail.ToString() ?? "";
        _reportComment = arInfo.ReportComment.ToString() ?? "";
        
        // An unknown product type throws here and aborts construction of the view model.
        SetProductType(_projectManager.CurrentProject.ProductType);

        // At this point FieldsAreValid is still its initial true, so this reduces to the export
        // service's answer.
        Exportable = FieldsAreValid && _exportService.IsReportExportable(_projectManager.CurrentProject);
    }

    /// <summary>
    /// A switch expression needs each arm to yield a value, so the assignment result (true) is
    /// returned; the constructor ignores it.
    /// </summary>
    private bool SetProductType(ProductType type)
    {
        return type switch
        {
            ProductType.Flex => IsFlex = true,
            ProductType.Focus => IsFocus = true,
            ProductType.Target48 => IsTarget48 = true,
            ProductType.Target96 => IsTarget96 = true,
            _ => throw new ArgumentOutOfRangeException(nameof(type))
        };
    }
    
    /// <summary>
    /// memberName comes from the ValidationContext and is matched against property names; a name
    /// matching none of them changes no flag but still triggers the recomputation below.
    /// </summary>
    private void RevalidateFields(string? memberName, bool valid)
    {
        if (memberName == nameof(CustomerName))
        {
            _customerNameValid = valid;
        }

        if (memberName == nameof(CustomerEmail))
        {
            _customerEmailValid = valid;
        }
        
        if (memberName == nameof(AnalysisLabName))
        {
            _analysisLabNameValid = valid;
        }

        if (memberName == nameof(AnalysisLabEmail))
        {
            _analysisLabEmailValid = valid;
        }

        if (memberName == nameof(BusinessDevelopmentName))
        {
            _businessDevelopmentNameValid = valid;
        }
        
        if (memberName == nameof(BusinessDevelopmentEmail))
        {
            _businessDevelopmentEmailValid = valid;
        }

        if (memberName == nameof(ReportComment))
        {
            _reportCommentValid = valid;
        }

        // Example: an invalid CustomerEmail sets _customerEmailValid to false, so FieldsAreValid
        // becomes false and Exportable becomes false whatever the export service says.
        FieldsAreValid = _customerNameValid &&
                         _customerEmailValid &&
                         _analysisLabNameValid &&
                         _analysisLabEmailValid &&
                         _businessDevelopmentNameValid &&
                         _businessDevelopmentEmailValid &&
                         _reportCommentValid;
        
        // The export service is asked again on every validation, so Exportable follows the
        // project's state as well as the fields.
        Exportable = FieldsAreValid && _exportService.IsReportExportable(_projectManager.CurrentProject);
    }

    /// <summary>
    /// Blank or whitespace-only names pass; only non-blank input goes to Name.IsInvalid. Besides
    /// returning a result, the validator updates the view model's validity flags through
    /// RevalidateFields. The cast assumes the validated object is this view model.
    /// </summary>
    public static ValidationResult? ValidateName(string? name, ValidationContext context)
    {
        var viewModel = (AnalysisReportInputOverlayViewModel)context.ObjectInstance;

        if (!string.IsNullOrWhiteSpace(name) && Name.IsInvalid(name!, out string errorMessage))
        {
            viewModel.RevalidateFields(context.MemberName, false);
            return new ValidationResult(errorMessage);
        }
        
        viewModel.RevalidateFields(context.MemberName, true);
        return ValidationResult.Success;
    }
    
    /// <summary>
    /// Same pattern as ValidateName, with the check done by Email.IsInvalid; an empty email is
    /// accepted.
    /// </summary>
    public static ValidationResult? ValidateEmail(string? email, ValidationContext context)
    {
        var viewModel = (AnalysisReportInputOverlayViewModel)context.ObjectInstance;

        if (!string.IsNullOrWhiteSpace(email) && Lorlemex.Signature.Common.Email.IsInvalid(email!, out string errorMessage))
        {
            viewModel.RevalidateFields(context.MemberName, false);
            return new ValidationResult(errorMessage);
        }
        
        viewModel.RevalidateFields(context.MemberName, true);
        return ValidationResult.Success;
    }
    
    /// <summary>
    /// Same pattern as the other validators, using Notes.IsInvalid for the comment text.
    /// </summary>
    public static ValidationResult? ValidateComment(string? reportComment, ValidationContext context)
    {
        var viewModel = (AnalysisReportInputOverlayViewModel)context.ObjectInstance;

        if (!string.IsNullOrWhiteSpace(reportComment) && Notes.IsInvalid(reportComment!, out string errorMessage))
        {
            viewModel._reportCommentValid = false;
            viewModel.RevalidateFields(context.MemberName, false);
            return new ValidationResult(errorMessage);
        }
        
        viewModel.RevalidateFields(context.MemberName, true);
        return ValidationResult.Success;
    }

    /// <summary>
    /// The overlay closes even when saving throws, because the exception is handled and the finally
    /// block has already cleared the busy state.
    /// </summary>
    public async Task SaveWithoutExport()
    {
        _isBusyService.SetBusy(true);

        try
        {
            await SaveToProject();
        }
        catch (Exception e)
        {
            e.Handle();
        }
        finally
        {
            _isBusyService.UnsetBusy();
        }
        
        CloseOverlay();
    }

    /// <summary>
    /// Does not set or clear the busy state itself, only the progress text, so callers must wrap
    /// it. Exceptions are handled here and are not passed to the caller.
    /// </summary>
    private async Task SaveToProject()
    {
        _isBusyService.SetProgressbarText(Resources.ProgressBarSavingProject);

        bool success = false;
        
        try
        {
            // Blank or whitespace-only fields are stored as null rather than as empty values.
            _projectService.SetAnalysisReportInformation(new AnalysisReportInformation()
            {
                CustomerName = !string.IsNullOrWhiteSpace(CustomerName) ? new(CustomerName) : null,
                CustomerEmail = !string.IsNullOrWhiteSpace(CustomerEmail) ? new(CustomerEmail) : null,
                BusinessDevelopmentManagerName = !string.IsNullOrWhiteSpace(BusinessDevelopmentName) ? new(BusinessDevelopmentName) : null,
                BusinessDevelopmentManagerEmail = !string.IsNullOrWhiteSpace(BusinessDevelopmentEmail) ? new(BusinessDevelopmentEmail) : null,
                AnalysisLabName = !string.IsNullOrWhiteSpace(AnalysisLabName) ? new(AnalysisLabName) : null,
                AnalysisLabEmail = !string.IsNullOrWhiteSpace(AnalysisLabEmail) ? new(AnalysisLabEmail) : null,
                ReportComment = !string.IsNullOrWhiteSpace(ReportComment) ? new(ReportComment) : null
            });
            
            // The success toast below depends on this returning true; an exception leaves success
            // false and no toast is shown.
            success = await _projectManager.SaveProjectAsync(null);
        }
        catch (Exception e)
        {
            e.Handle();
        }

        if (success)
        {
            Messenger.Send(new ToastMessage("Project successfully saved.", AlertType.Success));
        }
    }

    /// <summary>
    /// The export still runs if saving failed, because SaveToProject handles its own exceptions and
    /// gives the caller no result.
    /// </summary>
    public async Task SaveAndExportAnalysisReportAsync(IStorageFile file)
    {
        _isBusyService.SetBusy(true);

        await SaveToProject();

        _isBusyService.SetProgressbarText(Assets.Resources.ProgressBarExportAnalysisReport);

        bool exported = false;

        try
        {
            // The report is written to the local file-system path of the file the user picked.
            await _exportService.ExportAnalysisReportAsync(_projectManager.CurrentProject, file.Path.LocalPath);
            exported = true;
        }
        catch (Exception e)
        {
            e.Handle();
        }
        finally
        {
            // Clears the busy state set at the start of this method, after both the save and the
            // export.
            _isBusyService.UnsetBusy();
        }
        
        // Raised with a fresh Guid after export so listeners treat the project as modified. This
        // runs even when the export threw and was handled; the success toast only follows a
        // completed export.
        _projectManager.OnProjectAndSelectionChanged(EventType.ProjectModified, Guid.NewGuid(), null);
        if (exported)
        {
            // The toast shows the full local path of the exported file.
            Messenger.Send(new ToastMessage("Analysis report exported: " + file.Path.LocalPath, AlertType.Success));
        }
        
        CloseOverlay();
    }
    
    /// <summary>
    /// Closes without writing anything to the project; the edits in this overlay are not saved.
    /// </summary>
    public void Cancel()
    {
        CloseOverlay();
    }
}
