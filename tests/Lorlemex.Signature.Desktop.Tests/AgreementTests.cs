using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Lorlemex.Signature.Desktop.Views;
using Lorlemex.Signature.Settings;

namespace Lorlemex.Signature.Desktop.Tests;

public class AgreementTests
{
    [AvaloniaFact]
    public void AcceptingTheAgreementIsStoredAndClosesTheAgreement()
    {
        // Fresh settings for the test, so the agreement starts out not accepted.
        TestAppBuilder.InitSettings();
        Assert.False(App.SettingsManager!.CurrentSettings.Licensing.IsUserAccepted(App.SettingsManager.CurrentSettings));
        var window = new UserAgreementMainWindow([]);
        window.Show();
        var checkBox = window.FindControl<CheckBox>("AcceptCheckBox")!;
        var submit = window.FindControl<Button>("SubmitButton")!;

        checkBox.IsChecked = true;
        submit.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        Assert.True(App.SettingsManager.CurrentSettings.Licensing.IsUserAccepted(App.SettingsManager.CurrentSettings));
        Assert.False(window.IsVisible);
        // A new SettingsManager reads the same folder again, which shows the acceptance was saved
        // and not only held in memory.
        var stored = new SettingsManager(new ApplicationConfig().UserLocalAppData).CurrentSettings;
        Assert.True(stored.Licensing.IsUserAccepted(stored));
    }
}
