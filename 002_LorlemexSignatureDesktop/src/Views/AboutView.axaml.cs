namespace Lorlemex.Signature.Desktop.Views;

/// <summary>
/// Software version and licence texts; shown for QcViews.AboutView through the ViewLocator.
/// </summary>
public partial class AboutView : ViewBase
{
    public AboutView()
    {
        InitializeComponent();
    }
}
