/*
 * Holds a chip run's file, names, barcodes, run list, instrument and date as bindable properties;
 * only RunDate is hand-written.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class ChipRunVM : ObservableValidator {
    [ObservableProperty]
    private string chipRunFile;
    [ObservableProperty]
    private string runName;
    [ObservableProperty]
    private string barcode;
    [ObservableProperty]
    private string[] runs;
    [ObservableProperty]
    private string iFC;
    DateTime? _runDate;
    public DateTime? RunDate {
        get => _runDate;
        set {
            SetProperty(ref _runDate, value);
            // Runs after SetProperty has notified, so handlers still see DateTime.MinValue;
            // afterwards RunDate reads null for it.
            _runDate = value == DateTime.MinValue
                ? null
                : value;
        }
    }
    [ObservableProperty]
    private string instrument;
    [ObservableProperty]
    private string samplePlateBarcode;
}
