namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// What the panel selection tells the view that holds it.
/// </summary>
public interface ISetPanelWrapper
{
    bool EnableSaveButtons { set; }
    bool SendProjectEventMessageOnClose { set; }
}
