using Avalonia;
using System.Reflection;
using Avalonia.Headless;
using Lorlemex.Signature.Desktop;
using Lorlemex.Signature.Desktop.Extensions;
using Microsoft.Extensions.Logging;

[assembly: AvaloniaTestApplication(typeof(Lorlemex.Signature.Desktop.Tests.TestAppBuilder))]
// The tests share one App, host and ProjectManager, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorlemex.Signature.Desktop.Tests;

/// <summary>
/// The program's App on Avalonia's headless platform, with its settings, logs and panel data files
/// in a fresh data folder, and the desktop lifetime the program runs under.
/// </summary>
public class TestAppBuilder
{
    public static readonly string DataHome = Directory.CreateTempSubdirectory("npx-signature").FullName;

    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        return AppBuilder.Configure<App>()
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
            // The exception helpers log through the program's logger, as Program.InitiateServices sets
            // it; the unobserved-task handler it also adds opens error dialogs, which need the main
            // window this session lacks, so only the logger is set.
            .AfterSetup(_ => typeof(ExceptionExtensions).GetField("s_logger", BindingFlags.NonPublic | BindingFlags.Static)!
                .SetValue(null, App.GetService<ILogger>()));
    }

    /// <summary>
    /// The headless session gives the App no desktop lifetime, so the settings that
    /// OnFrameworkInitializationCompleted reads under that lifetime are set up the same way here.
    /// </summary>
    public static void InitSettings()
    {
        if (App.SettingsManager is null)
            typeof(App).GetMethod("InitSettings", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
    }
}
