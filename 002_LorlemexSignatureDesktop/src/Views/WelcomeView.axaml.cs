/*
 * Code-behind for the welcome screen, letting the user start the project wizard, pick a project
 * file, or reopen a recent project. Prompts and project work go through the WelcomeViewModel taken
 * from the DataContext. A successful open hands control to the hosting LauncherView, which
 * launches the main window. A file with a migration extension is migrated into a new folder, while
 * any other file must sit in a valid project folder before it is opened.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.Views;

public partial class WelcomeView : ViewBase
{
    public WelcomeView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        var topLevel = TopLevel.GetTopLevel(this);
        // The flag is cleared before the picker opens, so a later load of this view does not show
        // the picker again.
        if (topLevel != null && AppState.OpenProjectPickerOnStart)
        {
            AppState.OpenProjectPickerOnStart = false;
            OpenFilePicker(topLevel, e);
        }

    }

    /// <summary>
    /// Does nothing when the top level is missing or is not a LauncherView.
    /// </summary>
    private static void LaunchMainWindow(TopLevel? topLevel)
    {
        if (topLevel != null)
        {
            (topLevel as LauncherView)?.LaunchNewMainWindow();
        }
    }

    public async void LaunchWizard(object? sender, RoutedEventArgs args)
    {
        TopLevel? topLevel = TopLevel.GetTopLevel(this);
        if (topLevel != null)
        {
            (topLevel as LauncherView)?.LaunchWizard();
        }

    }

    public async void OpenFilePicker(object? sender, RoutedEventArgs args)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        var files = await topLevel.SelectProjectFile();
        // A cancelled picker returns no files, and nothing happens.
        if (!files.Any())
        {
            return;
        }

        var projectFile = files[0].Path.LocalPath;
        var viewModel = this.GetDataContext<WelcomeViewModel>();

        if (projectFile.HasMigrationExtension())
        {
            if (!await viewModel.ConfirmMigrateAsync((LauncherView)topLevel))
            {
                return;
            }
            
            var selectedFolders = await TopLevel.GetTopLevel(this).SelectMigrateProjectTarget();
            if (!selectedFolders.Any())
            {
                return;
            }
            var targetParentFolder = selectedFolders[0].Path.LocalPath;
            // The new folder is named after the file name without its extension, made safe by
            // MakeSafeProjectName, and joined under the chosen parent folder.
            var projectFolderName = ProjectName.MakeSafeProjectName(System.IO.Path.GetFileNameWithoutExtension(projectFile));
            string targetProjectDirectory = System.IO.Path.Join(targetParentFolder, projectFolderName);

            // An existing target directory needs a second confirmation, and declining it stops the
            // migration before any work is done.
            if (System.IO.Directory.Exists(targetProjectDirectory))
            {
                if (!await viewModel.ConfirmOverwriteAsync((LauncherView)topLevel))
                {
                    return;
                }
            }

            bool success = await viewModel.MigrateProject(projectFile, targetProjectDirectory);

            if (success)
            {
                // The main window is launched before the success toast is sent, and a failed
                // migration shows nothing from this method.
                LaunchMainWindow(topLevel);
                WeakReferenceMessenger.Default.Send(new ToastMessage($"Project successfully migrated: {targetProjectDirectory}", AlertType.Success));
            }
        }
        else
        {
            // Only the picker path gets this check, and the folder containing the file, not the
            // file itself, is passed to OpenExistingProject.
            var isValidProject = projectFile.IsValidProjectFolder();
            if(!isValidProject)
            {
                WeakReferenceMessenger.Default.Send(new ToastMessage($"Project files in the path {projectFile} does not exist.", AlertType.Fail));
                return;
            }

            if (await viewModel.OpenExistingProject(projectFile.GetProjectFolder()))
            {
                LaunchMainWindow(topLevel);
            }
        }
    }

    private void ListBox_Tapped(object? sender, TappedEventArgs e)
    {
        if (sender is ListBox listBox)
        {
            if (listBox.SelectedItem is Mru param)
            {
                OpenProjectFromRecentProject(param);
            }
        }
    }

    private void ListBox_KeyDown(object? sender, KeyEventArgs e)
    {
        // Only Enter opens the selected recent project, and every other key is ignored.
        if (e.Key == Key.Enter)
        {
            if (sender is ListBox listBox)
            {
                if (listBox.SelectedItem is Mru param)
                {
                    OpenProjectFromRecentProject(param);
                }
            }
        }
    }

    private async void OpenProjectFromRecentProject(Mru recentProject)
    {
        var topLevel = TopLevel.GetTopLevel(this);

        var projectFile = recentProject.FilePath;
        var viewModel = this.GetDataContext<WelcomeViewModel>();

        // A recent entry that no longer validates is never opened, and it is removed from the list
        // only after the user confirms.
        if (!WelcomeViewModel.IsValidProjectFolder(projectFile))
        {
            if (await viewModel.ConfirmRemoveRecentProjectAsync((LauncherView)topLevel, projectFile))
            {
                viewModel.RemoveRecentProject(projectFile);
            }
            return;
        }

        // Unlike the picker path, the stored FilePath is passed to OpenExistingProject as it
        // stands.
        if (await viewModel.OpenExistingProject(projectFile))
        {
            (topLevel as LauncherView)?.LaunchNewMainWindow();
        }
    }
}
