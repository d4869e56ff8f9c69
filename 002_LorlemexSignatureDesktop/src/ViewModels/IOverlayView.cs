namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// A view shown over the main window by the overlay view switcher.
/// </summary>
public interface IOverlayView
{
}
