namespace Lorlemex.Signature.Desktop.Common.Interfaces;

/// <summary>
/// A table cell that remembers whether Ctrl was held when it was clicked (to add to a selection).
/// </summary>
public interface ICtrlClickable
{
    bool IsCtrlPressed { get; set; }
}
