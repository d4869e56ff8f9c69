namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// The holder of launcher or wizard pages, which the pages ask to move between them.
/// </summary>
public interface INavigableView
{
    void NavigateNext();
    void NavigatePrevious();
    void Remove();
    void ReloadWelcomeView();
    void ShowFileUpload();
}
