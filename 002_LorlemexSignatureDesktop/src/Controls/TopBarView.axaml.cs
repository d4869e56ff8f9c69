using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;

namespace Lorlemex.Signature.Desktop.Controls;

/// <summary>
/// Top bar of the main window: the project header and the project menu. MainWindow registers the
/// hot keys of the New/Open/Save/Close/Quit menu items as window key bindings.
/// </summary>
public partial class TopBarView : MainViewComponent
{
    public TopBarView()
    {
        // Set before InitializeComponent so the header bindings resolve against this view model
        // when loading.
        DataContext = App.GetService<TopBarViewModel>();
        InitializeComponent();
    }

    private MainWindow MainWindow => (MainWindow)TopLevel.GetTopLevel(this)!;

    /// <summary>
    /// The menu commands below are bound through #root, so they must stay public.
    /// </summary>
    public async Task NewProject()
    {
        if (await ReleaseProjectAsync(vm => vm.GetConfirmationCloseModifiedProject()))
            MainWindow.LaunchNewLauncher(false);
    }

    /// <summary>
    /// The launcher opens the project picker as soon as its welcome page loads.
    /// </summary>
    public async Task OpenProject()
    {
        if (!await ReleaseProjectAsync(vm => vm.GetConfirmationSaveModifiedProject()))
            return;

        AppState.OpenProjectPickerOnStart = true;
        MainWindow.LaunchNewLauncher(true);
    }

    public Task SaveProject() => GetDataContext<TopBarViewModel>().SaveProject();

    public async Task CloseProject()
    {
        if (await ReleaseProjectAsync(vm => vm.GetConfirmationCloseModifiedProject()))
            MainWindow.LaunchNewLauncher(true);
    }

    /// <summary>
    /// Closing the window asks about unsaved changes (TrackableWindow).
    /// </summary>
    public void Quit() => MainWindow.Close();

    public async Task ImportRunData()
    {
        var files = await TopLevel.GetTopLevel(this)!.SelectRunDataFilesAsync(true);
        if (!files.Any()) return;

        await GetDataContext<TopBarViewModel>().ImportRunData(files.Select(f => f.Path.LocalPath));
    }

    public async Task ImportSampleManifests()
    {
        var files = await TopLevel.GetTopLevel(this)!.SelectManifestFileAsync();

        await GetDataContext<TopBarViewModel>().ImportSampleManifestAsync(files.Select(f => f.Path.LocalPath));
    }

    /// <summary>
    /// The export also saves the project, so unsaved changes are confirmed and saved first. The parameter is
    /// an object because a method bound as a command may take only an object parameter.
    /// </summary>
    public async Task ExportDataReport(object parameter)
    {
        var fileType = (FileType)parameter;
        var viewModel = GetDataContext<TopBarViewModel>();
        if (await viewModel.IsProjectModifiedAsync() && (await viewModel.HasUserRequestedCancellation() || !await viewModel.SaveProject()))
            return;

        var file = await TopLevel.GetTopLevel(this)!.SelectReportFileAsync(fileType, viewModel.GetProjectName());
        // A null file means the picker was cancelled.
        if (file is null) return;

        await viewModel.ExportDataReportAsync(file, fileType);
    }

    /// <summary>
    /// Saves or discards unsaved changes as the user chooses and clears the current project. False
    /// when the user cancels or the save fails, and the project stays open.
    /// </summary>
    private async Task<bool> ReleaseProjectAsync(Func<TopBarViewModel, Task<ConfirmationResult>> confirm)
    {
        var viewModel = GetDataContext<TopBarViewModel>();
        if (await viewModel.IsProjectModifiedAsync())
        {
            var result = await confirm(viewModel);
            if (result is ConfirmationResult.Save or ConfirmationResult.SaveAndClose)
            {
                if (!await viewModel.SaveProject()) return false;
            }
            else if (result is not (ConfirmationResult.ExitWithoutSave or ConfirmationResult.CloseWithoutSaving))
            {
                return false;
            }
        }

        viewModel.ClearCurrentProject();
        return true;
    }
}
