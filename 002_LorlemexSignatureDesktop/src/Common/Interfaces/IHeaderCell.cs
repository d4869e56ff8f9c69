using Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Desktop.Common.Interfaces;

/// <summary>
/// The header cell of an assay column.
/// </summary>
public interface IHeaderCell : ICtrlClickable
{
    bool IsSelected { get; set; }
    Assay Assay { get; }
}
