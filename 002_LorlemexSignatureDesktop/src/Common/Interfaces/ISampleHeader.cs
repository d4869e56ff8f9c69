using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Common.Interfaces;

/// <summary>
/// The header cell of a sample row.
/// </summary>
public interface ISampleHeader : ICtrlClickable
{
    bool IsSelected { get; set; }
    SampleType SampleType { get; set; }
    RowId RowId { get; }
}
