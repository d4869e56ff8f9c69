/*
 * Drives the desktop program's QC pages end to end in a headless Avalonia session. Every test
 * builds a Target 48 project from generated files, saves it, loads it through the ProjectManager,
 * then switches pages through the message hub and acts on each page's view model as a user would.
 * Open sets up the project and a fresh main view model. Show posts a page change and polls until
 * the switcher holds the requested view model, and Until pumps the UI dispatcher between checks.
 * The static _main field is shared by all tests, while Render and Confirm put views and dialogs on
 * screen when real controls are needed.
 */
using System.Globalization;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Logging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.ViewModels.QCViews;
using Lorlemex.Signature.Desktop.Views;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Tests.Helpers;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.Models;
using Microsoft.Extensions.Logging.Abstractions;
using ScottPlot.Avalonia;

namespace Lorlemex.Signature.Desktop.Tests;

/// <summary>
/// The QC views of the main window (J11-J24) on a saved Target 48 project opened by the program's
/// ProjectManager, each view model created by the ViewSwitcher when its page is chosen. Every Ct is
/// 20 + a/100 and the Extension Control's 15: sample S01 is 2 cycles lower (NPX 3, the others 1),
/// S02's Extension Control failed and assay A7 failed on two calibrators (no NPX). The run file
/// also has the raw probe counts 1000 + 10s + a + 5i and sigmoid amplification curves centred on
/// the Ct; manifests PLATE2 and PLATE3 are imported beside the plate's PLATE1.
/// </summary>
[Collection(nameof(ProjectManager))]
public class QcViewsTests
{
    /// <summary>
    /// Assay identifiers of A1 and A2, used by the workspace test to find the A1 column and the S04
    /// A2 cell.
    /// </summary>
    private static readonly LorlemexId A1 = new("OID05001"), A2 = new("OID05002");
    /// <summary>
    /// Main view model whose ViewSwitcher Show watches; J11 swaps in the main window's own
    /// DataContext so the switcher it checks is the one the window displays.
    /// </summary>
    private static MainWindowViewModel? _main;

    /// <summary>
    /// Ct for sample s and assay a. Assay 47 gives 15; every other assay gives 20 + a/100, and
    /// sample 1 is 2 lower on assays 1 to 45 only, so its assays 46 and 48 keep the common value.
    /// Example: S01 A1 = 20.01 − 2 = 18.01, S03 A1 = 20.01, and assay 46 is 20.46 for every sample.
    /// </summary>
    private static double Ct(int s, int a) => a == 47 ? 15 : 20 + a / 100.0 - (s == 1 && a <= 45 ? 2 : 0);

    private static string RunFile()
    {
        // The status callback gives Fail for S02's assay 47 and for assay 7 on samples 24 and 30,
        // Pass for every other pair. The text is trimmed first so the split leaves no empty last
        // element before Table pads the list.
        var lines = Target48Files.RunCsv(Ct, (s, a) => (s == 2 && a == 47) || (a == 7 && s is 24 or 30) ? "Fail" : "Pass").TrimEnd().Split('\n').ToList();
        // Appends 48 × 48 rows, one per sample and assay named like S01-A01, each followed by 40
        // values for i = 1 to 40. Shorter content is padded with empty lines so the first row
        // lands on the given 1-based line; longer content is simply followed.
        void Table(int line, Func<int, int, int, string> value)
        {
            while (lines.Count < line - 1) lines.Add("");
            lines.AddRange(from s in Enumerable.Range(1, 48) from a in Enumerable.Range(1, 48)
                select $"S{s:00}-A{a:00}," + string.Join(",", Enumerable.Range(1, 40).Select(i => value(s, a, i))));
        }
        // Raw counts 1000 + 10s + a + 5i: for S03, A1 at i = 5 this is 1000 + 30 + 1 + 25 = 1056.
        Table(4632, (s, a, i) => (1000 + 10 * s + a + 5 * i).ToString());
        // Sigmoid values that reach 0.5 where i equals the Ct, with a slope scale of 1.5, written
        // with four decimals and a dot separator whatever the current culture. For S01 A1 at i =
        // 18 the value is 1/(1 + e^(0.01/1.5)), just under 0.5.
        Table(11553, (s, a, i) => (1 / (1 + Math.Exp((Ct(s, a) - i) / 1.5))).ToString("F4", CultureInfo.InvariantCulture));
        // The final newline restores the line end that TrimEnd removed.
        return Target48Files.WriteTemp("run.csv", string.Join("\n", lines) + "\n");
    }

    /// <summary>The project saved and opened as the command line does; the plate is selected in the sidebar tree.</summary>
    private static async Task<ProjectManager> Open(bool selectPlate = true)
    {
        TestAppBuilder.InitSettings();
        // The panel goes into the panel repository before the project is created, since the
        // project then selects that panel by its ID and version through the panel service.
        App.GetService<IPanelDtoRepository>().ImportPanelData([PanelFiles.WriteTemp("panel.xml", Target48Files.PanelXml([1, 2]))], NullLogger.Instance);
        var project = (Project)ProjectFactory.CreateProject("", App.GetService<IPanelService>(), ProductType.Target48, new ProjectName("Study"));
        var panelId = new PanelId(Target48Files.PanelId);
        project.UpdateSelectedPanel(panelId, new PanelVersion(1));
        // Only the first manifest's plate IDs are kept for CreatePlates; PLATE2 and PLATE3 are the
        // same manifest under another plate ID and add layouts but no plates.
        var plateIds = project.ImportSampleManifest(Target48Files.WriteTemp("manifest.csv", Target48Files.ManifestCsv())).ToList();
        foreach (var plateId in new[] { "PLATE2", "PLATE3" })
            project.ImportSampleManifest(Target48Files.WriteTemp("manifest.csv", Target48Files.ManifestCsv().Replace(Target48Files.PlateId, plateId)));
        // CreatePlates and CommitPlates share this transaction ID, and normalization runs only
        // after the commit.
        var transaction = Guid.NewGuid();
        project.CreatePlates(new RunImport().Import(RunFile(), ProductType.Target48, CustomMappingAction.None), [project.GetSelectedPanel(panelId)], plateIds, transaction);
        project.CommitPlates(transaction);
        Normalizations.NormalizeProject(project);
        // Saving into a fresh temporary folder and reopening it makes the tests see what loading a
        // saved project produces.
        var folder = Path.Combine(Directory.CreateTempSubdirectory("qcviews").FullName, "Study");
        project.Save(folder);

        var projectManager = App.GetService<ProjectManager>();
        await projectManager.LoadProject(folder);
        // The main view model from an earlier test is unregistered before a new one is resolved,
        // so only the latest instance stays registered.
        _main?.UnregisterAll();
        _main = App.GetService<MainWindowViewModel>();
        // The sorted selections must hold exactly one entry here; Single throws otherwise.
        if (selectPlate)
            projectManager.SelectItem(projectManager.GetSortedAvailableSelections().Single(), Guid.NewGuid());
        return projectManager;
    }

    /// <summary>
    /// Single throws if the project holds no plate or more than one.
    /// </summary>
    private static Core.Plate Plate(ProjectManager pm) => (Core.Plate)pm.CurrentProject.GetPlates(PlateFilter.All).Single();

    private static async Task Until(Func<bool> condition)
    {
        // Polls at most 200 times with 25 ms pauses, about 5 seconds, running queued dispatcher
        // jobs after each pause so UI-thread work can progress. A condition already true costs no
        // delay, and the final assert fails the test on timeout.
        for (var i = 0; i < 200 && !condition(); i++)
        {
            await Task.Delay(25);
            Dispatcher.UIThread.RunJobs();
        }
        Assert.True(condition());
    }

    /// <summary>The sidebar's page change; the view model is the one the switcher shows.</summary>
    private static async Task<T> Show<T>(QcViews page, Func<T, bool>? ready = null) where T : class
    {
        // Each page change gets a new view model from the switcher, so a page shown again starts
        // from project data, not from an earlier instance.
        App.GetService<IMessageHub>().ChangePage(page);
        // The optional ready check lets callers wait for data that arrives after the view model is
        // shown, such as HasData.
        await Until(() => _main!.ViewSwitcher.CurrentView.View.Value is T view && (ready?.Invoke(view) ?? true));
        return (T)_main!.ViewSwitcher.CurrentView.View.Value!;
    }

    /// <summary>Shows the view model in a window, through the program's view locator.</summary>
    private static Window Render(object viewModel)
    {
        // The view model itself is the Content so its view is picked for it; CaptureRenderedFrame
        // forces layout and a render so visual descendants and their positions exist.
        var window = new Window { Width = 1400, Height = 900, Content = viewModel };
        window.Show();
        window.CaptureRenderedFrame();
        return window;
    }

    /// <summary>
    /// Confirmation dialogs open over the desktop lifetime's main window (which the headless
    /// session lacks, so one is lent for the call); the answer closes the dialog as its buttons do.
    /// </summary>
    /// <returns>The dialog's urgent (confirm) button text.</returns>
    private static async Task<string> Confirm(Func<Task> action, ConfirmationResult answer)
    {
        var owner = new Window { Content = new Panel() };
        owner.Show();
        // The application's lifetime lives in a non-public field, found here by its
        // IApplicationLifetime type; Single throws unless exactly one such field exists.
        var lifetime = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.FieldType == typeof(IApplicationLifetime));
        lifetime.SetValue(Application.Current, new ClassicDesktopStyleApplicationLifetime { MainWindow = owner });
        try
        {
            // The action is started but not awaited, because it waits on the dialog's answer;
            // awaiting it before the dialog is closed would never complete.
            var task = action();
            await Until(() => owner.OwnedWindows.OfType<DialogWindow>().Any());
            var dialog = owner.OwnedWindows.OfType<DialogWindow>().Single();
            var urgent = ((Dialog)dialog.Content!).UrgentButtonText;
            // Closing with the answer hands the waiting action the same result a button press
            // would.
            dialog.Close(answer);
            await task;
            return urgent;
        }
        finally
        {
            // Runs even when an assert fails, so later tests again run without a lifetime and main
            // window.
            lifetime.SetValue(Application.Current, null);
            owner.Close();
        }
    }

    /// <summary>Collects the binding errors Avalonia logs, as LogToTrace would print them.</summary>
    private class BindingErrors : List<string>, ILogSink
    {
        /// <summary>
        /// Only warnings and above from the binding area reach this sink.
        /// </summary>
        public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning && area == LogArea.Binding;
        public void Log(LogEventLevel level, string area, object? source, string messageTemplate) => Add(messageTemplate);
        /// <summary>
        /// For templated messages the values are joined rather than the template stored, so each
        /// entry holds filled-in text instead of placeholders.
        /// </summary>
        public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] values) => Add(string.Join(" ", values));
    }

    [AvaloniaFact]
    public async Task J11_SidebarSwitchesViewsSelectsPlatesCollapsesAndFollowsDeletion()
    {
        // The real main window is used so the sidebar, its context changes and each page's
        // rendered view are checked together; no plate is selected at the start.
        var pm = await Open(selectPlate: false);
        var window = App.GetService<MainWindow>();
        window.Show();
        var sidebar = (SideBarViewModel)window.GetVisualDescendants().OfType<SidebarView>().Single().DataContext!;
        var main = (MainWindowViewModel)window.DataContext!;
        // The view model made by Open is dropped for the window's own, so Show waits on the
        // switcher the window displays.
        _main!.UnregisterAll();
        _main = main;
        var details = await Show<PlateDetailsViewModel>(QcViews.PlateDetails);
        // With no plate selected yet the details page starts empty.
        Assert.True(details.IsPlateNull);
        // The single panel node's single child is the plate; choosing it makes it the selection
        // context, which the details page follows.
        sidebar.ChangeContext(Assert.Single(sidebar.AvailableSelections).SubNodes.Single());
        await Until(() => details.PlateId == "PLATE1");
        Assert.Equal(SelectionType.RunUnit, pm.SelectionContext.SelectionType);

        var pages = new Dictionary<QcViews, Type>
        {
            [QcViews.PlateAndPanelMetrics] = typeof(PlateAndPanelMetricsViewModel), [QcViews.QcSummary] = typeof(QcSummaryViewModel),
            [QcViews.SampleQc] = typeof(SampleQcViewModel), [QcViews.PlateData] = typeof(PlateDataViewModel), [QcViews.Workspace] = typeof(WorkspaceViewModel),
            [QcViews.AmpCurves] = typeof(AmplificationCurvesViewModel), [QcViews.HeatMap] = typeof(HeatMapViewModel), [QcViews.Detectability] = typeof(DetectabilityViewModel),
            [QcViews.PlateVariation] = typeof(PlateVariationViewModel), [QcViews.History] = typeof(HistoryViewModel), [QcViews.PlateLayout] = typeof(PlateLayoutViewModel),
            [QcViews.Overview] = typeof(OverviewViewModel), [QcViews.PlateDetails] = typeof(PlateDetailsViewModel),
        };
        // Binding errors are collected while each page below is shown and rendered once; the sink
        // is removed before the assertion.
        var errors = new BindingErrors();
        Logger.Sink = errors;
        foreach (var (page, type) in pages)
        {
            sidebar.ChangePageCommand.Execute(page);
            await Until(() => main.ViewSwitcher.CurrentView.View.Value!.GetType() == type);
            window.CaptureRenderedFrame();
            // The rendered ContentControl holding an IApplicationView must carry the page's view
            // model type, so the switcher's view really reached the window.
            Assert.IsType(type, window.GetVisualDescendants().OfType<ContentControl>().First(c => c.Content is IApplicationView).Content);
        }
        Logger.Sink = null;
        Assert.Empty(errors);

        // Toggling twice must return the sidebar to expanded.
        sidebar.SidebarChangeCollapseState();
        Assert.True(sidebar.SidebarCollapseService.IsCollapsed);
        sidebar.SidebarChangeCollapseState();
        Assert.False(sidebar.SidebarCollapseService.IsCollapsed);

        // Deleting through the project service, not a page, checks that the sidebar tree, the open
        // details page and a newly shown variation page all follow the deletion.
        App.GetService<IProjectService>().DeletePlates([Plate(pm).Id], Guid.NewGuid());
        await Until(() => !sidebar.AvailableSelections.Single().SubNodes.Any());
        Assert.True(details.IsPlateNull);
        var variation = await Show<PlateVariationViewModel>(QcViews.PlateVariation, v => v.Assays is not null);
        Assert.False(variation.CurrentSelectionHasData);
    }

    [AvaloniaFact]
    public async Task J12_OverviewEditsNameSampleMatrixAndNotesWhichAreSaved()
    {
        var pm = await Open();
        var overview = await Show<OverviewViewModel>(QcViews.Overview);
        // The overview reports one manifest, one plate run and one instrument run as text, and 40
        // samples in the project.
        Assert.Equal(("Study", "1", "1", "1"), (overview.ProjectName, overview.PlateManifest, overview.PlateRuns, overview.InstrumentRuns));
        Assert.Equal(40, overview.TotalProjectSamples);

        // Each field follows the same pattern: one EditOrSubmit call before the value is set and
        // one after it.
        overview.EditOrSubmitProjectName();
        overview.ProjectName = "Study Two";
        overview.EditOrSubmitProjectName();
        overview.EditOrSubmitSampleMatrix();
        overview.SampleMatrix = "Plasma";
        overview.EditOrSubmitSampleMatrix();
        overview.Comment = "checked";
        overview.SetInternalNotes();
        // Leaving for History and coming back yields a new overview view model, so the asserted
        // values come from the project.
        await Show<HistoryViewModel>(QcViews.History);
        overview = await Show<OverviewViewModel>(QcViews.Overview);

        Assert.Equal(("Study Two", "Plasma", "checked", false), (overview.ProjectName, overview.SampleMatrix, overview.Comment, overview.HasChanges));
        // Saving and loading again from disk confirms the edits were written.
        Assert.True(await pm.SaveProjectAsync());
        var saved = ProjectFactory.LoadProject(pm.CurrentProject.ProjectPath, App.GetService<IPanelService>());
        Assert.Equal(("Study Two", "Plasma", "checked"), (saved.Name.Value, saved.SampleMatrix?.Value, saved.Comment?.Value));
    }

    [AvaloniaFact]
    public async Task J13_SampleManifestsAreListedDeletedAndExportedAsTemplate()
    {
        await Open();
        // Waits for the layout list to fill; PLATE2 and PLATE3 come from the extra manifests
        // imported in Open.
        var layouts = await Show<PlateLayoutViewModel>(QcViews.PlateLayout, v => v.SortedPlateLayouts.Count > 0);
        Assert.Equal(["PLATE1", "PLATE2", "PLATE3"], layouts.SortedPlateLayouts.Select(p => p.Value));
        // Row 1, column 1 is well A1, which holds sample S01.
        var a1 = layouts.PlateViewModel.Wells.OfType<PlateLayoutWellModel>().Single(w => (w.Row, w.Column) == (1, 1));
        Assert.Equal(("S01", "SAMPLE"), (a1.SampleId, a1.SampleTypeText));
        Assert.True(layouts is { HasSample: true, HasNegCtrl: true, HasCalibrator: true, HasSampleControl: true, HasIpc: false });

        // Two deletes, the first on the page's initial selection and the second on PLATE3,
        // together remove only PLATE3; PLATE1, the plate's own layout, stays.
        layouts.DeletePlateLayout();
        layouts.SelectedPlateLayout = new PlateId("PLATE3");
        layouts.DeletePlateLayout();
        Assert.Equal(["PLATE1", "PLATE2"], layouts.SortedPlateLayouts.Select(p => p.Value));

        Assert.Equal(SampleManifestTemplate.Target48Left, layouts.SelectedManifestTemplate);
        var path = Path.Combine(Directory.CreateTempSubdirectory("template").FullName, "template.xlsx");
        await layouts.ExportSampleManifestTemplate(path);
        // An .xlsx file is a ZIP archive, whose first two bytes are the ASCII letters PK.
        Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 2));
    }

    [AvaloniaFact]
    public async Task J14_MetricsShowThePlateAndPanelFigures()
    {
        await Open();
        var metrics = await Show<PlateAndPanelMetricsViewModel>(QcViews.PlateAndPanelMetrics, v => v.HasData);
        Assert.Equal("Test panel T48TST - PLATE1", metrics.SelectedPanelTitle);
        // The panel and plate figures match because the panel holds only this plate of 40 samples.
        Assert.Equal((1, 40, 40), (metrics.PlatesInPanel, metrics.SamplesInPanel, metrics.SamplesInSelectedPlate));
        var warned = metrics.MetricsData.Single(m => m.Header == "Warned/Failed samples");
        Assert.Equal(("1", "1"), (warned.PanelMetricsNormalized, warned.PlateMetricsNormalized));
        // MetricsData[1] is read by position; its denominator 45 equals the count of non-control
        // assays, A1 to A45.
        Assert.Equal("0/45", metrics.MetricsData[1].PlateMetricsCt);
    }

    [AvaloniaFact]
    public async Task J15_PlateDetailsSetRerunManifestExclusionNotesAndDeleteThePlate()
    {
        // Each edit below is checked on the plate object itself and in the audit log.
        var pm = await Open();
        var details = await Show<PlateDetailsViewModel>(QcViews.PlateDetails, v => v.PlateId == "PLATE1");
        var plate = Plate(pm);
        Assert.Equal(("RUN1", "BMK-M-10001", "1362012345", "v.1"), (details.RunName, details.Instrument, details.Barcode, details.PanelVersion));

        details.EditOrSubmitRerunOf();
        details.RerunOf = "PLATE0";
        details.EditOrSubmitRerunOf();
        // Applying PLATE2 as the layout swaps the sample manifest, so the plate's PlateId becomes
        // PLATE2.
        details.SelectedPlateLayout = new PlateId("PLATE2");
        details.SetPlateLayout();
        // Excluding then including leaves the plate included, but both actions are audited.
        details.SetExcludedCommand.Execute(true);
        Assert.True(plate.UserExcluded && details.IsExcluded);
        details.SetExcludedCommand.Execute(false);
        details.PlateNotes = "pipetting ok";
        details.SetPlateNotes();

        Assert.Equal(("PLATE0", "PLATE2", false, "pipetting ok"), (plate.RerunOf.Value, plate.PlateId.Value, plate.UserExcluded, plate.ReviewComments));
        Assert.Equal(("PLATE2", false), (details.PlateId, details.HasNotesChanges));
        // The audit actions, filtered to these four kinds, must appear in the order the edits were
        // made.
        Assert.Equal([AuditAction.RerunApplied, AuditAction.SwapSampleManifest, AuditAction.UserExcludedRunUnit, AuditAction.UserIncludedRunUnit],
            pm.CurrentProject.GetAuditItems().Select(a => a.AuditAction).Where(a => a is AuditAction.RerunApplied or AuditAction.SwapSampleManifest or AuditAction.UserExcludedRunUnit or AuditAction.UserIncludedRunUnit));

        // A cancelled confirmation keeps the plate; a confirmed one deletes it and returns the
        // urgent button text checked here.
        await Confirm(details.DeletePlate, ConfirmationResult.Cancel);
        Assert.Single(pm.CurrentProject.GetPlates(PlateFilter.All));
        Assert.Equal("Delete plate", await Confirm(details.DeletePlate, ConfirmationResult.DeletePlate));
        Assert.Empty(pm.CurrentProject.GetPlates(PlateFilter.All));
        // The page clears its plate once the deletion reaches it.
        await Until(() => details.IsPlateNull);
    }

    [AvaloniaFact]
    public async Task J16_QcSummaryReviewsAndBulkIncludesExcludesAndRemoves()
    {
        var pm = await Open();
        // Waits until the summary holds its single plate row.
        var summary = await Show<QcSummaryViewModel>(QcViews.QcSummary, v => v.QcSummaryTable.Count == 1);
        var row = summary.QcSummaryTable.Single();
        // One warned and one failed sample of 40, and one failed assay of 45: A7, which failed on
        // two calibrators.
        Assert.Equal(("PLATE1", "1/40", "1/40", "1/45"), (row.PlateId.Value, row.WarnedSamples, row.FailedSamples, row.FailedAssays));
        // Executing ChangePageCommand with null moves the table off its first page.
        summary.ChangePageCommand.Execute(null);
        Assert.False(summary.IsFirstPage);

        // Ticking QC reviewed on the row writes straight through to the plate.
        row.QcReviewed = true;
        Assert.True(Plate(pm).QcReviewComplete);
        row.Selected = true;
        summary.SelectedBulkAction = summary.BulkActions.Single(a => a.BulkActionType == QcSummaryViewModel.BulkActionType.Exclude);
        // Bulk actions apply to the selected rows; after Include the chosen action is cleared back
        // to null.
        await summary.ApplyBulkActionCommand.ExecuteAsync(null);
        Assert.True(Plate(pm).UserExcluded);
        summary.SelectedBulkAction = summary.BulkActions.Single(a => a.BulkActionType == QcSummaryViewModel.BulkActionType.Include);
        await summary.ApplyBulkActionCommand.ExecuteAsync(null);
        Assert.False(Plate(pm).UserExcluded);
        Assert.Null(summary.SelectedBulkAction);

        summary.SelectedBulkAction = summary.BulkActions.Single(a => a.BulkActionType == QcSummaryViewModel.BulkActionType.Remove);
        // Remove asks for confirmation, answered here with DeletePlate; afterwards the plate and
        // its summary row are gone.
        await Confirm(() => summary.ApplyBulkActionCommand.ExecuteAsync(null), ConfirmationResult.DeletePlate);
        Assert.Empty(pm.CurrentProject.GetPlates(PlateFilter.All));
        Assert.Empty(summary.QcSummaryTable);
    }

    [AvaloniaFact]
    public async Task J17_SampleQcPlotsTheSamplesAndShowsTheHoveredSampleAndItsReasons()
    {
        await Open();
        var sampleQc = await Show<SampleQcViewModel>(QcViews.SampleQc, v => v.HasData);
        var items = sampleQc.SamplePlotViewModel.SampleScatterPlotInfo.SampleScatterItems;
        Assert.Equal(48, items.Count);
        // Assay 46 has Ct 20.46 for every sample, S01 included, so S03's deviation from the median
        // is 0.
        Assert.Equal(0, items.Single(i => i.SampleName == "S03").IncCtrlDevFromMedian, 6);
        // A7 shows as failed among the assay results, matching its two failed calibrator wells.
        Assert.Contains(sampleQc.QcResultTableViewModel.AssayQcResultInfos, r => r.QcResultHeader == "7. A7" && r.Failed);
        Assert.Equal("1", sampleQc.QcResultTableViewModel.RunQcResultInfos.First().Result);

        var window = Render(sampleQc);
        var plot = window.GetVisualDescendants().OfType<AvaPlot>().Single();
        // The pointer goes to x = S02's item index and y = 0 on the plot, and that pixel is
        // translated from plot to window coordinates before the mouse moves there.
        var pixel = plot.Plot.GetPixel(new ScottPlot.Coordinates(items.FindIndex(i => i.SampleName == "S02"), 0));
        window.MouseMove(plot.TranslatePoint(new Point(pixel.X, pixel.Y), window)!.Value);
        var tooltip = sampleQc.SamplePlotViewModel.TooltipInfo;
        // S02's Extension Control failed, so the tooltip reports it failed and offers the link to
        // its reasons.
        Assert.Equal(("S02", "Failed. ", true), (tooltip.SampleId, tooltip.SampleQcStatus, tooltip.ShowSampleQcStatusLink));

        // The status overlay opens in the shared OverlayViewSwitcher service rather than in the
        // page's window.
        var overlays = App.GetService<OverlayViewSwitcher>();
        sampleQc.SamplePlotViewModel.ShowSampleQcStatusOverlay();
        var overlay = Assert.IsType<SampleQcStatusOverlayViewModel>(overlays.CurrentView);
        Assert.Equal("S02", overlay.SampleId);
        Assert.Contains(overlay.SampleQcStatusReasons, r => r.Status == "Failed" && r.Reason == "Extension Control data not available");
        overlay.CloseOverlay();
        window.Close();
    }

    [AvaloniaFact]
    public async Task J18_PlateDataMapsTheSelectedAssayPerDisplayType()
    {
        await Open();
        var plateData = await Show<PlateDataViewModel>(QcViews.PlateData, v => v.HasData);
        Assert.Equal(["46. Inc Ctrl 1", "47. Ext Ctrl", "48. Det Ctrl"], plateData.Plates.Select(p => p.CtrlAssayDisplayName));
        string Well(int row, int column) => plateData.Plates.Single().Plate.Wells.OfType<PlateDataWellModel>().Single(w => (w.Row, w.Column) == (row, column)).DisplayValue;

        // Selecting A1 first shows Ct per well: S01 at (1, 1) is 18.01 and S03 at (1, 3) is 20.01.
        plateData.SelectedAssay = plateData.Assays.Single(a => a.DisplayName == "1. A1");
        Assert.Equal(("18.01", "20.01"), (Well(1, 1), Well(1, 3)));
        // In NPX, S01 shows 3 and S03 1, so the legend spans 1 to 3; S02 at (1, 2), whose
        // Extension Control failed, shows nothing.
        plateData.SelectedDataUnit = DisplayType.NpxValue;
        Assert.Equal(("3.00", "", "1.00"), (Well(1, 1), Well(1, 2), Well(1, 3)));
        Assert.Equal(("1.00", "3.00"), (plateData.Plates.Single().LegendValues.MinValue, plateData.Plates.Single().LegendValues.MaxValue));
        plateData.SelectedDataUnit = DisplayType.Quantified;
        // The quantified display type still fills the map.
        Assert.NotEmpty(plateData.Plates.Single().Plate.Wells);
    }

    [AvaloniaFact]
    public async Task J19_WorkspaceFailsAndResetsSelectedItemsWithAReason()
    {
        var pm = await Open();
        var workspace = await Show<WorkspaceViewModel>(QcViews.Workspace, v => v.HasData);
        var historyBefore = pm.CurrentProject.GetAuditItems().Count();
        // S03's row is selected, then Ctrl-clicks add A1's column and the S04 A2 cell: 48 + 48 − 1
        // for the shared S03 A1 cell + 1 = 96 points.
        workspace.SelectSampleCommand.Execute(workspace.RowHeaders.Single(r => r.SampleName == "S03"));
        var a1 = workspace.ColumnHeaders.Single(c => c.Assay.LorlemexId == A1);
        a1.IsCtrlPressed = true;
        workspace.SelectAssayCommand.Execute(a1);
        var s04A2 = workspace.Data.SelectMany(r => r.DataCells).Single(c => c.Id.LorlemexId == A2 && c.Id.RowId.WellIndex == new WellIndex("A4"));
        s04A2.IsCtrlPressed = true;
        workspace.SelectDataPointCommand.Execute(s04A2);
        Assert.Equal("96 data points selected", workspace.SelectedItemsText);

        // Failing adds one audit item per selected item, three here: the sample, the assay and the
        // data point.
        await workspace.CommitChanges(new WorkspaceReasonResult("pipetting error", WorkSpaceAction.Fail));

        Assert.Equal(historyBefore + 3, pm.CurrentProject.GetAuditItems().Count());
        Assert.Contains(pm.CurrentProject.GetAuditItems(), a => a.AuditReason.StartsWith("Failed sample 'S03'") && a.AuditReason.EndsWith("pipetting error"));
        Assert.True(Plate(pm).Samples.Single(s => s.SampleId.Value == "S03").SampleQcFail.HasFlag(SampleQcFail.QcSampleManualFail));
        Assert.True(workspace.RowHeaders.Single(r => r.SampleName == "S03").IsManualFailed && a1.IsManualFailed && s04A2.IsManualFailed);
        Assert.Equal(("NaN", "1.75"), (workspace.LodData.Single().DataCells[0].Value, workspace.LodData.Single().DataCells[1].Value));

        // Reset needs no reason and removes the three manual fails, again with one audit item
        // each, leaving the plate's manual QC state empty.
        await workspace.CommitChanges(new WorkspaceReasonResult("", WorkSpaceAction.Reset));

        Assert.Equal(historyBefore + 6, pm.CurrentProject.GetAuditItems().Count());
        Assert.False(workspace.RowHeaders.Single(r => r.SampleName == "S03").IsManualFailed || a1.IsManualFailed || s04A2.IsManualFailed);
        var state = Plate(pm).GetManualQcState()!;
        Assert.Equal((0, 0, 0), (state.Samples.Count, state.Assays.Count, state.DataPoints.Count));
    }

    [AvaloniaFact]
    public async Task J19_WorkspaceAtPanelLevelShowsTheLodRowUnderItsAssays()
    {
        var pm = await Open(selectPlate: false);
        // Selecting the panel with no plate shows the workspace at panel level, where
        // ShowPlateName is set.
        pm.SelectItem(new PanelPlateStructure(new PanelId(Target48Files.PanelId), null), Guid.NewGuid());
        var workspace = await Show<WorkspaceViewModel>(QcViews.Workspace, v => v.HasData && v.ShowPlateName);
        var window = Render(workspace);
        // Window X position of the first control with the given class inside the named scroll
        // viewer.
        double Left(string scrollViewer, string cell) =>
            window.GetVisualDescendants().OfType<ScrollViewer>().Single(v => v.Name == scrollViewer)
                .GetVisualDescendants().OfType<Control>().First(c => c.Classes.Contains(cell)).TranslatePoint(default, window)!.Value.X;

        // The LOD row's first data cell must start where the first column header starts, so the
        // row lines up under its assays.
        Assert.Equal(Left("ColumnScrollViewer", "column-header"), Left("LodDataScrollViewer", "data"));
        window.Close();
    }

    [AvaloniaFact]
    public async Task J19_WorkspaceRefusesAutoFailedItemsAndReportsRepeats()
    {
        var pm = await Open();
        var workspace = await Show<WorkspaceViewModel>(QcViews.Workspace, v => v.HasData);
        var toasts = new List<string>();
        // The list is the messenger's weakly held recipient; the local keeps it alive until it is
        // unregistered at the end.
        WeakReferenceMessenger.Default.Register<ToastMessage>(toasts, (_, m) => toasts.Add(m.Message));
        var historyBefore = pm.CurrentProject.GetAuditItems().Count();

        // A7 and S02 already failed automatically, so failing them again adds no audit item and
        // shows no toast.
        workspace.SelectAssayCommand.Execute(workspace.ColumnHeaders.Single(c => c.Assay.DisplayName == "7. A7"));
        await workspace.CommitChanges(new WorkspaceReasonResult("r", WorkSpaceAction.Fail));
        workspace.SelectSampleCommand.Execute(workspace.RowHeaders.Single(r => r.SampleName == "S02"));
        await workspace.CommitChanges(new WorkspaceReasonResult("r", WorkSpaceAction.Fail));
        Assert.Equal(historyBefore, pm.CurrentProject.GetAuditItems().Count());
        Assert.Empty(toasts);

        workspace.SelectSampleCommand.Execute(workspace.RowHeaders.Single(r => r.SampleName == "S03"));
        // Failing S03 twice keeps the latest reason and reports the repeat in a toast; well A3
        // holds S03.
        await workspace.CommitChanges(new WorkspaceReasonResult("first", WorkSpaceAction.Fail));
        await workspace.CommitChanges(new WorkspaceReasonResult("second", WorkSpaceAction.Fail));
        Assert.StartsWith("Sample 'S03' in plate", toasts.Last());
        Assert.Equal("second", Plate(pm).GetManualQcState()!.GetSampleFailedReason(new WellIndex("A3")));
        // Resetting S05, never failed by hand, is reported as already cleared.
        workspace.SelectSampleCommand.Execute(workspace.RowHeaders.Single(r => r.SampleName == "S05"));
        await workspace.CommitChanges(new WorkspaceReasonResult("", WorkSpaceAction.Reset));
        Assert.Contains("already cleared", toasts.Last());
        WeakReferenceMessenger.Default.UnregisterAll(toasts);
    }

    [AvaloniaFact]
    public async Task J20_AmplificationCurvesOfTheSelectedWells()
    {
        await Open();
        var curves = await Show<AmplificationCurvesViewModel>(QcViews.AmpCurves, v => v.HasData);
        // The first row's first point is S01 A1, Ct 18.01.
        var s01A1 = curves.Data.First().DataPoints.First();
        Assert.Equal("18.01", s01A1.Data);

        curves.SelectDataPoint(s01A1.DataPointId, false);
        // The second call passes true, so the first point stays selected and two curves come back.
        curves.SelectDataPoint(curves.Data.Skip(1).First().DataPoints.First().DataPointId, true);

        // Curves are ordered by their value at index 17, i = 18 in RunFile, highest first: S01's
        // Ct 18.01 gives about 0.498, the other point's Ct 20.01 about 0.207.
        var selected = curves.GetAmp().OrderByDescending(c => c[17]).ToList();
        Assert.Equal([40, 40], selected.Select(c => c.Count));
        Assert.Equal(1 / (1 + Math.Exp(0.01 / 1.5)), selected[0][17], 0.001);
        Assert.Equal(1 / (1 + Math.Exp(2.01 / 1.5)), selected[1][17], 0.001);
    }

    [AvaloniaFact]
    public async Task J21_HeatMapSortsRowsOrColumnsAndShowsRawIntensities()
    {
        var pm = await Open();
        // Waits until a plot model exists; the same wait follows every display or sort change
        // below.
        var heatMap = await Show<HeatMapViewModel>(QcViews.HeatMap, v => v.HeatmapPlotViewModel is not null);
        Assert.True(heatMap.RawIntensityAvailable);
        heatMap.SelectedDisplayType = heatMap.DisplayTypes.Single(d => d.DisplayType == DisplayType.NpxValue);
        await Until(() => heatMap.HeatmapPlotViewModel is not null);
        var model = heatMap.HeatmapPlotViewModel!.Model;
        // With the y labels reversed, S01, S02 and S03 come first, and S01's first cell holds NPX
        // 3.
        Assert.Equal(["S01", "S02", "S03"], model.YLabels.Reverse().Take(3));
        var s01 = Array.IndexOf(model.YLabels.Reverse().ToArray(), "S01");
        Assert.Equal((3, 1), (model.RealValues[s01, 0], model.Intensities[s01, 0]));

        // Sorting by column reorders the rows so S01 is followed by S07 and S13.
        heatMap.SetSortOrderCol();
        await Until(() => heatMap.HeatmapPlotViewModel is not null);
        Assert.Equal(["S01", "S07", "S13"], heatMap.HeatmapPlotViewModel!.Model.YLabels.Reverse().Take(3));

        heatMap.SelectedDisplayType = heatMap.DisplayTypes.Single(d => d.DisplayType == DisplayType.RawIntensity1);
        await Until(() => heatMap.HeatmapPlotViewModel is not null);
        model = heatMap.HeatmapPlotViewModel!.Model;
        Assert.True(model.IsRawIntensity);
        var s03 = Array.IndexOf(model.YLabels.Reverse().ToArray(), "S03");
        var a1 = Array.IndexOf(model.XLabels, "1. A1");
        // The raw value equals RunFile's count for S03, A1 at i = 5.
        Assert.Equal(1000 + 30 + 1 + 25, model.RealValues[s03, a1]);

        // Switching to the panel level keeps the raw intensity display.
        pm.SelectItem(new PanelPlateStructure(new PanelId(Target48Files.PanelId), null), Guid.NewGuid());
        await Until(() => heatMap.HeatmapPlotViewModel?.Model.IsRawIntensity == true);
    }

    [AvaloniaFact]
    public async Task J22_DetectabilityShowsMissingFrequenciesAndTheLodTable()
    {
        await Open();
        var detectability = await Show<DetectabilityViewModel>(QcViews.Detectability, v => v.HasData);
        var table = detectability.DetectabilityPlotTable;
        // A1's percentages are over 40 samples: 2.5% is 1 sample and 95% is 38.
        var a1 = table.MissingFrequencyModels.Single(m => m.DisplayName.EndsWith("A1")).Frequencies;
        Assert.Equal((2.5, 95, 2.5), (a1.ValidData, a1.OutsideLoq, a1.MissingData));
        // The panel is quantified (ABS_Q): OutsideLoq counts values outside the quantification range.
        Assert.Equal("% <> LOQ", table.OutsideLoqLegendItemText);
        // The LOD table holds one row, for the plate.
        var plateRow = table.DataSource.Single();
        Assert.Equal(("PLATE1", "1.75", "NaN"), (plateRow.PlateName, plateRow.LodEntries[0].Value, plateRow.LodEntries[6].Value));
    }

    [AvaloniaFact]
    public async Task J23_PlateVariationPlotsTheSampleSumsPerPlate()
    {
        await Open();
        var variation = await Show<PlateVariationViewModel>(QcViews.PlateVariation, v => v.CurrentSelectionHasData);
        var box = variation.PlateVariationPlotViewModel.BoxPlotInfo.BoxPlotInfos.Single();
        Assert.Equal("PLATE1", box.PlateId.Value);
        var sums = box.SampleSumCoordinates.ToDictionary(c => c.Key.Value, c => c.Value.Y);
        Assert.Equal((135.0, 47.0), (Math.Round(sums["S01"], 6), Math.Round(sums["S03"], 6)));

        // With Ct values and one assay chosen, each sum is that sample's A1 Ct alone: 18.01 for
        // S01 and 20.01 for S03.
        variation.DisplayType = DisplayType.CtValue;
        variation.SelectedAssayName = "1. A1";
        sums = variation.PlateVariationPlotViewModel.BoxPlotInfo.BoxPlotInfos.Single().SampleSumCoordinates.ToDictionary(c => c.Key.Value, c => c.Value.Y);
        Assert.Equal((18.01, 20.01), (Math.Round(sums["S01"], 6), Math.Round(sums["S03"], 6)));
    }

    /// <summary>An IStorageFile at a path, as the save picker hands the view model.</summary>
    public class StorageFileAt : DispatchProxy
    {
        /// <summary>
        /// DispatchProxy.Create builds the proxy as a subclass of this type, which is why J24 can
        /// cast it and set this field.
        /// </summary>
        public Uri Path = null!;
        /// <summary>
        /// Only the Path getter answers; every other interface member returns null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name == "get_Path" ? Path : null;
    }

    [AvaloniaFact]
    public async Task J24_HistoryListsTheChangesAndExportsTheCsv()
    {
        var pm = await Open();
        var overview = await Show<OverviewViewModel>(QcViews.Overview);
        overview.Comment = "checked";
        // Saving notes adds the audit item that later ends the history.
        overview.SetInternalNotes();
        var history = await Show<HistoryViewModel>(QcViews.History);
        var window = Render(history);
        var rows = window.GetVisualDescendants().OfType<DataGrid>().Single(g => g.Name == "HistoryTable").ItemsSource.Cast<Models.History.HistoryModel>().ToList();
        // The grid rows follow the project's audit items one to one and in order.
        Assert.Equal(pm.CurrentProject.GetAuditItems().Select(a => a.AuditReason), rows.Select(r => r.Event));
        Assert.Equal("Internal notes changed from '' to 'checked'", rows.Last().Event);
        window.Close();

        var path = Path.Combine(Directory.CreateTempSubdirectory("history").FullName, "history.csv");
        // The proxy implements IStorageFile and reports only the temporary path, which the export
        // writes to.
        var file = DispatchProxy.Create<IStorageFile, StorageFileAt>();
        ((StorageFileAt)(object)file).Path = new Uri(path);
        await history.ExportHistoryLogAsync(file);
        var lines = File.ReadAllLines(path);
        // The CSV holds a header line plus one line per history row, and its last line names the
        // InternalNotesChanged action.
        Assert.Equal(rows.Count + 1, lines.Length);
        Assert.Contains("InternalNotesChanged", lines.Last());
    }
}
