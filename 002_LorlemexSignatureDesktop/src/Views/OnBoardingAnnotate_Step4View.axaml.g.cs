using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls;

namespace Lorlemex.Signature.Desktop.Views
{
  public partial class OnBoardingAnnotate_Step4View : ViewBase
  {
    public OnBoardingAnnotate_Step4View()
    {
      InitializeComponent(true);
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
      base.OnLoaded(e);
      (DataContext as OnBoardingAnnotate_Step4ViewModel ?? throw new InvalidOperationException()).Init();
    }

    private async void CreateProjectClick(object sender, RoutedEventArgs e)
    {
      bool saveSuccess = false;
      var viewModel = this.GetDataContext<OnBoardingAnnotate_Step4ViewModel>();
      if (viewModel == null)
      {
        return;
      }

      var onBoardingView = (OnBoardingView)TopLevel.GetTopLevel(this);
      string path = await TopLevelExtensions.ValidateProjectDirectory(TopLevel.GetTopLevel(onBoardingView), new TopLevelExtensions.CheckOverwrite(onBoardingView.OverwriteExistingProject));
      if (path == "")
      {
        return;
      }

      if (await viewModel.IsRunsImportedAsync())
      {
        saveSuccess = await onBoardingView.SaveProjectAsync(path);
      }

      if (!saveSuccess)
      {
        return;
      }

      var toast = new ToastMessage("Project created successfully!", AlertType.Success);
      onBoardingView.GoToMainWindow(toast);
    }
  }
}
