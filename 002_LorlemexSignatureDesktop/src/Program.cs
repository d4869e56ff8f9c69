/*
 * Entry point that starts Avalonia with a classic desktop lifetime and builds the
 * Microsoft.Extensions hosting container that App uses. Building the host configures the Serilog
 * file logger, creates the application folders, imports panel data from the local data folder and
 * registers view models, views and services, shared ones as singletons and per-use ones as
 * transients. After Avalonia setup, InitiateServices resolves the logger and config from that
 * host, so it depends on App having already built and started it.
 */
using System;
using System.IO;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Logging;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core.Services;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;

using Serilog;
using Serilog.Core;

using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Lorlemex.Signature.Desktop;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        try
        {
            // Makes relative paths resolve against the executable's folder rather than the folder
            // the program was launched from.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The application shuts down when the main window closes, even if other windows remain
            // open.
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnMainWindowClose);
        }
        catch (Exception ex)
        {
            // An exception escaping Avalonia is written as fatal; the finally block flushes
            // buffered log events before the process exits.
            Log.Fatal(ex, ex.Message);
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }

    static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<App>()
           .UsePlatformDetect()
           .LogToTrace(LogEventLevel.Warning)
           .AfterSetup(InitiateServices);
    }

    /// <summary>
    /// Called from the App constructor; ConfigureServices runs during Build.
    /// </summary>
    public static IHost BuildAppHost()
    {
        return Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
           .ConfigureServices(ConfigureServices)
           .Build();
    }

    private static void ConfigureServices(IServiceCollection services)
    {
        var appConfig = new ApplicationConfig();
        services.AddSingleton(appConfig);

        // Sets the global Serilog logger, which Main's Fatal and CloseAndFlush also use.
        Log.Logger = CreateLogger(appConfig);
        var microsoftLogger = new Serilog.Extensions.Logging.SerilogLoggerFactory(Log.Logger);
        var logger = microsoftLogger.CreateLogger("Desktop");
        logger.LogInformation("Starting application version {version}", AppInfo.SoftwareVersion);
        // The factory returns the same logger instance each time, so this transient registration
        // still yields one shared ILogger.
        services.AddTransient(_ => logger);

        // Panel data is imported here, during host build, so it is loaded before the first window
        // is created.
        ConfigurePanelService(services, appConfig, logger);
        

        //Register ViewModels
        services.AddTransient<MainWindowViewModel>();
        // Singletons are shared by every consumer; the transient registrations give a new instance
        // on each resolution.
        services.AddSingleton<IMessageHub, MessageHub>();
        services.AddSingleton<ProjectManager>();
        services.AddSingleton<SidebarCollapseService>();
        services.AddSingleton<IProjectService, ProjectService>();
        services.AddSingleton<IsBusyService>();
        services.AddSingleton<OverlayViewSwitcher>();
       
        services.AddTransient<LauncherViewModel>();
        services.AddTransient<OnBoardingViewModel>();
        services.AddTransient<SideBarViewModel>();
        services.AddTransient<TopBarViewModel>();
        services.AddTransient<BottomBarViewModel>();
        services.AddTransient<IExportService, ExportService>();
        services.AddTransient<ApplicationService>();

        //Register new Dialogs Service
        services.AddSingleton<IConfirmationService, ConfirmationService>();

        //Register Specific Views
        services.AddTransient<MainWindow>();
        services.AddTransient<OnBoardingView>();
    }

    private static void ConfigurePanelService(IServiceCollection services, ApplicationConfig appConfig, ILogger logger)
    {
        var panelRepository = new PanelDtoRepository(true);

        AppDomain.CurrentDomain.SetData("LocalDatafilesFolder", appConfig.LocalDatafilesFolder);
        string[] datafile = AcceptedFileTypes.GetAcceptedFiles(appConfig.LocalDatafilesFolder);
        panelRepository.ImportPanelData(datafile, logger);

        // Registered as an existing instance, so every PanelService receives this already filled
        // repository.
        services.AddSingleton<IPanelDtoRepository>(panelRepository);

        services.AddTransient<IPanelService, Core.Services.PanelService>();
    }

    private static Serilog.Core.Logger CreateLogger(ApplicationConfig applicationConfig)
    {
        var filePath = Path.Join(applicationConfig.LogFolder, "log_.txt");
        // Daily rolling makes Serilog insert the date after log_, giving one file per day; shared:
        // true lets several processes write to the same file.
        return new LoggerConfiguration().WriteTo
            .File(filePath, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", shared: true, rollingInterval: RollingInterval.Day)
            .CreateLogger();
    }

    private static void InitiateServices(AppBuilder appBuilder)
    {
        // Both services come from the host that App's constructor started.
        App.GetService<ILogger>().Configure(App.GetService<ApplicationConfig>());
    }

    
}
