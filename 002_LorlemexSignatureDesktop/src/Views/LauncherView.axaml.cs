/*
 * Launcher window that takes its view model from the app's services, passes any command-line
 * arguments on for a headless start, and opens the main window or onboarding view.
 */
using System.Diagnostics.CodeAnalysis;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;

namespace Lorlemex.Signature.Desktop.Views;

public partial class LauncherView : BaseWindow
{
    public LauncherView(string[]? args = null)
    {
        InitializeComponent();

        DataContext = App.GetService<LauncherViewModel>();

        // Null or empty args skip the headless start.
        if (DataContext is LauncherViewModel viewModel && args != null && args.Length > 0)
        {
            viewModel.StartHeadless(args);
        }
    }

    public void LaunchNewMainWindow()
    {
        LaunchNewWindow<MainWindow>();
    }

    public void LaunchWizard()
    {
        LaunchNewWindow<OnBoardingView>();
    }
}
