/*
 * Drives the desktop launcher end to end under Avalonia's headless xUnit runner. Most tests go
 * through AsProgram, which uses reflection to plug a new classic desktop lifetime into the already
 * running App and runs Program's service setup. Restart then mimics a program start by calling
 * OnFrameworkInitializationCompleted, which chooses the main window from the stored licence state.
 * A log sink collects binding warnings so that a broken view binding fails the test. Settings,
 * services and the Datafiles folder are shared between tests, so files are deleted and acceptance
 * is reset in finally blocks.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Documents;
using Avalonia.Headless.XUnit;
using Avalonia.Logging;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;
using Lorlemex.Signature.Tests.Helpers;
using Lorlemex.Verity.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace Lorlemex.Signature.Desktop.Tests;

/// <summary>
/// The launcher jobs: licence agreement, panel data files at start and through "Manage panel data
/// files", the About view and the error dialog, with the App started as Program.Main starts it.
/// </summary>
public class LauncherJobsTests
{
    [AvaloniaFact]
    public Task AgreementIsTheMainWindowUntilAcceptedForThisVersion() => AsProgram(false, desktop =>
    {
        // Program.Main ends the program when the main window closes.
        Assert.IsType<UserAgreementMainWindow>(desktop.MainWindow);
        // Accepting stores an acceptance for the current version, so the next initialization opens
        // the launcher instead of the agreement.
        Restart(desktop, accepted: true);
        Assert.IsType<LauncherView>(desktop.MainWindow);

        // An acceptance saved for another version counts as none; passing null to Restart keeps
        // this saved value instead of resetting the settings.
        App.SettingsManager!.CurrentSettings.Licensing.AcceptedAppVersion = "0.9.0";
        App.SettingsManager.SaveSettings();
        Restart(desktop, accepted: null);
        Assert.IsType<UserAgreementMainWindow>(desktop.MainWindow);
        return Task.CompletedTask;
    });

    [AvaloniaFact]
    public void PanelFilesInTheDatafilesFolderAreLoadedAtStartAndABrokenOneIsSkipped()
    {
        // Files are written before the host is built, so the panel service finds them during
        // BuildAppHost.
        var folder = App.GetService<ApplicationConfig>().LocalDatafilesFolder;
        string[] files = [Path.Combine(folder, "panel_J2.dat"), Path.Combine(folder, "broken_J2.xml"), Path.Combine(folder, "other_J2.xml")];
        // The first file is encrypted with two versions, the second is truncated XML, and the
        // third is plain XML; the broken one must not stop the other two from loading.
        File.WriteAllBytes(files[0], PanelFiles.Encrypt(PanelFiles.Xml("P0202", "T48JTS", versions: [1, 2])));
        File.WriteAllText(files[1], "<panels>");
        File.WriteAllText(files[2], PanelFiles.Xml("P0203", "X48JTO", "EXPLORE"));
        try
        {
            using var host = Program.BuildAppHost();
            var panels = host.Services.GetRequiredService<IPanelService>().GetAllPanels();
            Assert.Equal([1, 2], panels.Where(p => p.PanelId.Value == "P0202").Select(p => p.PanelVersion.Value));
            // A panel of a product the program does not know is not offered as a project type.
            var productTypes = host.Services.GetRequiredService<IPanelService>().GetAvailableProductTypes();
            Assert.Contains(ProductType.Target48, productTypes);
            Assert.DoesNotContain(ProductType.None, productTypes);
        }
        finally
        {
            // Cleanup runs even when an assertion fails, because other tests read the same folder.
            foreach (var file in files)
                File.Delete(file);
        }
    }

    [AvaloniaFact]
    public Task ImportedPanelIsListedWithPagedVersionsKeptForTheNextStartAndATamperedOneIsRefused() => AsProgram(true, async desktop =>
    {
        // Once the licence is accepted, the launcher's DataContext drives page navigation and
        // starts on the welcome page.
        var launcher = (LauncherViewModel)desktop.MainWindow!.DataContext!;
        var welcome = Assert.IsType<WelcomeViewModel>(launcher.CurrentPage);
        welcome.ShowPanelDataFilesViewCommand.Execute(null);
        var page = Assert.IsType<PanelDataFilesViewModel>(launcher.CurrentPage);
        // Running queued jobs lets the view for the new page be created before it is looked up.
        Dispatcher.UIThread.RunJobs();
        Assert.Single(desktop.MainWindow.GetLogicalDescendants().OfType<PanelDataFilesView>());

        // Twelve versions at ten per page: page one shows 1 to 10, TotalPages is 2, and NextPage
        // shows 11 and 12.
        var file = PanelFiles.WriteTemp("panels_J3.xml", PanelFiles.Xml("P0303", "T48JTR", versions: [.. Enumerable.Range(1, 12)]));
        await Import(page, file);
        var row = Assert.Single(page.PanelDataList, p => p.Id == "P0303");
        Assert.Equal((12, 2), (row.VersionsCount, row.PageNavigationInfo.TotalPages));
        Assert.Equal(Enumerable.Range(1, 10), row.Versions.Select(v => v.Version));
        Assert.All(row.Versions, v => Assert.Equal(6, v.AssayCount));
        page.NextPageCommand.Execute(row.PageNavigationInfo);
        Assert.Equal([11, 12], row.Versions.Select(v => v.Version));

        // The next start loads the copy the import left in the Datafiles folder.
        Assert.True(File.Exists(Path.Combine(App.GetService<ApplicationConfig>().LocalDatafilesFolder, "panels_J3.xml")));
        // A new host on the same folder acts as the next start, and it must read all twelve
        // versions back from the copied file.
        using (var host = Program.BuildAppHost())
            Assert.Equal(12, host.Services.GetRequiredService<IPanelService>().GetAllPanels().Count(p => p.PanelId.Value == "P0303"));

        // Changing a unit after the XML is built breaks its checksum, so the import must raise a
        // dialog and leave no copy in the folder.
        var tampered = PanelFiles.WriteTemp("tampered_J3.xml", PanelFiles.Xml("P0304", "T48JTM").Replace("pg/mL", "ng/mL"));
        await Import(page, tampered);
        var dialog = OpenDialog(desktop);
        Assert.Contains("Checksum validation failed", dialog.Body);
        dialog.PrimaryCommand!.Execute(null);
        Assert.DoesNotContain(page.PanelDataList, p => p.Id == "P0304");
        Assert.False(File.Exists(Path.Combine(App.GetService<ApplicationConfig>().LocalDatafilesFolder, "tampered_J3.xml")));

        // After RemoveCommand the launcher must be back on the welcome page, which still reports
        // available panel files.
        page.RemoveCommand.Execute(null);
        Assert.True(Assert.IsType<WelcomeViewModel>(launcher.CurrentPage).AnyPanelDataFilesAvailable);
    });

    [AvaloniaFact]
    public void AboutViewShowsTheVersionThroughTheViewLocator()
    {
        // No template is given here, so the view model as content must be turned into AboutView by
        // the app's view locator.
        var window = new Window { Content = new ContentControl { Content = new AboutViewModel() } };
        window.Show();
        var about = Assert.Single(window.GetLogicalDescendants().OfType<AboutView>());
        // Text may sit in Inlines as Run elements or in Text, so both forms are read before
        // matching.
        var texts = about.GetLogicalDescendants().OfType<TextBlock>()
            .Select(t => t.Inlines?.Count > 0 ? string.Concat(t.Inlines.OfType<Run>().Select(r => r.Text)) : t.Text).ToList();
        Assert.Contains(texts, t => t!.Contains(AppInfo.SoftwareVersion));
        Assert.Contains(Assets.Resources.AboutLicenseAgreement, texts);
        window.Close();
    }

    [AvaloniaFact]
    public Task UnexpectedErrorShowsOneErrorDialogWhoseLogButtonFailsGracefullyWithoutAnOpener() => AsProgram(true, desktop =>
    {
        // Throwing inside a posted job makes an unhandled dispatcher exception, which the App's
        // handler turns into an error dialog and a log entry.
        Dispatcher.UIThread.Post(() => throw new FileNotFoundException("lost.xml"));
        Dispatcher.UIThread.RunJobs();
        // The dispatcher operation's faulted task reaches the unobserved-task handler as well.
        GC.Collect();
        // Waiting for finalizers raises UnobservedTaskException now, and the single owned window
        // checked below shows that the two handlers together open only one dialog.
        GC.WaitForPendingFinalizers();
        var dialog = OpenDialog(desktop);
        Assert.Single(desktop.MainWindow!.OwnedWindows);
        Assert.Contains(nameof(FileNotFoundException), dialog.Body);
        Assert.Equal("View error log", dialog.PrimaryButtonText);
        // Exactly one log file is expected, and it must hold the exception's message.
        Assert.Contains("lost.xml", File.ReadAllText(Directory.GetFiles(App.GetService<ApplicationConfig>().LogFolder).Single()));

        // With no program found to open the log, the failure is shown in a further error dialog.
        var path = Environment.GetEnvironmentVariable("PATH");
        // An empty PATH leaves nothing to open the log with, so the button's action fails with a
        // Win32Exception. PATH is restored in finally so that later tests are unaffected.
        Environment.SetEnvironmentVariable("PATH", "");
        try
        {
            dialog.PrimaryCommand!.Execute(null);
            Dispatcher.UIThread.RunJobs();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
        var second = OpenDialog(desktop);
        Assert.Contains("Win32Exception", second.Body);
        // After the second dialog is dismissed, no owned windows remain, so the first dialog was
        // already closed when its button ran.
        second.SecondaryCommand!.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Empty(desktop.MainWindow.OwnedWindows);
        return Task.CompletedTask;
    });

    // Program sets the lifetime before the App is set up; the headless session has set it up already.
    private static readonly FieldInfo Lifetime = typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance)!;

    /// <summary>
    /// A delegate to the same static method compares equal, so removing a delegate built from this
    /// MethodInfo detaches the App's subscription.
    /// </summary>
    private static readonly MethodInfo DispatcherHandler = typeof(App).GetNestedType("UnhandledExceptionHandler", BindingFlags.NonPublic)!
        .GetMethod("HandleDispatcherUnhandledExceptions", BindingFlags.NonPublic | BindingFlags.Static)!;

    /// <summary>
    /// Starts the App as Program.Main does (desktop lifetime, AfterSetup step, licence accepted or
    /// not), fails on any binding error logged meanwhile, and undoes the start for the other tests.
    /// </summary>
    private static async Task AsProgram(bool accepted, Func<ClassicDesktopStyleApplicationLifetime, Task> job)
    {
        // The headless session has already created and set up the App, so only the lifetime is
        // swapped in.
        var app = (App)Application.Current!;
        var desktop = new ClassicDesktopStyleApplicationLifetime();
        var sink = new BindingErrors();
        Logger.Sink = sink;
        Lifetime.SetValue(app, desktop);
        // Program's private service setup runs here, as Main would run it before the window opens.
        typeof(Program).GetMethod("InitiateServices", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [null]);
        try
        {
            Restart(desktop, accepted);
            await job(desktop);
            // A binding warning logged during the job fails the test even when all other
            // assertions passed.
            Assert.Empty(sink.Messages);
        }
        finally
        {
            desktop.MainWindow?.Close();
            // Both exception handlers are detached so that a later test's errors do not reach this
            // start's handlers.
            Dispatcher.UIThread.UnhandledException -= DispatcherHandler.CreateDelegate<DispatcherUnhandledExceptionEventHandler>();
            TaskScheduler.UnobservedTaskException -= typeof(ExceptionExtensions).GetMethod("TaskScheduler_UnobservedTaskException", BindingFlags.NonPublic | BindingFlags.Static)!
                .CreateDelegate<EventHandler<UnobservedTaskExceptionEventArgs>>();
            // The lifetime slot and the log sink are cleared, and acceptance is reset, leaving the
            // App as the headless session set it up.
            Lifetime.SetValue(app, null);
            Logger.Sink = null;
            SetAccepted(false);
        }
    }

    /// <summary>A new start of the program on the same data folder; accepted null keeps the stored settings.</summary>
    private static void Restart(ClassicDesktopStyleApplicationLifetime desktop, bool? accepted)
    {
        if (accepted is { } value)
            SetAccepted(value);
        var previous = desktop.MainWindow;
        // Detaching before each initialization keeps one subscription when initialization attaches
        // the handler again, so one error still gives one dialog.
        Dispatcher.UIThread.UnhandledException -= DispatcherHandler.CreateDelegate<DispatcherUnhandledExceptionEventHandler>();
        Application.Current!.OnFrameworkInitializationCompleted();
        // The new window opens before the old one closes, so a main window stays open the whole
        // time.
        desktop.MainWindow!.Show();
        previous?.Close();
    }

    private static void SetAccepted(bool accepted)
    {
        // Settings are reloaded and set to defaults with acceptance cleared, so AcceptAgreement
        // records it afresh for the current version.
        TestAppBuilder.InitSettings();
        var settings = App.SettingsManager!.CurrentSettings;
        settings.SetAppDefaults();
        settings.Licensing.Accepted = false;
        if (accepted)
            settings.Licensing.AcceptAgreement(settings);
        App.SettingsManager.SaveSettings();
    }

    /// <summary>
    /// Calls the private import directly with a path and returns its task so the caller can await
    /// the whole import.
    /// </summary>
    private static Task Import(PanelDataFilesViewModel page, string path) => (Task)typeof(PanelDataFilesViewModel)
        .GetMethod("ImportPanelDataFile", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(page, [path])!;

    private static Dialog OpenDialog(IClassicDesktopStyleApplicationLifetime desktop)
    {
        Dispatcher.UIThread.RunJobs();
        // The newest owned window holds the Dialog whose body and commands the tests inspect;
        // pending jobs are run first so it exists.
        return (Dialog)Assert.IsType<DialogWindow>(desktop.MainWindow!.OwnedWindows.Last()).Content!;
    }

    private class BindingErrors : ILogSink
    {
        public List<string> Messages { get; } = [];
        /// <summary>
        /// Only warnings and errors from the binding area are collected.
        /// </summary>
        public bool IsEnabled(LogEventLevel level, string area) => level >= LogEventLevel.Warning && area == LogArea.Binding;
        public void Log(LogEventLevel level, string area, object? source, string messageTemplate) => Messages.Add(messageTemplate);
        /// <summary>
        /// The property values are appended so the recorded message shows which binding failed.
        /// </summary>
        public void Log(LogEventLevel level, string area, object? source, string messageTemplate, params object?[] propertyValues) =>
            Messages.Add($"{messageTemplate} {string.Join(", ", propertyValues)}");
    }
}
