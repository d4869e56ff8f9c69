using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Desktop.Models.Plots.ZScore;

namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// The box plots of the plate variation view and the sample the pointer is over.
/// </summary>
public partial class PlateVariationPlotViewModel(BoxPlotInfo boxPlotInfo, bool showAllAssays, string displayTypeText) : ViewModelBase
{
    public BoxPlotInfo BoxPlotInfo { get; } = boxPlotInfo;
    public bool ShowAllAssays { get; } = showAllAssays;
    public string DisplayTypeText { get; } = displayTypeText;

    [ObservableProperty]
    private string _plateId = "-";

    [ObservableProperty]
    private string _sampleId = "-";

    [ObservableProperty]
    private string _sampleSum = "-";
}
