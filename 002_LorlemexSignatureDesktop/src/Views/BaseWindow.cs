/*
 * Replaces the desktop application's main window with a new window opened at this window's screen
 * position, then closes this window. The new window is either resolved by type through
 * App.GetService or is a LauncherView built with optional arguments. Without a classic desktop
 * lifetime, nothing new opens.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using System;

namespace Lorlemex.Signature.Desktop.Views;

/// <summary>
/// Boilerplate Avalonia.Window which allows users to quickly define the type of Window that they are
/// </summary>
public abstract class BaseWindow : Window
{
    protected void LaunchNewWindow<TWindow>() where TWindow : BaseWindow
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var window = App.GetService<TWindow>();

            if (window == null)
            {
                // Thrown before MainWindow is touched, so a failed resolve leaves the current
                // window open.
                throw new InvalidOperationException($"Failed to resolve window type: {typeof(TWindow).Name}");
            }

            desktop.MainWindow = window;
            desktop.MainWindow.Position = Position;
            desktop.MainWindow.Show();
        }

        // Runs whether or not a replacement was shown.
        Close();
    }
    protected void LaunchNewLauncher(string[]? args = null)
    {
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new LauncherView(args);
            desktop.MainWindow.Position = Position;
            desktop.MainWindow.Show();
        }

        Close();
    }
}
