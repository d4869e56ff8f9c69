/*
 * Runs a four-step wizard for starting a project. The constructor clears the project manager's
 * current project, builds the step view models in a fixed order (each holding a reference back to
 * this object) and shows the first. Steps move by their index in that list, and the overlay flag
 * follows overlay toggle messages. Saving places the project in a folder named after the current
 * project, under the chosen path.
 */
namespace Lorlemex.Signature.Desktop.ViewModels;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using global::Lorlemex.Signature.Common.Services.PanelService;
using global::Lorlemex.Signature.Desktop.Infrastructure;
using global::Lorlemex.Signature.Desktop.Messages;
using global::Lorlemex.Signature.Desktop.Services;

public partial class OnBoardingViewModel : ViewModelBase, INavigableView, CommunityToolkit.Mvvm.Messaging.IRecipient<ToggleOverlayMessage>
{
    /// <summary>
    /// Order matters: ShowFileUpload jumps to index 2 and ReloadWelcomeView to index 0, so
    /// reordering or removing steps changes where those calls land.
    /// </summary>
    private readonly System.Collections.Generic.List<ILauncherView> _pages;
    private readonly OnBoardingNewProject_Step1ViewModel _onBoardingStep1;

    private readonly ProjectManager _projectManager;
    private readonly IConfirmationService _confirmationService;

    [ObservableProperty]
    private bool _overlayShown;

    private ILauncherView _currentPage;

    public ILauncherView CurrentPage
    {
        get => _currentPage;
        private set => SetProperty(ref _currentPage, value);
    }


    public OnBoardingViewModel(
        IProjectService projectService,
        IPanelService panelService,
        ProjectManager projectManager,
        IsBusyService isBusyService,
        IConfirmationService confirmationService,
        IExportService exportService)
    {
        _projectManager = projectManager;
        _confirmationService = confirmationService;
        // Runs before the steps are created, so each step is constructed while no project is
        // current.
        _projectManager.ClearCurrentProject();

        this._pages = new List<ILauncherView>()
        {
            new OnBoardingNewProject_Step1ViewModel(this,panelService, _projectManager),
            new OnBoardingSelectPanelData_Step2ViewModel(this, projectService, _projectManager, panelService),
            new OnBoardingImportFiles_Step3ViewModel(this, projectService, _projectManager,confirmationService,isBusyService, exportService),
            new OnBoardingAnnotate_Step4ViewModel(this, projectService, _projectManager,panelService),
        };

        this.CurrentPage = this._pages[0];
    }


    [RelayCommand]
    public void NavigateNext()
    {
        // On the last step, IndexOf gives 3 and this gives 4, which is not below the count of 4,
        // so the page stays put.
        var currentIndex = this._pages.IndexOf(this.CurrentPage) + 1;
        if (currentIndex < this._pages.Count)
        {
            this.CurrentPage = this._pages[currentIndex];
        }
    }

    [RelayCommand]
    public void NavigatePrevious()
    {
        // On the first step, IndexOf gives 0 and this gives -1, so nothing changes.
        var currentIndex = this._pages.IndexOf(this.CurrentPage) - 1;
        if (currentIndex >= 0)
        {
            this.CurrentPage = this._pages[currentIndex];
        }
    }

    /// <summary>
    /// Leaves the current step and goes back to the one before it.
    /// </summary>
    public void Remove() => NavigatePrevious();

    /// <summary>
    /// Goes back to the first step of the wizard.
    /// </summary>
    public void ReloadWelcomeView() => this.CurrentPage = this._pages[0];

    /// <summary>
    /// Goes to the step where run data files and sample manifests are added.
    /// </summary>
    public void ShowFileUpload() => this.CurrentPage = this._pages[2];

    public void Receive(ToggleOverlayMessage message)
    {
        // Any overlay other than None marks the overlay as shown.
        this.OverlayShown = message.OverlayView != OverlayView.None;
    }

    public async Task<bool> OverwriteExistingProject(string filePath)
    {
        // This uses the same folder rule as SaveProjectAsync, and CurrentProject must already be
        // set because its Name is read here.
        var projectFolder = Path.Join(filePath, _projectManager.CurrentProject.Name.Value);
        if (Directory.Exists(projectFolder))
        {
            var overwriteConfirmation =
                await _confirmationService.RequestConfirmationAsync(BuildDialogHelper.ForOverwrite());

            // Only SaveAndOverwrite counts as consent, and any other answer returns false. When no
            // folder exists yet, true is returned without asking.
            return overwriteConfirmation == Models.ConfirmationResult.SaveAndOverwrite;
        }

        return true;
    }

    public async Task<bool> SaveProjectAsync(string filePath)
    {
        var projectFolder = Path.Join(filePath, _projectManager.CurrentProject.Name.Value);
        var saved = await _projectManager.SaveProjectAsync(projectFolder);
        return saved;
    }
}
