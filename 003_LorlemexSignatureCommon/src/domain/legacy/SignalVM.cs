/*
 * Observable view model summarising signal checks, with per-assay signals, expected and correctly
 * detected counts, and pass flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class SignalVM : ObservableValidator
{
    /// <summary>
    /// The toolkit generates a change-notifying public property from each field, e.g. AssaySignals.
    /// </summary>
    [ObservableProperty] private List<AssaySignalVM> _assaySignals;
    [ObservableProperty] private int _expectedSignals;
    [ObservableProperty] private int _correctDetectedSignals;
    [ObservableProperty] private int _expectedNegSignals;
    [ObservableProperty] private int _correctDetectedNegSignals;
    [ObservableProperty] private bool _correctSignals;
    [ObservableProperty] private bool _correctNegSignals;
}
