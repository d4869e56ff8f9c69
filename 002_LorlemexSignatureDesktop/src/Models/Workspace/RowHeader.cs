/*
 * Observable sample header for one grid row. It carries the sample name, type, row id and index
 * type, plus selection and status flags that notify through the generated properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common.Interfaces;

namespace Lorlemex.Signature.Desktop.Models.Workspace;

public partial class RowHeader : ObservableObject, ISampleHeader
{
    public string SampleName { get; init; }
    public SampleType SampleType { get; set; }
    public RowId RowId { get; init; }
    public string IndexType { get; init; }

    public bool IsCtrlPressed { get; set; }

    [ObservableProperty]
    private bool _isSelected;
    
    [ObservableProperty]
    private bool _isAutoFailed;
    
    [ObservableProperty]
    private bool _isManualFailed;

    [ObservableProperty]
    private bool _isWarned;

    /// <summary>
    /// Copies only the three status flags; sample name, SampleType, selection and Ctrl state stay
    /// as they are.
    /// </summary>
    public void Update(RowHeader header)
    {
        IsAutoFailed = header.IsAutoFailed;
        IsManualFailed = header.IsManualFailed;
        IsWarned = header.IsWarned;
    }
}
