using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Lorlemex.Verity.Controls;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Assets;

namespace Lorlemex.Signature.Desktop.Views;

public partial class OnBoardingSelectPanelData_Step2View: ViewBase
{

    public OnBoardingSelectPanelData_Step2View() 
    {
        Initialized += OnDataContextChanged;
        DataContextChanged += OnDataContextChanged;
        InitializeComponent();
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (IsInitialized && DataContext != null)
        {
            ((OnBoardingSelectPanelData_Step2ViewModel)DataContext)!.Initialization();
        }
    }

    private async void SaveProject(object? sender, RoutedEventArgs e)
    {
        var onBoardingView = (OnBoardingView)TopLevel.GetTopLevel(this)!;

        var directory = await TopLevel.GetTopLevel(onBoardingView)!.ValidateProjectDirectory(onBoardingView.OverwriteExistingProject);

        if (directory == string.Empty)
        {
            return;
        }

        if(await onBoardingView.SaveProjectAsync(directory) == false)
        {
            return;
        }

        var toastMessage = new ToastMessage(
            message: "Project created successfully!",
            AlertType.Success
        );

        onBoardingView.GoToWelcomeWindow(toastMessage);
    }
}
