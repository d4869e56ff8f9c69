/*
 * Bindable holder that pairs a plate view model with its bar legend values and a control assay
 * display name. The toolkit-generated properties raise change notifications, and the name defaults
 * to an empty string.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Verity.Controls.Models;
using Lorlemex.Verity.Controls.ViewModels;

namespace Lorlemex.Signature.Desktop.Models;

public partial class PlateDataPlateModel : ObservableObject
{
    [ObservableProperty] private PlateViewModel _plate;
    [ObservableProperty] private BarLegendValuesModel _legendValues;
    [ObservableProperty] private string _ctrlAssayDisplayName;

    public PlateDataPlateModel(PlateViewModel plate, BarLegendValuesModel legendValues, string ctrlAssayDisplayName = "")
    {
        Plate = plate;
        LegendValues = legendValues;
        CtrlAssayDisplayName = ctrlAssayDisplayName;
    }
}
