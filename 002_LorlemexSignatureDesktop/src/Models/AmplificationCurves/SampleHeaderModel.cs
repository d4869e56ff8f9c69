/*
 * Describes one sample row header: its name, SampleType, optional IndexType and the RowId it
 * labels, plus fail and warn flags. Only the generated IsSelected property raises change
 * notification; the other flags are plain properties.
 */
namespace Lorlemex.Signature.Desktop.Models.AmplificationCurves;

using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Desktop.Common.Interfaces;

public partial class SampleHeaderModel : ObservableObject, ISampleHeader
{
    [ObservableProperty]
    private bool _isSelected;

    public bool IsAutoFailed { get; set; }
    public bool IsManualFailed { get; set; }
    public bool IsWarned { get; set; }
    public string? SampleName { get; set; }
    public SampleType SampleType { get; set; }
    public required RowId RowId { get; init; }
    public string? IndexType { get; init; }
    public bool IsCtrlPressed { get; set; }
}
