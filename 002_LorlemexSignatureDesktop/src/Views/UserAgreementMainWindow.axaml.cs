/*
 * Shows the licensing agreement and gates startup on whether it was accepted. The constructor
 * reads the acceptance state from the shared settings. If it is already accepted, only the close
 * button shows; otherwise the submit button, checkbox and title show instead. Scrolling to the end
 * of the text enables the checkbox. Submitting records acceptance, saves settings and launches
 * with the arguments kept from construction.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Assets;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class UserAgreementMainWindow : BaseWindow
    {
        private readonly string[] _args;

        public UserAgreementMainWindow(string[] args = null)
        {
            InitializeComponent();
            // Kept so StartApplication can pass the same arguments on after acceptance.
            _args = args;
            Title = Assets.Resources.AboutViewLicensingInformation;
            // Visibility is split on approval: already approved users get the close button,
            // everyone else gets the accept controls.
            CloseButton.IsVisible = CheckApproval();
            SubmitButton.IsVisible = AcceptCheckBox.IsVisible = !CheckApproval();
            TermTitleTextBox.IsVisible = SubmitButton.IsVisible;
        }

        private void StartApplication()
        {
            LaunchNewLauncher(_args);
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // For example, with extent height 1000 and viewport height 400, an offset of 600 or
            // more counts as the bottom.
            if (sender is ScrollViewer scrollViewer)
            {
                // Check if scrollbar is at the bottom
                if (scrollViewer.Offset.Y >= scrollViewer.Extent.Height - scrollViewer.Viewport.Height)
                {
                    if (this.FindControl<Button>("SubmitButton") is { } submitButton && this.FindControl<CheckBox>("AcceptCheckBox") is {} acceptCheckBox)
                    {
                        acceptCheckBox.IsEnabled = true;
                    }
                }
            }
        }

        private void Button_Click(object? sender, RoutedEventArgs e)
        {
            Close();
        }
        
        private void Button_Click_1(object? sender, RoutedEventArgs e)
        {
            // Acceptance is saved before launching, so it is persisted before the launcher starts.
            App.SettingsManager.CurrentSettings.Licensing.AcceptAgreement(App.SettingsManager.CurrentSettings);
            App.SettingsManager.SaveSettings();
            StartApplication();
        }
        
        private bool CheckApproval()
        {
           return App.SettingsManager.CurrentSettings.Licensing.IsUserAccepted(App.SettingsManager.CurrentSettings);
        }
    }
}
