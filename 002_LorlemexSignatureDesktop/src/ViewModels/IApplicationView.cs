namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// A QC view of the main window; it refreshes when it gets the focus.
/// </summary>
public interface IApplicationView
{
    bool HasFocus { get; set; }
}
