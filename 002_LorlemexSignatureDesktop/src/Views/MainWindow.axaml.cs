/*
 * Wires the main window to its view model and turns the top-bar menu hotkeys into key bindings on
 * both the window and any flyout popup hosting those items. On detach it tells the view model to
 * unregister everything, and it opens either the onboarding window or the launcher.
 */
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.ViewModels;


namespace Lorlemex.Signature.Desktop.Views;


public partial class MainWindow : TrackableWindow
{
    public MainWindow(ProjectManager projectManager, IConfirmationService confirmationService)
        : base(projectManager, confirmationService)
    {
        DataContext = App.GetService<MainWindowViewModel>();
        InitializeComponent();
        // Runs after InitializeComponent because it reads TopBar menu items created there.
        RegisterHotKeys();
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        // Any other DataContext throws before base cleanup runs.
        if (DataContext is MainWindowViewModel viewModel)
            viewModel.UnregisterAll();
        else
            throw new SignatureException("Invalid DataContext DataContext");
        base.OnDetachedFromVisualTree(e);
    }

    public void LaunchNewLauncher(bool startupFlow)
    {
        // False opens onboarding; true calls the other overload with null.
        if (!startupFlow)
        {
            LaunchNewOnBoardingFlow();
            return;
        }

        LaunchNewLauncher(null);
    }

    private void LaunchNewOnBoardingFlow()
    {
        LaunchNewWindow<OnBoardingView>();
    }

    private void RegisterHotKeys()
    {
        foreach (var menuItem in new List<MenuItem>
            { TopBar.NewProjectMenuItem, TopBar.OpenProjectMenuItem, TopBar.SaveProjectMenuItem, TopBar.QuitMenuItem, TopBar.CloseProjectMenuItems })
        {
            // Each item's HotKey becomes a window-wide shortcut running the same command.
            KeyBindings.Add(new KeyBinding{ Gesture = menuItem.HotKey, Command = menuItem.Command });

            menuItem.AttachedToLogicalTree += (s, e) =>
            {
                // add key bindings for the context menu entries as well
                var popup = e.Source?.FindLogicalAncestorOfType<MenuFlyoutPresenter>();
                popup?.KeyBindings.Add(new KeyBinding { Gesture = menuItem.InputGesture, Command = menuItem.Command });
            };

            // The popup handler reads InputGesture, which is copied from HotKey here.
            menuItem.InputGesture = menuItem.HotKey;
        }
    }
}
