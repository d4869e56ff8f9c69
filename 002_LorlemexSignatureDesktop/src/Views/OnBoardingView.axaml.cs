using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls;
using Path = System.IO.Path;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.Views;

/// <summary>
///     Interaction logic for OnBoardingView, responsible for managing the onboarding process and project setup.
/// </summary>
public partial class OnBoardingView : BaseWindow
{
    private readonly ProjectManager _projectManager;
    private readonly IConfirmationService _confirmationService;
    private bool _shouldClose;

    /// <summary>
    ///     Initializes a new instance of the <see cref="OnBoardingView" /> class.
    ///     Sets up event handlers and initializes project management.
    /// </summary>
    /// <param name="projectManager">The project manager responsible for managing the current project lifecycle.</param>
    /// <param name="confirmationService">The confirmation service used to handle user confirmations during exit.</param>
    public OnBoardingView(ProjectManager projectManager, IConfirmationService confirmationService)
    {
        InitializeComponent();
        _projectManager = projectManager;
        _confirmationService = confirmationService;
        DataContext = App.GetService<OnBoardingViewModel>();
        Closing += OnClosing;
    }

    private async void OnClosing(object? sender, WindowClosingEventArgs e)
    {
        // Set once the user has agreed to close, so the second Closing raised by Close() passes
        // straight through instead of prompting again.
        if (_shouldClose)
            return;

        // Cancel first, because the close decision needs awaited dialogs; the window only closes
        // later through the Close call below, which re-enters this handler with _shouldClose set.
        e.Cancel = true;

        // Nothing to lose: no project yet, or the current one is unchanged, so the window closes
        // without any dialog.
        if (!IsProjectCreated() || !IsProjectModified())
        {
            _shouldClose = true;
        }
        else if (IsProjectModified() && HasSelectedPanel())
        {
            _shouldClose = await HandleSaveWithoutRunDataAsync();
        }
        else if (IsProjectModified())
        {
            _shouldClose = await HandleCloseApplicationAsync();
        }

        // Close() is only called once the user has confirmed; a cancelled dialog leaves the window
        // open with _shouldClose still false. It is posted, so the dialog has finished closing
        // first; an unfinished dialog would cancel the application shutdown this close starts.
        if (_shouldClose)
            Avalonia.Threading.Dispatcher.UIThread.Post(Close);
    }

    private async Task<bool> HandleSaveWithoutRunDataAsync()
    {
        var result = await _confirmationService.RequestConfirmationAsync(
            BuildDialogHelper.ForOnBoardingExitSaveWithoutRunData());

        switch (result)
        {
            case ConfirmationResult.Cancel:
                return false;

            case ConfirmationResult.ExitWithoutSave:
                // Do not proceed with save and close the application.
                return true;

            // The window resolves its own top level so the directory check can call back into
            // OverwriteExistingProject when a project already exists at the chosen path.
            case ConfirmationResult.SaveWithoutRunData:
                var view = (OnBoardingView?)TopLevel.GetTopLevel(this);
                var projectPath = await TopLevel.GetTopLevel(view)
                    .ValidateProjectDirectory(view.OverwriteExistingProject);
                // An empty path means no usable directory was chosen; the save is skipped and the
                // window stays open.
                if (projectPath == "")
                    return false;

                return await SaveProjectAsync(projectPath);

            // Any result not listed here keeps the window open.
            default:
                return false;
        }
    }

    private async Task<bool> HandleCloseApplicationAsync()
    {
        var result =
            await _confirmationService.RequestConfirmationAsync(BuildDialogHelper.ForOnboardingExitCloseApplication());
        // Only an explicit CloseApplication answer allows the window to close; every other result
        // keeps it open.
        return result == ConfirmationResult.CloseApplication;
    }

    private bool HasSelectedPanel()
    {
        // Assumes CurrentProject is not null; OnClosing only reaches this after IsProjectCreated
        // has returned true.
        return _projectManager.CurrentProject.GetAllSelectedPanels().Count > 0;
    }

    private bool IsProjectModified()
    {
        return _projectManager.CurrentProject?.IsModified == true;
    }

    /// <summary>
    ///     Determines if a project has been created within the current instance of the <see cref="OnBoardingView" />.
    /// </summary>
    /// <returns>
    ///     A boolean value indicating whether a project has been successfully created within the current instance.
    /// </returns>
    public bool IsProjectCreated()
    {
        return _projectManager.CurrentProject != null;
    }

    /// <summary>
    ///     Navigates back to the welcome window and optionally displays a toast message.
    /// </summary>
    /// <param name="message">An optional message to display in a toast notification.</param>
    public void GoToWelcomeWindow(ToastMessage? message = null)
    {
        // The project is cleared before the launcher is opened, so the welcome window starts with
        // no current project.
        _projectManager.ClearCurrentProject();
        LaunchNewLauncher(null);

        // The toast is sent after the new window is launched, so a Toaster in that window can
        // receive it.
        if (message != null)
            WeakReferenceMessenger.Default.Send(message);
    }

    /// <summary>
    ///     Navigates to the main application window and optionally displays a toast message.
    /// </summary>
    /// <param name="message">An optional message to display in a toast notification.</param>
    public void GoToMainWindow(ToastMessage? message = null)
    {
        // Onboarding state is reset before the main window opens; with no current project this
        // step is skipped.
        _projectManager.CurrentProject?.OnBoarding.ResetState();
        this.LaunchNewWindow<MainWindow>();

        if (message != null)
            WeakReferenceMessenger.Default.Send(message);
    }

    /// <summary>
    ///     Asynchronously determines if the product type change process has been canceled by the user.
    /// </summary>
    /// <returns>
    ///     A task result of the product type change process being canceled by the user.
    /// </returns>
    public async Task<bool> IsProductTypeChangeCancellationRequested()
    {
        var result =
            await _confirmationService.RequestConfirmationAsync(BuildDialogHelper.ForOnBoardingProductTypeChange());
        // Only an explicit Cancel counts as cancelling; any other dialog result lets the product
        // type change go ahead.
        return result == ConfirmationResult.Cancel;
    }

    /// <summary>
    ///     Asynchronously determines if the user has requested to cancel the discarding of a project.
    /// </summary>
    /// <returns>Returns true if the user has requested to cancel the discarding of a project; otherwise, false</returns>
    public async Task<bool> IsDiscardProjectCancellationRequested()
    {
        var result =
            await _confirmationService.RequestConfirmationAsync(BuildDialogHelper.ForOnBoardingDiscardProject());
        return result == ConfirmationResult.Cancel;
    }

    /// <summary>
    /// Asynchronously asks the user if they want to overwrite an existing project in the provided project path.
    /// </summary>
    /// <param name="projectPath">The path where the asking project exists</param>
    /// <returns>A task of whether the user choose to overwrite the existing project or not.</returns>
    public async Task<bool> OverwriteExistingProject(string projectPath)
    {
        // Every delegating call here needs OnBoardingViewModel as DataContext and throws
        // InvalidOperationException without it.
        return await (DataContext as OnBoardingViewModel ?? throw new InvalidOperationException())
            .OverwriteExistingProject(projectPath);
    }

    /// <summary>
    /// Asynchronously saves the project to a specified path in the file system.
    /// </summary>
    /// <param name="projectPath">The path where the project should be saved.</param>
    /// <returns>A task of whether that save was successful.</returns>
    public async Task<bool> SaveProjectAsync(string projectPath)
    {
        return await (DataContext as OnBoardingViewModel ?? throw new InvalidOperationException())
            .SaveProjectAsync(projectPath);
    }

    /// <summary>
    /// Determines whether the specified project directory is valid by checking if an existing project exists at the provided path and prompting to overwrite.
    /// </summary>
    /// <param name="projectPath">The path of the project directory to validate.</param>
    /// <returns>A task that represents the asynchronous operation. The task result indicates whether the project directory is valid.</returns>
    public async Task<bool> IsProjectDirectoryValidAsync(string projectPath)
    {
        // Checks the folder named after the project inside the chosen directory, not the directory
        // itself; for example "C:\Data" and a project named "Run1" give "C:\Data\Run1".
        var fullPath = Path.Join(projectPath, _projectManager.CurrentProject.Name.Value);
        return await OverwriteExistingProject(fullPath);
    }

}
