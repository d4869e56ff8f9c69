/*
 * Holds one grid cell: its text in Data, the DataPointId that locates it, and flags for auto or
 * manual failure, missing data and out-of-bounds values. Only IsSelected raises change
 * notification.
 */
namespace Lorlemex.Signature.Desktop.Models.AmplificationCurves;

using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Desktop.Common.Interfaces;

public partial class DataPointModel : ObservableObject, IDataPointCell
{
    [ObservableProperty]
    private bool _isSelected;

    public bool IsAutoFailed { get; set; }
    public bool IsManualFailed { get; set; }
    public bool IsMissing { get; set; }
    public bool IsOutOfBounds { get; set; }
    public required string Data { get; init; }
    public required DataPointId DataPointId { get; init; }
    public bool IsCtrlPressed { get; set; }
}
