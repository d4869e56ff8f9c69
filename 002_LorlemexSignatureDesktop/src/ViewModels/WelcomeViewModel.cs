/*
 * Backs the launcher screen, listing recently opened projects and starting project loading or
 * migration. Navigation to the next step or to the panel data upload view goes through the parent
 * INavigableView. Load and migration both raise the busy indicator with a progress text and return
 * true on success. On failure they pass the exception to Handle and return false. The confirmation
 * methods show a dialog from BuildDialogHelper and return true only for the matching confirming
 * result.
 */
using System.Collections.ObjectModel;
using System.IO;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Storage;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class WelcomeViewModel : ViewModelBase, ILauncherView, IRecipient<ToggleOverlayMessage>
{
    public ObservableCollection<Mru> PreviousOpenedProjects { get; } = new();

    private readonly INavigableView _parent;
    private readonly ApplicationService _applicationService;
    private readonly IsBusyService _isBusyService;
    private readonly IConfirmationService _confirmationService;
    private readonly ProjectManager _projectManager;

    public void Receive(ToggleOverlayMessage message)
    {
        OverlayShown = message.OverlayView != OverlayView.None;
    }

    public WelcomeViewModel(INavigableView parent, IPanelService panelService, ApplicationService applicationService, IsBusyService isBusyService, IConfirmationService confirmationService, ProjectManager projectManager)
    {
        _parent = parent;
        _applicationService = applicationService;
        _isBusyService = isBusyService;
        _confirmationService = confirmationService;
        _projectManager = projectManager;
        // Computed once at construction: true when the panel service reports at least one product
        // type, so zero types gives false.
        AnyPanelDataFilesAvailable = panelService.GetAvailableProductTypes().Count > 0;
        LoadPreviousOpenedProjects();
    }

    /// <summary>
    /// Awaits nothing, so it runs to completion inside the constructor. It copies the service's
    /// recent-project list into the observable collection in the order returned.
    /// </summary>
    private async void LoadPreviousOpenedProjects()
    {
        var r = _applicationService.GetMostRecentProjects();
        foreach (var mru in r)
        {
            PreviousOpenedProjects.Add(mru);
        }
    }

    [RelayCommand]
    public void Next()
    {
        _parent.NavigateNext();
    }

    /// <summary>
    /// Busy is set before the try, so the finally clears it whether LoadProject completes or
    /// throws. Exceptions are not rethrown; callers only see false.
    /// </summary>
    public async Task<bool> OpenExistingProject(string path)
    {
        _isBusyService.SetBusy(true);
        _isBusyService.SetProgressbarText(Resources.ProgressBarLoadingProject);
        try
        {
            await _projectManager.LoadProject(path);
            return true;
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            _isBusyService.UnsetBusy();
        }

        return false;
    }

    [ObservableProperty]
    private bool _anyPanelDataFilesAvailable;

    [ObservableProperty]
    private bool _overlayShown;

    /// <summary>
    /// Follows the same busy, handle and return-false pattern as OpenExistingProject. Both paths go
    /// to ProjectManager unchanged.
    /// </summary>
    public async Task<bool> MigrateProject(string sourceAbsolutePath, string targetDirName)
    {
        _isBusyService.SetBusy(true);
        _isBusyService.SetProgressbarText(Resources.ProgressBarMigratingProject);
        try
        {
            await _projectManager.MigrateProject(sourceAbsolutePath, targetDirName);
            return true;
        }
        catch (Exception ex)
        {
            ex.Handle();
        }
        finally
        {
            _isBusyService.UnsetBusy();
        }

        return false;
    }

    /// <summary>
    /// Rather than removing one item, it clears the collection and refills it from the service. The
    /// list then matches whatever the service holds after removal, including its order.
    /// </summary>
    public void RemoveRecentProject(string path)
    {
        _applicationService.RemoveFromMostRecentProjects(path);
        PreviousOpenedProjects.Clear();
        var r = _applicationService.GetMostRecentProjects();
        foreach (var mru in r)
        {
            PreviousOpenedProjects.Add(mru);
        }
    }

    /// <summary>
    /// All three checks must pass. A folder containing the project file but no hash file still
    /// gives false, and both file paths are derived from the folder by FileOperations.
    /// </summary>
    public static bool IsValidProjectFolder(string path)
    {
        return Directory.Exists(path) && File.Exists(FileOperations.ProjectFile(path)) && File.Exists(FileOperations.HashFile(path));
    }

    [RelayCommand]
    public void ShowPanelDataFilesView()
    {
        _parent.ShowFileUpload();
    }

    /// <summary>
    /// Any dialog result other than ConfirmationResult.Migrate, including a dismissed dialog,
    /// yields false.
    /// </summary>
    public async Task<bool> ConfirmMigrateAsync(Window owner)
    {
        var result = await _confirmationService.RequestConfirmationAsync(
            BuildDialogHelper.ForMigrate(),
            owner);

        return result == ConfirmationResult.Migrate;
    }

    public async Task<bool> ConfirmOverwriteAsync(Window owner)
    {
        var result = await _confirmationService.RequestConfirmationAsync(
            BuildDialogHelper.ForOverwrite(),
            owner);

        return result == ConfirmationResult.SaveAndOverwrite;
    }

    /// <summary>
    /// The path goes into the dialog text, and true is returned only for
    /// ConfirmationResult.RemoveRecentProject. Removing the entry is left to RemoveRecentProject.
    /// </summary>
    public async Task<bool> ConfirmRemoveRecentProjectAsync(Window owner, string path)
    {
        var result = await _confirmationService.RequestConfirmationAsync(
            BuildDialogHelper.ForRemoveRecentProject(path),
            owner);

        return result == ConfirmationResult.RemoveRecentProject;
    }
}
