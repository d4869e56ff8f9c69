using System.Reflection;
using System.Text.RegularExpressions;
using Avalonia.Headless.XUnit;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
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
    private static string Manifest(string plateId) => Target48Files.WriteTemp(plateId + ".csv",
        Regex.Replace(Target48Files.ManifestCsv().Replace(Target48Files.PlateId, plateId), @"^([A-H]\d+),S", "$1,S" + plateId[^1], RegexOptions.Multiline));

    private static string Run(string runName) => Target48Files.WriteTemp("run.csv",
        Target48Files.RunCsv((s, a) => a == 47 ? 15 : 20 + a / 100.0, (s, a) => s == 2 && a == 47 ? "Fail" : "Pass", runName));

    private static async Task<(ProjectManager, TopBarViewModel, OverlayViewSwitcher)> Open()
    {
        TestAppBuilder.InitSettings();
        App.GetService<IPanelDtoRepository>().ImportPanelData([PanelFiles.WriteTemp("panel.xml", Target48Files.PanelXml([1, 2]))], NullLogger.Instance);
        var project = (Project)ProjectFactory.CreateProject("", App.GetService<IPanelService>(), ProductType.Target48, new ProjectName("Study"));
        var panelId = new PanelId(Target48Files.PanelId);
        project.UpdateSelectedPanel(panelId, new PanelVersion(1));
        var plateIds = project.ImportSampleManifest(Target48Files.WriteTemp("manifest.csv", Target48Files.ManifestCsv())).ToList();
        project.ImportSampleManifest(Manifest("PLATE2"));
        var transaction = Guid.NewGuid();
        project.CreatePlates(new RunImport().Import(Run("RUN1"), ProductType.Target48, CustomMappingAction.None), [project.GetSelectedPanel(panelId)], plateIds, transaction);
        project.CommitPlates(transaction);
        Normalizations.NormalizeProject(project);
        var folder = Path.Combine(Directory.CreateTempSubdirectory("topbar").FullName, "Study");
        project.Save(folder);
        var projectManager = App.GetService<ProjectManager>();
        await projectManager.LoadProject(folder);
        return (projectManager, App.GetService<TopBarViewModel>(), App.GetService<OverlayViewSwitcher>());
    }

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
        var file = DispatchProxy.Create<IStorageFile, QcViewsTests.StorageFileAt>();
        ((QcViewsTests.StorageFileAt)(object)file).Path = new Uri(path);
        return file;
    }

    [AvaloniaFact]
    public async Task J26_ImportRunDataAddsThePlateToTheSidebarAndOverview()
    {
        var (pm, topBar, overlays) = await Open();
        var main = App.GetService<MainWindowViewModel>();
        App.GetService<IMessageHub>().ChangePage(QcViews.Overview);
        await Until(() => main.ViewSwitcher.CurrentView.View.Value is OverviewViewModel);
        var sidebar = App.GetService<SideBarViewModel>();

        await topBar.ImportRunData([Run("RUN2")]);
        var import = Assert.IsType<ImportRunDataViewModel>(overlays.CurrentView);
        import.AnnotateViewModel.Init();
        Assert.Equal(Target48Files.PlateId, import.AnnotateViewModel.RunUnit1SelectedPlateId);
        import.AnnotateViewModel.SetSelectedPlateIdRunUnit1("PLATE2");
        // The overview's failed samples (S02 and S202) are sorted when the project event arrives.
        await import.ImportRunsAsync();
        Assert.False(overlays.Active);
        Assert.Equal(["PLATE1", "PLATE2"], pm.CurrentProject.GetPlates(PlateFilter.All).Select(p => p.PlateId.Value).Order());
        await Until(() => sidebar.AvailableSelections.Single().SubNodes.Count() == 2);
        main.UnregisterAll();
    }

    [AvaloniaFact]
    public async Task J27_ImportSampleManifestsAddsThePlateLayout()
    {
        var (pm, topBar, _) = await Open();
        await topBar.ImportSampleManifestAsync([Manifest("PLATE4")]);
        Assert.Contains(pm.CurrentProject.GetAllPlateLayouts(), l => l.PlateId.Value == "PLATE4");
        Assert.True(pm.CurrentProject.IsModified);
    }

    [AvaloniaFact]
    public async Task J28_J29_SetPanelVersionRenormalizesAndNormalizationIsOfferedOnlyForTarget96()
    {
        var (pm, topBar, overlays) = await Open();
        Assert.False(topBar.IsTarget96);
        topBar.SetPanelVersion();
        var overlay = Assert.IsType<SetPanelOverlayViewModel>(overlays.CurrentView);
        overlay.SetPanelViewModel.InitViewModel();
        var group = overlay.SetPanelViewModel.Panels.Single(p => p.PanelName == "Test panel T48TST");
        overlay.SetPanelViewModel.UpdateSelectedPanelVersion(group.PanelVersions.Single(v => v.PanelVersion.Value == 2));
        overlay.CloseAndSendProjectEventMessage();
        Assert.Equal(2, pm.CurrentProject.GetSelectedPanel(new PanelId(Target48Files.PanelId)).PanelVersion.Value);
        Assert.False(overlays.Active);
    }

    [AvaloniaFact]
    public async Task J30_ExportWritesTheThreeCsvReportsAndSavesTheProject()
    {
        var (pm, topBar, _) = await Open();
        await topBar.ImportSampleManifestAsync([Manifest("PLATE4")]);
        Assert.True(await topBar.SaveProject());
        var folder = Directory.CreateTempSubdirectory("export").FullName;
        foreach (var (type, columns) in new[] { (FileType.StandardReport, 28), (FileType.ExtendedReport, 31), (FileType.InternalReport, 114) })
        {
            var options = type.ToSaveOptions("Study");
            var path = Path.Combine(folder, options.SuggestedFileName + "." + options.DefaultExtension);
            await topBar.ExportDataReportAsync(FileAt(path), type);
            var lines = File.ReadAllLines(path);
            Assert.Equal(columns, lines[0].Split(';').Length);
            Assert.StartsWith("TARGET48;Test panel T48TST;1;PLATE1;A1;S01;SAMPLE;", lines[1]);
        }
        Assert.False(pm.CurrentProject.IsModified);
    }

    [AvaloniaFact]
    public async Task J31_AnalysisReportInformationIsSavedAndThePdfWritten()
    {
        var (pm, topBar, overlays) = await Open();
        topBar.AnalysisReportInput();
        var input = Assert.IsType<AnalysisReportInputOverlayViewModel>(overlays.CurrentView);
        (input.CustomerName, input.CustomerEmail, input.ReportComment) = ("Ann Customer", "ann@example.com", "Checked");
        Assert.True(input.FieldsAreValid && input.Exportable);
        var path = Path.Combine(Directory.CreateTempSubdirectory("report").FullName, "Study_Analysis_Report.pdf");
        await input.SaveAndExportAnalysisReportAsync(FileAt(path));
        Assert.Equal("%PDF", File.ReadAllText(path)[..4]);
        Assert.NotNull(pm.CurrentProject.AnalysisReportGenerated);
        Assert.Equal("Ann Customer", App.GetService<IProjectService>().GetAnalysisReportInformation().CustomerName.ToString());
        Assert.False(overlays.Active);
    }
}
