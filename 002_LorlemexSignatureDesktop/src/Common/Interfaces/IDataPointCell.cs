namespace Lorlemex.Signature.Desktop.Common.Interfaces;

/// <summary>
/// The cell of one data point (sample and assay).
/// </summary>
public interface IDataPointCell : ICtrlClickable
{
    bool IsSelected { get; set; }
}
