/*
 * Observable grid cell for one data point. It keeps the Ct, NPX and quantified values as strings
 * and shows one of them through Data. SetData picks the shown value and the out-of-bounds flag
 * from a DisplayType. The raw values and limit flags are plain properties that raise no
 * notification, so a change to them reaches the view only after SetData runs. Update copies state
 * from another cell and then calls SetData.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common.Interfaces;

namespace Lorlemex.Signature.Desktop.Models.Workspace;

public partial class DataCell : ObservableObject, IDataPointCell 
{
    public string Ct { get; set; }

    public string Npx { get; set; }

    public string Quant { get; set; }

    public bool IsOutsideLoq { get; set; }

    public bool IsBelowLod { get; set; }

    public bool IsCtrlPressed { get; set; }

    public bool IsInternalControl { get; set; }

    public DataPointId Id { get; init; }

    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private bool _isAutoFailed;

    [ObservableProperty]
    private bool _isManualFailed;

    [ObservableProperty]
    private bool _isMissing;
    
    [ObservableProperty]
    private bool _isOutOfBounds;

    [ObservableProperty]
    private string _data;

    /// <summary>
    /// Any DisplayType other than the three handled here throws ArgumentOutOfRangeException before
    /// Data is assigned, so Data and IsOutOfBounds keep their old values.
    /// </summary>
    public void SetData(DisplayType dataUnit)
    {
        Data = dataUnit switch
        {
            DisplayType.CtValue => Ct,
            DisplayType.NpxValue => Npx,
            DisplayType.Quantified => Quant,
            _ => throw new ArgumentOutOfRangeException(nameof(dataUnit), dataUnit, "Data cannot be set")
        };

        // Ct values are never flagged. NPX values are flagged when below LOD. Quantified values
        // are flagged when outside LOQ, except for internal controls. For example, Quantified with
        // IsOutsideLoq true and IsInternalControl true gives false.
        IsOutOfBounds = dataUnit switch
        {
            DisplayType.CtValue => false,
            DisplayType.NpxValue => IsBelowLod,
            DisplayType.Quantified => IsOutsideLoq && !IsInternalControl,
            _ => throw new ArgumentOutOfRangeException(nameof(dataUnit), dataUnit, "IsOutOfBounds cannot be set")
        };
    }

    /// <summary>
    /// Copies the flags and raw values but leaves Id, selection and Ctrl state untouched. SetData
    /// is called last because it reads the copied values.
    /// </summary>
    public void Update(DataCell cell, DisplayType dataUnit)
    {
        IsAutoFailed = cell.IsAutoFailed;
        IsManualFailed = cell.IsManualFailed;
        IsMissing = cell.IsMissing;
        IsOutsideLoq = cell.IsOutsideLoq;
        IsBelowLod = cell.IsBelowLod;
        IsInternalControl = cell.IsInternalControl;
        Ct = cell.Ct;
        Npx = cell.Npx;
        Quant = cell.Quant;
        SetData(dataUnit);
    }
}
