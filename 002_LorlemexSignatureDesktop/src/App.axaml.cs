/*
 * Starts the dependency-injection host as soon as the Avalonia application object is created, adds
 * compiled styles and help texts after the XAML loads, and then, for a classic desktop lifetime,
 * loads user settings and opens either the launcher or the user agreement window. GetService is
 * the static way other code resolves registered services; it works only once App.Current is this
 * App, whose constructor has already built and started the host. SettingsManager is static and
 * stays null until OnFrameworkInitializationCompleted has run InitSettings.
 */
using System;
using System.Globalization;
using System.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;

using CompiledAvaloniaXaml;

using CommunityToolkit.Mvvm.ComponentModel;

using Microsoft.Extensions.Hosting;

using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;
using Lorlemex.Signature.Settings;

namespace Lorlemex.Signature.Desktop;

public class App : Application
{
    public static SettingsManager? SettingsManager { get; private set; }
    private IHost AppHost { get; }

    public App()
    {
        // Building the host runs Program.ConfigureServices, which sets up logging, creates the
        // application folders and imports panel data, so all of that happens before any XAML is
        // loaded.
        AppHost = Program.BuildAppHost();

        AppHost.Start();
    }

    /// <summary>
    /// The program's own styles and the SampleQcHelpText help text exist only as compiled code
    /// (CompiledAvaloniaXaml.AppXaml); they are added after the XAML has loaded, because they look up the
    /// converters and the Verity theme's brushes that it brings.
    /// </summary>
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

        var serviceProvider = new AppServiceProvider(this);
        var appStyles = new Styles();
        AppXaml.AddAppStyles(serviceProvider, appStyles);
        Styles.Add(appStyles);

        var helpTexts = new ResourceDictionary();
        AppXaml.AddHelpTexts(serviceProvider, helpTexts);
        Resources.MergedDictionaries.Add(helpTexts);
    }

    /// <summary>
    /// Resolves T from the host: throws InvalidOperationException while App.Current is not an App,
    /// and ArgumentException when T is not registered or the resolved object is not a T.
    /// </summary>
    public static T GetService<T>()
    {
        if (Current is not App app)
        {
            throw new InvalidOperationException("App is not yet initialized");
        }

        if (app.AppHost.Services.GetService(typeof(T)) is T service)
        {
            return service;
        }

        throw new ArgumentException($"{typeof(T)} needs to be registered in ConfigureServices");
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Sets the culture of the resource strings to the current culture before any window is
        // created.
        Assets.Resources.Culture = CultureInfo.CurrentCulture;
        BrushProvider.Initialize();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            ConfigureCtk();

            InitSettings();
            Window? mainWindow = null;
            // Acceptance is checked against the settings just loaded and saved; a different app
            // version or login name sends the user to the agreement window instead of the
            // launcher.
            if (SettingsManager.CurrentSettings.Licensing.IsUserAccepted(SettingsManager.CurrentSettings))
            {
                mainWindow = new LauncherView(desktop.Args!);
            }
            else
            {
                mainWindow = new UserAgreementMainWindow(desktop.Args);
            }

            desktop.MainWindow = mainWindow;

            // Hooked only for desktop lifetimes; UI-thread exceptions are passed to Handle and
            // then marked handled so the dispatcher does not rethrow them.
            Dispatcher.UIThread.UnhandledException += UnhandledExceptionHandler.HandleDispatcherUnhandledExceptions;
        }

        base.OnFrameworkInitializationCompleted();
    }

    private void ConfigureCtk()
    {
        //Default Validators plugin to avoid duplicated validations. CTK provides its own validations implementation
        foreach (Avalonia.Data.Core.Plugins.DataAnnotationsValidationPlugin toRemove in BindingPlugins.DataValidators.OfType<DataAnnotationsValidationPlugin>().ToArray())
        {
            // ToArray copies the matching plugins first, because removing from DataValidators
            // while enumerating it directly would throw.
            BindingPlugins.DataValidators.Remove(toRemove);
        }
    }
    private static void InitSettings()
    {
        // Creates another ApplicationConfig, which recomputes the same paths and ensures the
        // folders exist; defaults are applied and the settings are written back on every start.
        SettingsManager = new SettingsManager(new ApplicationConfig().UserLocalAppData);
        SettingsManager.CurrentSettings.SetAppDefaults();
        SettingsManager.SaveSettings();
    }

    private static class UnhandledExceptionHandler
    {
        internal static void HandleDispatcherUnhandledExceptions(object? s, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Exception.Handle();
            e.Handled = true;
        }
    }
}
