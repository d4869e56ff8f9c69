/*
 * Keeps the application's top bar in step with the project held by the shared ProjectManager, and
 * carries out the bar's actions for that project. It copies the project name, product type,
 * normalization state, exportability and the selected panel and plate into observable properties.
 * It also saves, imports sample manifests and run data, exports reports, makes anonymized copies
 * and changes normalization. Most actions set the busy indicator with a progress text, pass
 * exceptions to Handle, clear the indicator in a finally block, report through ToastMessage and
 * then call OnProjectAndSelectionChanged with this InstanceId. Incoming context and project
 * messages trigger Refresh, which rebuilds the displayed values from the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Verity.Controls;
using Project = Lorlemex.Signature.Core.Project;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Interface;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class TopBarViewModel : ViewModelBase, IRecipient<ContextChangedMessage>, IRecipient<ProjectEventMessage>
{
    /// <summary>
    /// Exposed as observable properties so the view can bind to the sidebar and busy state
    /// directly.
    /// </summary>
    [ObservableProperty] private SidebarCollapseService _sidebarCollapseService;
    [ObservableProperty] private IsBusyService _isBusyService;

    /// <summary>
    /// These start as null! and are filled by the Refresh call in the constructor.
    /// </summary>
    [ObservableProperty] private string _projectName = null!;
    /// <summary>
    /// Stays empty unless a run unit is selected, and otherwise already includes its leading " - "
    /// separator.
    /// </summary>
    [ObservableProperty] private string _plateDislayName = null!;
    [ObservableProperty] private string _panelDisplayName = null!;
    [ObservableProperty] private string _productDisplayType = null!;
    [ObservableProperty] private bool _isIntensityNormalized;
    [ObservableProperty] private bool _isTarget96;
    [ObservableProperty] private bool _exportable;

    private readonly IProjectService _projectService;
    private readonly IExportService _exportService;
    private readonly IConfirmationService _confirmationService;
    private readonly ProjectManager _projectManager;
    /// <summary>
    /// Snapshot of the manager's selection, taken again on every SetHeaderText call.
    /// </summary>
    private SelectionContext _selectionContext;
    /// <summary>
    /// Computed on each read from the current project's product type; nothing here raises a change
    /// notification for these two names.
    /// </summary>
    public string PlateControlNormalizationName => NormalizationMethod.PlateControlNormalized.ToPanelSpecificName(_projectManager.CurrentProject.ProductType);
    public string IntensityNormalizationName => NormalizationMethod.IntensityNormalized.ToPanelSpecificName(_projectManager.CurrentProject.ProductType);

    public TopBarViewModel(SidebarCollapseService sidebarCollapseService, IProjectService projectService, IsBusyService isBusyService, IExportService exportService, IConfirmationService confirmationService, ProjectManager projectManager)
    {
        _confirmationService = confirmationService;
        _sidebarCollapseService = sidebarCollapseService;
        _projectService = projectService;
        IsBusyService = isBusyService;
        _exportService = exportService;
        _projectManager = projectManager;

        // Starting with focus makes a ContextChangedMessage refresh at once instead of only
        // marking the view model dirty.
        HasFocus = true;
        // Refresh dereferences CurrentProject, so the manager must already hold a project when
        // this view model is constructed.
        Refresh();
    }

    /// <summary>
    /// Runs synchronously and returns a completed task; project fields are set first, then the
    /// selection header.
    /// </summary>
    internal override Task Refresh()
    {
        RefreshInformation();
        SetHeaderText();
        return Task.CompletedTask;
    }

    private void RefreshInformation()
    {
        var project = _projectManager.CurrentProject;
        // Upper-cased for display only; GetProjectName returns the unmodified name.
        ProjectName = project.Name.Value.ToUpperInvariant();
        ProductDisplayType = project.ProductType.GetDisplayText().ToUpperInvariant();
        IsTarget96 = project.ProductType == ProductType.Target96;
        IsIntensityNormalized = project.NormalizationMethod == NormalizationMethod.IntensityNormalized;
        Exportable = _exportService.IsReportExportable(project);
    }

    private void SetHeaderText()
    {
        _selectionContext = _projectManager.SelectionContext;
        // Both names are cleared first so a previous selection's text doesn't remain when the
        // selection becomes None.
        PlateDislayName = PanelDisplayName = string.Empty;

        if (_selectionContext.SelectionType == SelectionType.None)
        {
            return;
        }

        var project = _projectManager.CurrentProject;
        // Every selection type other than None is expected to carry a PanelId; a null value makes
        // .Value throw.
        PanelDisplayName = project.GetSelectedPanel(_selectionContext.PanelId!.Value).Name;

        if (_selectionContext.SelectionType == SelectionType.RunUnit)
        {
            // Only a run unit selection shows a plate, for example plate P1 marked excluded gives
            // " - P1 (Excluded)".
            var plate = project.GetPlateByRunUnitId(_selectionContext.RunUnitId!.Value);
            PlateDislayName = plate.UserExcluded
                                  ? $" - {plate.PlateId.Value} (Excluded)"
                                  : $" - {plate.PlateId.Value}";
        }
    }

    public void ClearCurrentProject()
    {
        _projectManager.ClearCurrentProject();
    }

    /// <summary>
    /// Shows the busy indicator with a checking message while the manager decides whether the
    /// project has changed.
    /// </summary>
    public async Task<bool> IsProjectModifiedAsync()
    {
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.CheckingChanges);

        var isModified = await _projectManager.IsProjectModifiedAsync();

        IsBusyService.UnsetBusy();
        return isModified;
    }

    public string GetProjectName()
    {
        return _projectManager.CurrentProject.Name.Value;
    }

    public Task<ConfirmationResult> GetConfirmationCloseModifiedProject()
    {
        var dialog = BuildDialogHelper.ForCloseModifiedProject();
        return _confirmationService.RequestConfirmationAsync(dialog);
    }

    public Task<ConfirmationResult> GetConfirmationSaveModifiedProject()
    {
        var dialog = BuildDialogHelper.ForSaveModifiedProject();
        return _confirmationService.RequestConfirmationAsync(dialog);
    }

    /// <summary>
    /// Returns true only when the user picks Cancel; any other answer counts as permission to
    /// continue.
    /// </summary>
    public async Task<bool> HasUserRequestedCancellation()
    {
        var dialog = BuildDialogHelper.ForSaveAndExport();
        var result = await _confirmationService.RequestConfirmationAsync(dialog);
        return result == ConfirmationResult.Cancel;
    }

    /// <summary>
    /// Returns false both when the manager reports failure and when saving throws, since the flag
    /// keeps its initial value.
    /// </summary>
    public async Task<bool> SaveProject()
    {
        var saveSuccess = false;
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.ProgressBarSavingProject);

        try
        {
            saveSuccess = await _projectManager.SaveProjectAsync();
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }

        return saveSuccess;
    }

    public async Task ImportSampleManifestAsync(IEnumerable<string> paths)
    {
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.ProgressBarImportingSampleManifest);
        IEnumerable<string>? manifestPaths = null;
        Models.ImportSampleManifestsResult? result = null;
        try
        {
            // Materializes the input once so the emptiness check, the import and the counts below
            // don't enumerate it again.
            manifestPaths = paths as string[] ?? paths.ToArray();
            if (!manifestPaths.Any())
            {
                // Returning here still runs the finally block, and with result still null no
                // project event is raised.
                return;
            }

            result = await _projectService.ImportSampleManifestsAsync(manifestPaths);

            // Each warning becomes its own warning toast, independent of whether errors occurred.
            result.Warnings.ToList().ForEach(w => Messenger.Send(new ToastMessage(w, AlertType.Warning)));

            if (result.Errors.Count > 0)
            {
                // For example three paths with one error give "1 of 3 sample manifest(s) could not
                // be imported:" followed by the errors separated by blank lines.
                Messenger.Send(new ToastMessage($"{result.Errors.Count} of {manifestPaths.Count()} sample manifest(s) could not be imported:\n\n {string.Join("\n\n", result.Errors)}", AlertType.Error));
            }
            else
            {
                Messenger.Send(new ToastMessage($"{manifestPaths.Count()} sample manifest(s) imported.", AlertType.Success));
            }
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }

        // Raised only when at least one manifest imported, e.g. three paths with one error raise
        // it, three with three don't; manifestPaths is always set whenever result is.
        if (result != null && manifestPaths!.Count() > result.Errors.Count)
        {
            _projectManager.OnProjectAndSelectionChanged(EventType.PlateLayoutAddedOrDeleted, InstanceId);
        }
    }

    public async Task ExportDataReportAsync(IStorageFile file, FileType type)
    {
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.ProgressBarExportData);

        try
        {
            var project = _projectManager.CurrentProject;
            // LocalPath turns the storage file's URI into a file system path for the export
            // service.
            await _exportService.ExportDataReportAsync(project, file.Path.LocalPath, type);
        }
        catch (Exception ex)
        {
            ex.Handle();
            return;
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }

        // This runs after the finally block only when the export completed, so the project event
        // and the success toast are sent only on success.
        _projectManager.OnProjectAndSelectionChanged(EventType.ProjectModified, InstanceId);
        var toast = new ToastMessage("Data successfully exported: " + file.Path.LocalPath);
        Messenger.Send(toast);
    }

    public async Task ExportAnalysisReportAsync(IStorageFile file)
    {
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.ProgressBarExportAnalysisReport);

        try
        {
            var project = _projectManager.CurrentProject;
            await _exportService.ExportAnalysisReportAsync(project, file.Path.LocalPath);
        }
        catch (Exception ex)
        {
            ex.Handle();
            return;
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }

        // As with the data export, the event and the toast are skipped when the export failed.
        _projectManager.OnProjectAndSelectionChanged(EventType.ProjectModified, InstanceId);
        var toast = new ToastMessage("Analysis report successfully exported: " + file.Path.LocalPath);
        Messenger.Send(toast);
    }

    public async Task CreateAnonymizedCopy()
    {
        // Re-entry guard: a request made while any busy operation runs is dropped without a
        // message.
        if (IsBusyService.IsBusy) return;
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.ProgressBarCloningProject);

        try
        {
            var project = (Project)_projectManager.CurrentProject;
            // An unsaved project has an empty path, so the user is warned and the finally block
            // clears the busy state.
            if (project.ProjectPath.Equals(string.Empty))
            {
                Messenger.Send(new ToastMessage("Save project before creating anonymous copy.", AlertType.Warning));
                return;
            }
            var path = project.ProjectPath;
            // The toast reports the identifier returned by the manager for the new copy.
            var newGuid = await _projectManager.CreateAnonymizedCopy();

            Messenger.Send(new ToastMessage("Project successfully copied and anonymized: " + newGuid));
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }
    }

    public async Task ImportRunData(IEnumerable<string> paths)
    {
        // The import overlay opens only when loading the preview runs succeeded.
        if (await ImportPreviewRuns(paths))
        {
            Messenger.Send(new ToggleOverlayMessage(OverlayView.ImportRunData));
        }
    }

    private async Task<bool> ImportPreviewRuns(IEnumerable<string> paths)
    {
        try
        {
            IsBusyService.SetBusy(true);
            IsBusyService.SetProgressbarText(Resources.ProgressBarLoadingRunDataFiles);
            // Earlier previews are discarded before loading, so the overlay lists only these
            // files; after a failure the list stays empty.
            _projectManager.CurrentProject.PreviewRuns.Clear();
            await _projectService.ImportPreviewRunsAsync(paths);
            // Returning inside try still runs the finally block, so the busy indicator is cleared
            // on success too.
            return true;
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }

        return false;
    }

    /// <summary>
    /// These three only send messages that switch the main view or toggle an overlay; no other
    /// state changes here.
    /// </summary>
    public void ShowAboutAndLicenceView() => Messenger.Send(new ChangeViewMessage(QcViews.AboutView));
    public void SetPanelVersion() => Messenger.Send(new ToggleOverlayMessage(OverlayView.SetProjectVersion));
    public void AnalysisReportInput() => Messenger.Send(new ToggleOverlayMessage(OverlayView.AnalysisReportInput));

    /// <summary>
    /// The toolkit generates a SidebarCollapsedCommand that the view binds to.
    /// </summary>
    [RelayCommand]
    public void SidebarCollapsed()
    {
        SidebarCollapseService.ToggleSidebarCollapsed();
    }

    /// <summary>
    /// Generates an async ChangeNormalizationCommand taking the chosen method as its parameter.
    /// </summary>
    [RelayCommand]
    async Task ChangeNormalization(NormalizationMethod normalizationMethod)
    {
        IsBusyService.SetBusy(true);
        IsBusyService.SetProgressbarText(Resources.ProgressBarChangingNormalizationMethod);

        try
        {
            var project = _projectManager.CurrentProject;
            // The new method is stored before normalization runs, so it stays set on the project
            // even if NormalizeProject throws.
            project.NormalizationMethod = normalizationMethod;
            // Recalculation runs on the thread pool so the UI thread isn't blocked; it needs the
            // concrete Project type.
            await Task.Run(() => Normalizations.NormalizeProject((Project)project));

            var id = normalizationMethod.ToPanelSpecificName(project.ProductType);
            Messenger.Send(new ToastMessage("Normalization successfully changed to: " + id));
            // Re-reads the project so IsIntensityNormalized reflects the new method.
            RefreshInformation();
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            IsBusyService.UnsetBusy();
        }

        // Sits outside the try block, so the NormalizationChanged event is raised whether or not
        // normalization succeeded.
        _projectManager.OnProjectAndSelectionChanged(EventType.NormalizationChanged, InstanceId);
    }

    /// <summary>
    /// Without focus the refresh is postponed by flagging the view model as dirty.
    /// </summary>
    public void Receive(ContextChangedMessage message)
    {
        if (HasFocus)
        {
            IsDirty = false;
            Refresh();
        }
        else
        {
            IsDirty = true;
        }
    }

    /// <summary>
    /// Events that change names, plates, panel versions or exportability trigger a full Refresh,
    /// while normalization and plate layout events are ignored here.
    /// </summary>
    public void Receive(ProjectEventMessage message)
    {
        switch (message.Type)
        {
            case EventType.RunUnitDeleted:
            case EventType.RunUnitAdded:
            case EventType.RunUnitModified:
            case EventType.PanelVersionModified:
            case EventType.ProjectModified:
                Refresh();
                return;
            case EventType.NormalizationChanged:
            case EventType.PlateLayoutAddedOrDeleted:
                return;
            default:
                // Every EventType must be listed above; any unlisted value throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
