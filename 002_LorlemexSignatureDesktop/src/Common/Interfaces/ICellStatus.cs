namespace Lorlemex.Signature.Desktop.Common.Interfaces;

/// <summary>
/// The QC status a table cell shows.
/// </summary>
public interface ICellStatus
{
    bool IsAutoFailed { get; set; }
    bool IsManualFailed { get; set; }
    bool IsWarned { get; set; }
}
