/*
 * Observable column header for one assay in the workspace grid. It holds selection and status
 * flags, and the toolkit-generated properties raise change notifications for them. Its enabled
 * state comes from the selection mode and the assay, and Update refreshes both from another
 * header.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Desktop.Common.Interfaces;
using Lorlemex.Signature.Desktop.Infrastructure;

namespace Lorlemex.Signature.Desktop.Models.Workspace;

public partial class ColumnHeader : ObservableObject, IHeaderCell, ICellStatus, ICtrlClickable
{
    public Assay Assay { get; init; }

    public bool IsCtrlPressed { get; set; }

    [ObservableProperty]
    private bool _isSelected;
    
    [ObservableProperty]
    private bool _isAutoFailed;
    
    [ObservableProperty]
    private bool _isManualFailed;

    [ObservableProperty]
    private bool _isWarned;
    
    [ObservableProperty]
    private bool _isEnabled;

    /// <summary>
    /// Row selection disables the column and clears every status flag. Any other mode enables the
    /// column only when it is not auto-failed and its assay is not an internal control. For
    /// example, a manually failed, non-control assay stays enabled in column mode.
    /// </summary>
    public void ToggleAvailability(SelectionType selectionType)
    {
        switch (selectionType)
        {
            case SelectionType.Rows:
                IsEnabled = false;
                IsAutoFailed = false;
                IsManualFailed = false;
                IsWarned = false;
                break;
            default:
                // Assay must be set before this runs, because it is read for every mode other than
                // Rows.
                IsEnabled = !IsAutoFailed && !Assay.InternalControl;
                break;
        }
    }
    
    /// <summary>
    /// Copies the three status flags first, because ToggleAvailability reads IsAutoFailed. Under
    /// Rows selection the copied flags are then cleared again. Selection, Ctrl state and Assay are
    /// not copied.
    /// </summary>
    public void Update(ColumnHeader header, SelectionType selectionType)
    {
        IsAutoFailed = header.IsAutoFailed;
        IsManualFailed = header.IsManualFailed;
        IsWarned = header.IsWarned;
        ToggleAvailability(selectionType);
    }
}
