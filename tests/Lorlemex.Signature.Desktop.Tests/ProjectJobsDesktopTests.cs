using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Controls;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;
using Lorlemex.Signature.Storage;
using Lorlemex.Signature.Storage.Tests;
using Lorlemex.Signature.Tests.Helpers;
using Lorlemex.Verity.Controls;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorlemex.Signature.Desktop.Tests;

/// <summary>
/// The project jobs (J4-J10, J32-J35) with the program's windows, view models and services under a
/// desktop lifetime, panel P0048 (T48TST, versions 1 and 2) installed, and the Target 48 run file and
/// BioMark manifest of plate PLATE1. File pickers are left out: each test goes on where the picked
/// path is handed to the program.
/// </summary>
[Collection(nameof(ProjectManager))]
public class ProjectJobsDesktopTests
{
    /// <summary>
    /// Every sample gets 15 for assay 47; other assays get 20 + a/100 + (s % 5) × 0.05. For sample
    /// 7 and assay 3 that is 20 + 0.03 + 0.10 = 20.13. Only sample 2, assay 47 is marked Fail.
    /// </summary>
    private static readonly string Run = Target48Files.WriteTemp("run1.csv",
        Target48Files.RunCsv((s, a) => a == 47 ? 15 : 20 + a / 100.0 + s % 5 * 0.05, (s, a) => s == 2 && a == 47 ? "Fail" : "Pass"));
    private static readonly string Manifest = Target48Files.WriteTemp("PLATE1_manifest.csv", Target48Files.ManifestCsv());

    [AvaloniaFact]
    public async Task J4_WizardCreatesTheProjectWhichOpensInTheMainWindowWithItsPanelPlateAndNpx()
    {
        await using var program = new AsProgram();
        program.Launcher().LaunchWizard();
        var wizard = (OnBoardingViewModel)program.Desktop.MainWindow!.DataContext!;
        var step1 = (OnBoardingNewProject_Step1ViewModel)wizard.CurrentPage;
        step1.ProjectTypeClicked(ProductType.Target48);
        // A slash makes the name invalid.
        step1.ProjectName = "Bad/Name";
        Assert.False(step1.ProjectTypeAndNameValid);
        Assert.Contains("cannot contain", step1.GetErrors(nameof(step1.ProjectName)).Single().ToString());
        var step3 = (OnBoardingImportFiles_Step3ViewModel)program.Steps1And2(wizard, "Study", "Plasma");

        // The files are swapped on purpose. The manifest given as a run file is refused with a
        // dialog, and the run file given as a manifest is refused with a toast. Neither makes the
        // form valid.
        await step3.ImportPreviewRunsAsync([Manifest]);
        Assert.Contains("no IfcType line", program.Answer(ConfirmationResult.Ok));
        await step3.ImportSampleManifestAsync([Run]);
        Assert.StartsWith("1 of 1 sample manifest(s) could not be imported", program.Toasts.Last());
        Assert.False(step3.FormIsValid);
        await step3.ImportPreviewRunsAsync([Run]);
        await step3.ImportSampleManifestAsync([Manifest]);
        Assert.True(step3.FormIsValid);

        var folder = await program.Create(wizard);
        var main = Assert.IsType<MainWindow>(program.Desktop.MainWindow);
        Assert.True(FileOperations.ProjectFile(folder).IsValidProjectFolder());
        var sidebar = (SideBarViewModel)main.GetVisualDescendants().OfType<SidebarView>().Single().DataContext!;
        Assert.Equal(("Test panel T48TST", "PLATE1"), (sidebar.AvailableSelections.Single().Name, sidebar.AvailableSelections.Single().SubNodes.Single().Name));
        var plate = App.GetService<ProjectManager>().CurrentProject.GetPlates().Single();
        Assert.Equal(48, plate.Samples.Count);
        // At least one data point has an NPX value, so NPX was calculated when the project was
        // created.
        Assert.Contains(plate.Samples.SelectMany(s => s.GetAllDataPoints()), d => !double.IsNaN(d.NpxValue));
    }

    [AvaloniaFact]
    public async Task J5_WizardSavesWithoutRunDataAndBackAsksBeforeDiscarding()
    {
        await using var program = new AsProgram();
        program.Launcher().LaunchWizard();
        var view = (OnBoardingView)program.Desktop.MainWindow!;
        program.Steps1And2((OnBoardingViewModel)view.DataContext!, "NoRuns", null, toStep3: false);
        var parent = Directory.CreateTempSubdirectory("j5").FullName;
        // An empty parent folder needs no overwrite question, so the check returns true before the
        // save.
        Assert.True(await view.OverwriteExistingProject(parent) && await view.SaveProjectAsync(parent));
        // Saved again into the same folder: Cancel in "Overwrite project?" keeps the saved project.
        var overwrite = view.OverwriteExistingProject(parent);
        program.Answer(ConfirmationResult.Cancel);
        Assert.False(await overwrite);
        view.GoToWelcomeWindow();
        Assert.IsType<LauncherView>(program.Desktop.MainWindow);
        Assert.Empty(ProjectFactory.LoadProject(Path.Join(parent, "NoRuns"), App.GetService<IPanelService>()).GetPlates());

        ((LauncherView)program.Desktop.MainWindow).LaunchWizard();
        // The back button is the first button with the "secondary" class.
        var back = program.Desktop.MainWindow!.GetVisualDescendants().OfType<Button>().First(b => b.Classes.Contains("secondary"));
        back.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // Cancel keeps the wizard open; Continue below discards it and returns to the launcher.
        Assert.Contains("will be discarded", program.Answer(ConfirmationResult.Cancel));
        Assert.IsType<OnBoardingView>(program.Desktop.MainWindow);
        back.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        program.Answer(ConfirmationResult.Continue);
        Assert.IsType<LauncherView>(program.Desktop.MainWindow);

        // Closing the wizard window offers to save the project without run data.
        ((LauncherView)program.Desktop.MainWindow).LaunchWizard();
        view = (OnBoardingView)program.Desktop.MainWindow!;
        program.Steps1And2((OnBoardingViewModel)view.DataContext!, "Closed", null, toStep3: false);
        // Starts at -1 so the assertion fails if Closed never fires. It records how many dialogs
        // are still open when the window has closed.
        var dialogsLeft = -1;
        view.Closed += (_, _) => dialogsLeft = program.Desktop.Windows.OfType<DialogWindow>().Count();
        view.Close();
        Assert.Contains("unsaved changes", program.Answer(ConfirmationResult.ExitWithoutSave));
        await program.Until(() => !view.IsVisible);
        Assert.Equal(0, dialogsLeft);
    }

    [AvaloniaFact]
    public async Task J6_ManifestTemplatesExportedFromStep3ImportAgain()
    {
        await using var program = new AsProgram();
        program.Launcher().LaunchWizard();
        var step3 = (OnBoardingImportFiles_Step3ViewModel)program.Steps1And2((OnBoardingViewModel)program.Desktop.MainWindow!.DataContext!, "Templates", null);
        var folder = Directory.CreateTempSubdirectory("j6").FullName;

        await step3.ExportSampleManifestTemplateAsync(folder);

        // Sorted, so the comparison does not depend on the order the file system lists the files
        // in.
        Assert.Equal(["Target48Left.xlsx", "Target48Right.xlsx"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        await step3.ImportSampleManifestAsync([Path.Join(folder, "Target48Left.xlsx")]);
        Assert.Single(step3.Manifests);
        Assert.Equal("1 sample manifest(s) imported.", program.Toasts.Last());
    }

    [AvaloniaFact]
    public async Task J7_J9_SavedProjectOpensFromTheLauncherAndFromTheRecentListAndAStaleEntryIsRemoved()
    {
        await using var program = new AsProgram();
        var folder = await program.NewProject("Reopen");
        App.GetService<ProjectManager>().ClearCurrentProject();

        // J7: the picked project.osp, handed on as WelcomeView.OpenFilePicker does.
        var launcher = program.Launcher();
        var welcome = (WelcomeViewModel)((LauncherViewModel)launcher.DataContext!).CurrentPage;
        Assert.True(await welcome.OpenExistingProject(FileOperations.ProjectFile(folder).GetProjectFolder()));
        launcher.LaunchNewMainWindow();
        Assert.IsType<MainWindow>(program.Desktop.MainWindow);
        Assert.Equal("Reopen", App.GetService<ProjectManager>().CurrentProject.Name.Value);
        await program.CloseMainWindow();

        // J9: Enter on the entry in the recent list.
        var list = program.Launcher().GetVisualDescendants().OfType<ListBox>().Single();
        await program.OpenRecent(list, folder);
        Assert.IsType<MainWindow>(program.Desktop.MainWindow);
        await program.CloseMainWindow();

        // Deleting the folder leaves a stale entry in the recent list.
        Directory.Delete(folder, true);
        list = program.Launcher().GetVisualDescendants().OfType<ListBox>().Single();
        await program.OpenRecent(list, folder);
        // The dialog names the missing folder. Answering with RemoveRecentProject drops the entry
        // and stays in the launcher.
        Assert.Contains(folder, program.Answer(ConfirmationResult.RemoveRecentProject));
        Assert.DoesNotContain(list.Items.Cast<Mru>(), m => m.FilePath == folder);
        Assert.IsType<LauncherView>(program.Desktop.MainWindow);
    }

    [AvaloniaFact]
    public async Task J8_LegacyOafAndNpxFilesMigrateIntoNewProjectFoldersAndOpen()
    {
        await using var program = new AsProgram();
        // Two samples of 48 assays each. Assays 46 to 48 take the run file's assay names and the
        // rest are named A1 to A45. Assay 10, for example, gets 20 + 10/100 = 20.1.
        var samples = new[] { ("S01", 1, 2), ("NC1", 6, 3) }.Select(x => new LegacyFiles.Sample(x.Item1, x.Item2, x.Item3,
            Enumerable.Range(1, 48).Select(a => new LegacyFiles.Datapoint(a > 45 ? Target48Files.AssayName(a) : $"A{a}", 20 + a / 100f, true, [1f, 2f], [10, 20])).ToArray())).ToArray();
        var plate = new LegacyFiles.Plate("P1", 3, false, 6, samples);
        var target = Directory.CreateTempSubdirectory("j8").FullName;
        // Both legacy formats: the .oaf data alone, and the .npx file with an auxiliary block
        // written after the same data.
        foreach (var (file, aux) in new[] { ("old.oaf", false), ("old2.npx", true) })
        {
            var path = Path.Join(target, file);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                LegacyFiles.WriteOaf(w, 18, "Legacy " + file, Enumerable.Repeat("", 11).ToArray(), [plate], "T48TST", 1, 2);
                if (aux) LegacyFiles.WriteAux(w, new DateTime(2022, 2, 3), plate, new LegacyFiles.AuxPlate(Guid.NewGuid(), "M1", "LOT7"));
            }
            var launcher = program.Launcher();
            var welcome = (WelcomeViewModel)((LauncherViewModel)launcher.DataContext!).CurrentPage;

            // As WelcomeView.OpenFilePicker hands on a picked legacy file and target folder.
            var folder = Path.Join(target, ProjectName.MakeSafeProjectName(Path.GetFileNameWithoutExtension(path)));
            Assert.True(await welcome.MigrateProject(path, folder));
            launcher.LaunchNewMainWindow();

            Assert.IsType<MainWindow>(program.Desktop.MainWindow);
            var project = App.GetService<ProjectManager>().CurrentProject;
            Assert.Equal("Legacy " + file, project.Name.Value);
            Assert.Equal(["S01", "NC1"], project.GetPlates().Single().Samples.Select(s => s.SampleId.Value));
            // As the launcher's Open existing project checks the folder before it opens it again (J7).
            Assert.True(FileOperations.ProjectFile(folder).IsValidProjectFolder());
            await program.CloseMainWindow();
        }
    }

    [AvaloniaFact]
    public async Task J10_TheProjectFolderOnTheCommandLineOpensInTheMainWindowAndABadOneFallsBackToTheLauncher()
    {
        await using var program = new AsProgram();
        var folder = await program.NewProject("CommandLine");
        await program.CloseMainWindow();

        program.Launcher([folder]);
        await program.Until(() => program.Desktop.MainWindow is MainWindow);
        Assert.Equal("CommandLine", App.GetService<ProjectManager>().CurrentProject.Name.Value);
        await program.CloseMainWindow();

        var launcher = program.Launcher([Path.Join(folder, "missing")]);
        await program.Until(() => program.Desktop.Windows.OfType<DialogWindow>().Any());
        Assert.Contains("does not exist", program.Answer(ConfirmationResult.Ok));
        Assert.IsType<WelcomeViewModel>(((LauncherViewModel)launcher.DataContext!).CurrentPage);
    }

    [AvaloniaFact]
    public async Task J32_J33_SavedChangesAndHistoryAreReopenedAndTheAnonymisedCopyHasNoSampleNames()
    {
        await using var program = new AsProgram();
        var folder = await program.NewProject("Saved");
        var manager = App.GetService<ProjectManager>();
        App.GetService<IProjectService>().SetInternalNotes(Guid.NewGuid(), new Notes("Checked by QA"));
        manager.CurrentProject.ExcludePlate(manager.CurrentProject.GetPlates().Single());
        var topBar = program.Desktop.MainWindow!.GetVisualDescendants().OfType<TopBarView>().Single();

        // J33
        await topBar.SaveProject();
        // After saving, the project counts as unmodified.
        Assert.False(await manager.IsProjectModifiedAsync());
        // Reloading from disk shows that the notes, the exclusion and the audit items were saved.
        await manager.LoadProject(folder);
        var project = (Project)manager.CurrentProject;
        Assert.Equal(("Checked by QA", true), (project.Comment?.Value, project.GetPlates().Single().UserExcluded));
        Assert.Contains(project.GetAuditItems(), a => a.AuditAction == AuditAction.InternalNotesChanged);
        Assert.Contains(project.GetAuditItems(), a => a.AuditAction == AuditAction.UserExcludedRunUnit);

        // J32
        await ((TopBarViewModel)topBar.DataContext!).CreateAnonymizedCopy();
        // The copy is saved beside the project with the suffix "_anonymized".
        Assert.Contains(folder + "_anonymized", program.Toasts.Last());
        await manager.LoadProject(folder + "_anonymized");
        var copy = (Project)manager.CurrentProject;
        Assert.Equal(("Saved_anonymized", null), (copy.Name.Value, copy.Comment));
        // Sample ids are replaced by "p1s" followed by a number.
        Assert.All(copy.GetPlates().Single().Samples, s => Assert.Matches("^p1s[0-9]+$", s.SampleId.Value));
        Assert.DoesNotContain(copy.GetAllPlateLayouts().Single().Wells, w => w.SampleId.Value.StartsWith('S'));
        // The raw probe files are copied as well.
        Assert.NotEmpty(Directory.GetFiles(FileOperations.RawProbeFamPath(folder + "_anonymized")));
    }

    [AvaloniaFact]
    public async Task J34_ClosingAModifiedProjectAsksToSaveAndGoesBackToTheLauncherAndNewProjectOpensTheWizard()
    {
        await using var program = new AsProgram();
        var folder = await program.NewProject("Close");
        App.GetService<IProjectService>().SetInternalNotes(Guid.NewGuid(), new Notes("closing"));
        var topBar = program.Desktop.MainWindow!.GetVisualDescendants().OfType<TopBarView>().Single();

        // Not awaited yet: CloseProject waits on the dialog that Answer then clicks.
        var closing = topBar.CloseProject();
        Assert.Contains("unsaved changes", program.Answer(ConfirmationResult.Cancel));
        await closing;
        Assert.IsType<MainWindow>(program.Desktop.MainWindow);
        closing = topBar.CloseProject();
        program.Answer(ConfirmationResult.SaveAndClose);
        await closing;
        // Waits until the main window has closed and only the launcher remains.
        await program.Until(() => program.Desktop.Windows.Count == 1);
        Assert.IsType<LauncherView>(program.Desktop.MainWindow);
        Assert.Null(App.GetService<ProjectManager>().CurrentProject);
        Assert.Equal("closing", ProjectFactory.LoadProject(folder, App.GetService<IPanelService>()).Comment?.Value);

        await App.GetService<ProjectManager>().LoadProject(folder);
        ((LauncherView)program.Desktop.MainWindow!).LaunchNewMainWindow();
        await program.Desktop.MainWindow!.GetVisualDescendants().OfType<TopBarView>().Single().NewProject();
        Assert.IsType<OnBoardingView>(program.Desktop.MainWindow);
    }

    [AvaloniaFact]
    public async Task J35_QuittingWithUnsavedChangesAsksAndEachAnswerDoesWhatItSays()
    {
        await using var program = new AsProgram();
        var folder = await program.NewProject("Quit");
        var manager = App.GetService<ProjectManager>();
        foreach (var (answer, saved) in new[] { (ConfirmationResult.ExitWithoutSave, "first"), (ConfirmationResult.SaveAndClose, "second") })
        {
            // The notes hold the answer's name, so the stored comment shows which pass saved.
            App.GetService<IProjectService>().SetInternalNotes(Guid.NewGuid(), new Notes(answer.ToString()));
            var main = program.Desktop.MainWindow!;
            var dialogsLeft = -1;
            main.Closed += (_, _) => dialogsLeft = program.Desktop.Windows.OfType<DialogWindow>().Count();

            main.Close();
            await program.Until(() => program.Desktop.Windows.OfType<DialogWindow>().Any());
            // Cancel leaves the main window open with the changes.
            Assert.Contains("unsaved changes", program.Answer(ConfirmationResult.Cancel));
            Assert.True(main.IsVisible);
            main.Close();
            await program.Until(() => program.Desktop.Windows.OfType<DialogWindow>().Any());
            program.Answer(answer);
            await program.Until(() => !main.IsVisible);

            // Nothing is left open that would stop the program from ending with its main window.
            Assert.Equal(0, dialogsLeft);
            var stored = ProjectFactory.LoadProject(folder, App.GetService<IPanelService>()).Comment?.Value;
            // Only SaveAndClose writes the notes; after ExitWithoutSave nothing is stored.
            Assert.Equal(answer == ConfirmationResult.SaveAndClose ? answer.ToString() : null, stored);
            // The project is reopened in a new main window for the next pass.
            await manager.LoadProject(folder);
            program.Launcher().LaunchNewMainWindow();
        }
    }

    /// <summary>
    /// The program as Program.Main runs it: a desktop lifetime (which ends nothing here), the error
    /// log of ExceptionExtensions, and the panel data installed; toasts are collected.
    /// </summary>
    private sealed class AsProgram : IAsyncDisposable
    {
        private static readonly FieldInfo LifetimeField = typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance)!;
        /// <summary>
        /// Lazy, so the logger is configured once however many AsProgram instances the tests
        /// create.
        /// </summary>
        private static readonly Lazy<bool> Logging = new(() =>
        {
            App.GetService<ILogger>().Configure(App.GetService<ApplicationConfig>());
            return true;
        });

        /// <summary>
        /// OnExplicitShutdown, so closing the main window between steps ends nothing.
        /// </summary>
        public ClassicDesktopStyleApplicationLifetime Desktop { get; } = new() { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        public List<string> Toasts { get; } = [];

        public AsProgram()
        {
            TestAppBuilder.InitSettings();
            // Start would also run the main loop; only its tracking of open windows is wanted.
            typeof(ClassicDesktopStyleApplicationLifetime).GetMethod("SubscribeGlobalEvents", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Desktop, null);
            LifetimeField.SetValue(Application.Current, Desktop);
            _ = Logging.Value;
            // The test panel is installed again for each instance.
            App.GetService<IPanelDtoRepository>().ImportPanelData([PanelFiles.WriteTemp("panel.xml", Target48Files.PanelXml([1, 2]))], NullLogger.Instance);
            // Registered with this instance as recipient, so DisposeAsync removes only this
            // handler.
            WeakReferenceMessenger.Default.Register<ToastMessage>(this, (_, m) => Toasts.Add(m.Message));
        }

        public LauncherView Launcher(string[]? args = null)
        {
            var launcher = new LauncherView(args);
            Desktop.MainWindow = launcher;
            launcher.Show();
            Pump();
            return launcher;
        }

        /// <summary>Steps 1 and 2 of the wizard (product type, name, matrix, panel version 1); the step 3 page when asked.</summary>
        public ILauncherView Steps1And2(OnBoardingViewModel wizard, string name, string? matrix, bool toStep3 = true)
        {
            var step1 = (OnBoardingNewProject_Step1ViewModel)wizard.CurrentPage;
            step1.ProjectTypeClicked(ProductType.Target48);
            (step1.ProjectName, step1.SampleMatrix) = (name, matrix);
            step1.Next();
            Pump();
            var step2 = (OnBoardingSelectPanelData_Step2ViewModel)wizard.CurrentPage;
            var panel = step2.SetPanelViewModel.Panels.Single(p => p.PanelName == "Test panel T48TST");
            // Version 1 of the test panel.
            step2.SetPanelViewModel.UpdateSelectedPanelVersion(panel.PanelVersions.Single(v => v.PanelVersion.Value == 1));
            Assert.True(step2.IsFormValid);
            if (toStep3) step2.Next();
            Pump();
            return wizard.CurrentPage;
        }

        /// <summary>Step 4: the detected panel and plate are annotated; Create project saves into a new folder and opens the main window.</summary>
        public async Task<string> Create(OnBoardingViewModel wizard)
        {
            ((OnBoardingImportFiles_Step3ViewModel)wizard.CurrentPage).Next();
            Pump();
            var step4 = (OnBoardingAnnotate_Step4ViewModel)wizard.CurrentPage;
            var annotate = step4.AnnotateViewModel;
            // Plate and panel are already detected from the run file; they are then set again
            // explicitly.
            Assert.Equal((Target48Files.PlateId, "Test panel T48TST"), (annotate.RunUnit1SelectedPlateId, annotate.RunUnit1SelectedPanel.Name));
            annotate.SetSelectedPanelRunUnit1(annotate.Panels.Single());
            annotate.SetSelectedPlateIdRunUnit1(Target48Files.PlateId);
            Assert.True(step4.IsFormValid);

            var view = (OnBoardingView)Desktop.MainWindow!;
            var parent = Directory.CreateTempSubdirectory("project").FullName;
            // The && chain stops at the first false, so nothing is saved unless the overwrite
            // check and the run import succeed.
            Assert.True(await view.OverwriteExistingProject(parent) && await step4.IsRunsImportedAsync() && await view.SaveProjectAsync(parent));
            view.GoToMainWindow();
            Pump();
            // The project folder is the parent folder joined with the project name.
            return Path.Join(parent, App.GetService<ProjectManager>().CurrentProject.Name.Value);
        }

        /// <summary>A project made with the wizard from the run file and the manifest, open in the main window.</summary>
        public async Task<string> NewProject(string name)
        {
            Launcher().LaunchWizard();
            var wizard = (OnBoardingViewModel)Desktop.MainWindow!.DataContext!;
            var step3 = (OnBoardingImportFiles_Step3ViewModel)Steps1And2(wizard, name, "Plasma");
            await step3.ImportPreviewRunsAsync([Run]);
            await step3.ImportSampleManifestAsync([Manifest]);
            return await Create(wizard);
        }

        public async Task OpenRecent(ListBox list, string folder)
        {
            list.SelectedItem = list.Items.Cast<Mru>().Single(m => m.FilePath == folder);
            // Enter opens the selected entry. The wait also ends on a dialog, which a stale entry
            // shows instead of the main window.
            list.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Enter });
            await Until(() => Desktop.MainWindow is MainWindow || Desktop.Windows.OfType<DialogWindow>().Any());
        }

        /// <summary>Clicks the button of the open confirmation dialog and returns its text.</summary>
        public string Answer(ConfirmationResult result)
        {
            Pump();
            var dialog = (Dialog)Desktop.Windows.OfType<DialogWindow>().Last().Content!;
            var buttons = new[] { (dialog.PrimaryButtonText, dialog.PrimaryCommand), (dialog.SecondaryButtonText, dialog.SecondaryCommand),
                (dialog.TertiaryButtonText, dialog.TertiaryCommand), (dialog.UrgentButtonText, dialog.UrgentCommand) };
            // The button is found by its text, which is the description of the wanted result;
            // Single fails if no button or two buttons match.
            buttons.Single(b => b.Item1 == ConfirmationOption.GetDescription(result)).Item2!.Execute(null);
            Pump();
            return dialog.Body;
        }

        public async Task CloseMainWindow()
        {
            App.GetService<ProjectManager>().ClearCurrentProject();
            var main = Desktop.MainWindow!;
            main.Close();
            await Until(() => !main.IsVisible);
        }

        public async Task Until(Func<bool> condition)
        {
            // At most 500 tries 20 ms apart, about 10 seconds, before the final assertion fails.
            for (var i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(20);
                Pump();
            }
            Assert.True(condition());
        }

        private static void Pump()
        {
            Dispatcher.UIThread.RunJobs();
            // The render tick runs work that waits for a frame; the jobs it queues run afterwards.
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Dispatcher.UIThread.RunJobs();
        }

        public async ValueTask DisposeAsync()
        {
            // The project is cleared first, so closing the main window does not ask about unsaved
            // changes.
            App.GetService<ProjectManager>().ClearCurrentProject();
            foreach (var window in Desktop.Windows.Reverse().ToList())
                window.Close();
            await Until(() => Desktop.Windows.Count == 0);
            WeakReferenceMessenger.Default.Unregister<ToastMessage>(this);
            // Later tests see no desktop lifetime.
            LifetimeField.SetValue(Application.Current, null);
            Desktop.Dispose();
        }
    }
}
