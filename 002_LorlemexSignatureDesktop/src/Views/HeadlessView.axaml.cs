/*
 * When loaded, opens an existing project through the view model, then has the enclosing launcher
 * window launch the main window; any exception is handled and the welcome view is opened instead.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class HeadlessView : ViewBase
    {
        public HeadlessView()
        {
            InitializeComponent();
        }

        protected override async void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            // A data context that isn't a HeadlessViewModel throws here, outside the try, so the
            // welcome-view fallback is skipped.
            HeadlessViewModel? viewModel = DataContext as HeadlessViewModel ?? throw new InvalidOperationException();
            TopLevel? topLevel = TopLevel.GetTopLevel(this);
            try
            {
                await viewModel.OpenExistingProject();

                ((LauncherView)topLevel!).LaunchNewMainWindow();
            }
            catch (Exception ex)
            {
                ex.Handle();
                viewModel.OpenWelcomeView();
            }
        }
    }
}
