using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

/// <summary>
///     Represents a sample from a plate.
/// </summary>
public partial class SampleVM : ObservableValidator
{
    [ObservableProperty] private Guid guid;

    [ObservableProperty] private PlateId plateId;
    /// <summary>
    /// A plain auto-property, unlike its neighbours, so setting it raises no change notification.
    /// </summary>
    public SampleId SampleId { get; set; }

    [ObservableProperty] private SampleType sampleType;

    /// <summary>
    /// Index from zero (!).
    /// </summary>
    [ObservableProperty] private int plateRow;

    /// <summary>
    /// Index from zero (!).
    /// </summary>
    [ObservableProperty] private int plateColumn;

    /// <summary>
    /// Index from one (!).
    /// </summary>
    [ObservableProperty] private int chipChamber;

    /// <summary>
    /// Index from one (!).
    /// </summary>
    [ObservableProperty] private int iFCInlet;

    /// <summary>
    /// Nothing here keeps this in step with PlateRow and PlateColumn; each is set separately.
    /// </summary>
    [ObservableProperty] private string plateWell;

    [ObservableProperty] private string failedReason;

    [ObservableProperty] private bool userFailed;

    [ObservableProperty] private bool failed;

    [ObservableProperty] private bool warned;

    /// <summary>
    /// Starts empty rather than null; changes inside the list do not notify, only assigning a new
    /// list does.
    /// </summary>
    [ObservableProperty] private List<DataPointVM> dataPoints = new();

    [ObservableProperty] private Dictionary<string, string> annotations = new();
}
