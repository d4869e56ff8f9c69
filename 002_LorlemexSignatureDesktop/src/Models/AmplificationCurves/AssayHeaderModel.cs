/*
 * Holds one assay column header in the amplification-curve grid: the Assay it describes, fail and
 * warn flags, and a selection state whose generated IsSelected property notifies bindings.
 */
namespace Lorlemex.Signature.Desktop.Models.AmplificationCurves;

using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common.domain.DataModel;
using Desktop.Common.Interfaces;

public partial class AssayHeaderModel : ObservableObject, IHeaderCell
{
    [ObservableProperty]
    private bool _isSelected;

    public bool IsAutoFailed { get; set; }
    public bool IsManualFailed { get; set; }
    public bool IsWarned { get; set; }
    public required Assay Assay { get; init; }
    public bool IsCtrlPressed { get; set; }
}
