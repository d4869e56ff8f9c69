/*
 * Tests drive the top bar's project-menu commands against a project that is built, saved to disk
 * and loaded again through the App's ProjectManager. Open builds that project: it puts the panel
 * in the repository, creates the project and selects panel version 1, imports the manifests, and
 * creates and commits plates from a run file. It then normalizes, saves to a fresh folder and
 * loads the project, returning the services the tests act through. Each test then works through
 * TopBarViewModel and the overlay switcher and checks the project, the sidebar, toasts or the
 * files written. Until keeps the UI dispatcher running while it polls, because the view updates
 * the tests wait for arrive as dispatcher jobs.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Avalonia.Headless.XUnit;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Tests.Helpers;
using Lorlemex.Verity.Controls;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorlemex.Signature.Desktop.Tests;

/// <summary>
/// The project menu of the main window's top bar (J26-J31) on a saved Target 48 project with plate
/// PLATE1 (its S02 failed) and the manifest of PLATE2, whose samples are named S201.., opened by
/// the program's ProjectManager; overlays are the ones OverlayViewSwitcher creates for the menu.
/// </summary>
[Collection(nameof(ProjectManager))]
public class TopBarJobsTests
{
    /// <summary>
    /// Copies the Target 48 manifest under another plate id and renames its samples. The multiline
    /// regex matches each line that starts with a well followed by ",S" and inserts the plate id's
    /// last character after the S, so for PLATE2 "A1,S01" becomes "A1,S201"; PLATE4 gives S401 and
    /// so on.
    /// </summary>
    private static string Manifest(string plateId) => Target48Files.WriteTemp(plateId + ".csv",
        Regex.Replace(Target48Files.ManifestCsv().Replace(Target48Files.PlateId, plateId), @"^([A-H]\d+),S", "$1,S" + plateId[^1], RegexOptions.Multiline));

    /// <summary>
    /// The two lambdas take (s, a): assay 47 gets 15 and every other assay 20 + a / 100, so a = 5
    /// gives 20.05; only s = 2 at a = 47 is Fail.
    /// </summary>
    private static string Run(string runName) => Target48Files.WriteTemp("run.csv",
        Target48Files.RunCsv((s, a) => a == 47 ? 15 : 20 + a / 100.0, (s, a) => s == 2 && a == 47 ? "Fail" : "Pass", runName));

    /// <summary>
    /// The panel XML is built with [1, 2], which J28 relies on to find a version 2 beside the
    /// version 1 that Open selects. PLATE2 gets only a layout here, not run data.
    /// </summary>
    private static Task<(ProjectManager, TopBarViewModel, OverlayViewSwitcher)> Open() => Open(ProductType.Target48,
        Target48Files.PanelXml([1, 2]), Target48Files.PanelId, Target48Files.ManifestCsv(), Run("RUN1"), Manifest("PLATE2"));

    private static async Task<(ProjectManager, TopBarViewModel, OverlayViewSwitcher)> Open(ProductType product, string panelXml,
        string panelIdValue, string manifest, string run, params string[] moreManifests)
    {
        // This runs first because the services below read settings that the headless session never
        // sets up; it does nothing once SettingsManager exists.
        TestAppBuilder.InitSettings();
        // The panel must be in the repository before the project selects its id and version.
        App.GetService<IPanelDtoRepository>().ImportPanelData([PanelFiles.WriteTemp("panel.xml", panelXml)], NullLogger.Instance);
        var project = (Project)ProjectFactory.CreateProject("", App.GetService<IPanelService>(), product, new ProjectName("Study"));
        var panelId = new PanelId(panelIdValue);
        project.UpdateSelectedPanel(panelId, new PanelVersion(1));
        // Only the first manifest's plate ids receive plates from the run; ToList takes them
        // before the extra manifests add further layouts.
        var plateIds = project.ImportSampleManifest(Target48Files.WriteTemp("manifest.csv", manifest)).ToList();
        foreach (var path in moreManifests)
            project.ImportSampleManifest(path);
        var transaction = Guid.NewGuid();
        // CreatePlates stages the plates under the transaction id, and CommitPlates with the same
        // id applies them.
        project.CreatePlates(new RunImport().Import(run, product, CustomMappingAction.None), [project.GetSelectedPanel(panelId)], plateIds, transaction);
        project.CommitPlates(transaction);
        // Normalizing before Save means the saved project already holds NPX values when it is
        // loaded.
        Normalizations.NormalizeProject(project);
        // Each call saves to its own new temporary folder, named after the project, so earlier
        // tests' files are never overwritten.
        var folder = Path.Combine(Directory.CreateTempSubdirectory("topbar").FullName, "Study");
        project.Save(folder);
        var projectManager = App.GetService<ProjectManager>();
        await projectManager.LoadProject(folder);
        return (projectManager, App.GetService<TopBarViewModel>(), App.GetService<OverlayViewSwitcher>());
    }

    /// <summary>
    /// Polls up to 200 times at 25 ms, about five seconds, and runs pending dispatcher jobs each
    /// round so queued UI work can finish. The final assert fails the test if the condition never
    /// held.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++)
        {
            await Task.Delay(25);
            Dispatcher.UIThread.RunJobs();
        }
        Assert.True(condition());
    }

    private static IStorageFile FileAt(string path)
    {
        // DispatchProxy implements IStorageFile through QcViewsTests.StorageFileAt; only its Path
        // is set, which gives the exporters a file at a plain path.
        var file = DispatchProxy.Create<IStorageFile, QcViewsTests.StorageFileAt>();
        ((QcViewsTests.StorageFileAt)(object)file).Path = new Uri(path);
        return file;
    }

    [AvaloniaFact]
    public async Task J26_ImportRunDataAddsThePlateToTheSidebarAndOverview()
    {
        var (pm, topBar, overlays) = await Open();
        var main = App.GetService<MainWindowViewModel>();
        // Switching to the overview first lets the test watch the sidebar and overview react when
        // the import's project event arrives.
        App.GetService<IMessageHub>().ChangePage(QcViews.Overview);
        await Until(() => main.ViewSwitcher.CurrentView.View.Value is OverviewViewModel);
        var sidebar = App.GetService<SideBarViewModel>();

        await topBar.ImportRunData([Run("RUN2")]);
        // ImportRunData only opens the import overlay; the import happens in ImportRunsAsync.
        var import = Assert.IsType<ImportRunDataViewModel>(overlays.CurrentView);
        import.AnnotateViewModel.Init();
        // Run unit 1 starts on PLATE1; it is moved to PLATE2, which has a layout but no data yet.
        Assert.Equal(Target48Files.PlateId, import.AnnotateViewModel.RunUnit1SelectedPlateId);
        import.AnnotateViewModel.SetSelectedPlateIdRunUnit1("PLATE2");
        // The overview's failed samples (S02 and S202) are sorted when the project event arrives.
        await import.ImportRunsAsync();
        Assert.False(overlays.Active);
        // Order makes the check independent of the order GetPlates returns.
        Assert.Equal(["PLATE1", "PLATE2"], pm.CurrentProject.GetPlates(PlateFilter.All).Select(p => p.PlateId.Value).Order());
        // The sidebar updates through messages, so the test waits for one root node with two plate
        // subnodes.
        await Until(() => sidebar.AvailableSelections.Single().SubNodes.Count() == 2);
        // Drops the main view model's message registrations so they do not outlive this test in
        // the shared App.
        main.UnregisterAll();
    }

    [AvaloniaFact]
    public async Task J27_ImportSampleManifestsAddsThePlateLayout()
    {
        var (pm, topBar, _) = await Open();
        var toasts = new List<string>();
        // The list is both the recipient and the store; the local variable keeps it alive under
        // the weak messenger until it is unregistered.
        WeakReferenceMessenger.Default.Register<ToastMessage>(toasts, (_, m) => toasts.Add(m.Message));
        // The second file holds only a Well and a Name column, so it fails while the PLATE4
        // manifest imports.
        await topBar.ImportSampleManifestAsync([Manifest("PLATE4"), Target48Files.WriteTemp("wrong.csv", "Well,Name\nA1,S01\n")]);
        WeakReferenceMessenger.Default.UnregisterAll(toasts);
        Assert.Contains(pm.CurrentProject.GetAllPlateLayouts(), l => l.PlateId.Value == "PLATE4");
        Assert.StartsWith("1 of 2 sample manifest(s) could not be imported", Assert.Single(toasts));
        // Importing a manifest leaves the project unsaved.
        Assert.True(pm.CurrentProject.IsModified);
    }

    [AvaloniaFact]
    public async Task J28_SetPanelVersionRenormalizesAndAPanelNotInUseIsRemoved()
    {
        var (pm, topBar, overlays) = await Open();
        Assert.False(topBar.IsTarget96);
        var sidebar = App.GetService<SideBarViewModel>();
        // Adds a second panel, which appears below as "Test panel T48ONC".
        App.GetService<IPanelDtoRepository>().ImportPanelData([PanelFiles.WriteTemp("other.xml", PanelFiles.Xml("P0002", "T48ONC", "TARGET48", [3]))], NullLogger.Instance);
        // Each visit reopens the overlay and calls InitViewModel, which fills its list of panels.
        SetPanelOverlayViewModel OpenOverlay()
        {
            topBar.SetPanelVersion();
            var overlay = Assert.IsType<SetPanelOverlayViewModel>(overlays.CurrentView);
            overlay.SetPanelViewModel.InitViewModel();
            return overlay;
        }
        var overlay = OpenOverlay();
        var setPanel = overlay.SetPanelViewModel;
        var group = setPanel.Panels.Single(p => p.PanelName == "Test panel T48TST");
        setPanel.UpdateSelectedPanelVersion(group.PanelVersions.Single(v => v.PanelVersion.Value == 2));
        setPanel.UpdateSelectedPanelVersion(setPanel.Panels.Single(p => p.PanelName == "Test panel T48ONC").PanelVersions.Single());
        // Both panels are now selected: version 2 of the plate's panel and the only version of the
        // other.
        Assert.Equal(2, pm.CurrentProject.GetAllSelectedPanels().Count);
        // The panel of the plate is in use and cannot be cleared; the other one can.
        Assert.False(group.IsEnabled);
        overlay.CloseAndSendProjectEventMessage();
        // Closing the overlay with the project event makes the sidebar list both panels.
        await Until(() => sidebar.AvailableSelections.Count == 2);

        // Removed on a second visit: closing the overlay alone must tell the sidebar.
        overlay = OpenOverlay();
        var other = overlay.SetPanelViewModel.Panels.Single(p => p.PanelName == "Test panel T48ONC");
        Assert.True(other.IsEnabled);
        overlay.SetPanelViewModel.RemoveSelectedPanelVersion(other);
        overlay.CloseAndSendProjectEventMessage();
        Assert.Equal([Target48Files.PanelId], pm.CurrentProject.GetAllSelectedPanels().Keys.Select(k => k.Value));
        Assert.Equal("Removed panel version for panel 'Test panel T48ONC'", pm.CurrentProject.GetAuditItems().Last().AuditReason);
        // Removing the other panel leaves the version 2 chosen on the first visit in place.
        Assert.Equal(2, pm.CurrentProject.GetSelectedPanel(new PanelId(Target48Files.PanelId)).PanelVersion.Value);
        Assert.False(overlays.Active);
        await Until(() => sidebar.AvailableSelections.Count == 1);
    }

    [AvaloniaFact]
    public async Task J29_ChangingTheNormalizationOfATarget96ProjectRecomputesNpx()
    {
        // Ext Ctrl Ct 15; assay Ct 20 + a/100 + 0.1 (s mod 7), 2 lower for S01: NpxPcNorm = 1.4 - 0.1 (s mod 7) (+2 for S01),
        // 3.3 for S01, whose IPC-normalized NPX that is; the median of the 88 samples is 1.1, so intensity-normalized 2.2.
        var (pm, topBar, _) = await Open(ProductType.Target96, Target96Files.PanelXml(), Target96Files.PanelId, Target96Files.ManifestCsv(),
            Target48Files.WriteTemp("run96.csv", Target96Files.RunCsv((s, a) => a == 95 ? 15 : 20 + a / 100.0 + s % 7 * 0.1 - (s == 1 && a <= 93 ? 2 : 0))));
        // Reads S01's NPX for assay OID06001 on the project's only plate.
        double S01A1() => pm.CurrentProject.GetPlates(PlateFilter.All).Single().Samples.Single(s => s.SampleId.Value == "S01")
            .GetAllDataPoints(false).Single(dp => dp.Assay.LorlemexId.Value == "OID06001").NpxValue;
        // A Target 96 project opens intensity-normalized, as the 2.2 below shows.
        Assert.True(topBar.IsTarget96 && topBar.IsIntensityNormalized);
        // Comparing to six digits absorbs floating-point error from the normalization.
        Assert.Equal(2.2, S01A1(), 6);
        await topBar.ChangeNormalizationCommand.ExecuteAsync(NormalizationMethod.PlateControlNormalized);
        Assert.Equal(NormalizationMethod.PlateControlNormalized, pm.CurrentProject.NormalizationMethod);
        Assert.Equal(3.3, S01A1(), 6);
        Assert.False(topBar.IsIntensityNormalized);
    }

    [AvaloniaFact]
    public async Task J30_ExportWritesTheThreeCsvReportsAndSavesTheProject()
    {
        var (pm, topBar, _) = await Open();
        // The manifest import marks the project modified, and the save returns true and clears
        // that mark.
        await topBar.ImportSampleManifestAsync([Manifest("PLATE4")]);
        Assert.True(await topBar.SaveProject());
        var folder = Directory.CreateTempSubdirectory("export").FullName;
        // Each report type is paired with its expected number of semicolon-separated header
        // columns.
        foreach (var (type, columns) in new[] { (FileType.StandardReport, 28), (FileType.ExtendedReport, 31), (FileType.InternalReport, 114) })
        {
            // The file name and extension come from the report type's save options for the project
            // "Study".
            var options = type.ToSaveOptions("Study");
            var path = Path.Combine(folder, options.SuggestedFileName + "." + options.DefaultExtension);
            await topBar.ExportDataReportAsync(FileAt(path), type);
            var lines = File.ReadAllLines(path);
            Assert.Equal(columns, lines[0].Split(';').Length);
            // The first data row begins with the product, panel name, version 1, PLATE1, well A1,
            // S01 and the sample type.
            Assert.StartsWith("TARGET48;Test panel T48TST;1;PLATE1;A1;S01;SAMPLE;", lines[1]);
        }
        // Exporting the three reports leaves the saved project unmodified.
        Assert.False(pm.CurrentProject.IsModified);

        // An export that cannot be written tells no success.
        var toasts = new List<string>();
        WeakReferenceMessenger.Default.Register<ToastMessage>(toasts, (_, m) => toasts.Add(m.Message));
        // The "missing" folder is never created, so this write fails.
        await topBar.ExportDataReportAsync(FileAt(Path.Combine(folder, "missing", "Study.csv")), FileType.StandardReport);
        WeakReferenceMessenger.Default.UnregisterAll(toasts);
        Assert.Empty(toasts);
    }

    [AvaloniaFact]
    public async Task J31_AnalysisReportInformationIsSavedAndThePdfWritten()
    {
        var (pm, topBar, overlays) = await Open();
        topBar.AnalysisReportInput();
        var input = Assert.IsType<AnalysisReportInputOverlayViewModel>(overlays.CurrentView);
        (input.CustomerName, input.CustomerEmail, input.ReportComment) = ("Ann Customer", "ann.example.com", "Checked");
        Assert.False(input.FieldsAreValid || input.Exportable);
        input.CustomerEmail = "ann@example.com";
        Assert.True(input.FieldsAreValid && input.Exportable);
        var path = Path.Combine(Directory.CreateTempSubdirectory("report").FullName, "Study_Analysis_Report.pdf");
        await input.SaveAndExportAnalysisReportAsync(FileAt(path));
        // A PDF file starts with the bytes "%PDF".
        Assert.Equal("%PDF", File.ReadAllText(path)[..4]);
        Assert.NotNull(pm.CurrentProject.AnalysisReportGenerated);
        // The customer details entered above are saved to the project and read back through
        // IProjectService.
        Assert.Equal("Ann Customer", App.GetService<IProjectService>().GetAnalysisReportInformation().CustomerName.ToString());
        Assert.False(overlays.Active);
    }
}
