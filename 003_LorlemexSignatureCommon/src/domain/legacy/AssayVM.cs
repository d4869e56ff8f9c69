/*
 * Holds one assay's settings as bindable state: the CommunityToolkit source generator turns each
 * [ObservableProperty] field below into a public property (for example, name becomes Name). Each
 * generated setter raises change notifications only when the value differs. Nothing here computes
 * or validates; the class carries names, indexes, control flags, quantification limits and four
 * parameters.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class AssayVM : ObservableValidator {
    [ObservableProperty]
    private string name;
    [ObservableProperty]
    private int index;
    [ObservableProperty]
    private int inletIndex;
    [ObservableProperty]
    private string shortName;
    [ObservableProperty]
    private string displayName;
    [ObservableProperty]
    private int displayIndex;
    [ObservableProperty]
    private string lorlemexId;
    [ObservableProperty]
    private bool isInternalControl;
    [ObservableProperty]
    private bool isDetCtrl;
    [ObservableProperty]
    private bool isIncCtrl;
    [ObservableProperty]
    private bool isExtCtrl;
    /// <summary>
    /// Starts at -1, where the other int fields start at 0.
    /// </summary>
    [ObservableProperty]
    private int ctrlIndex = -1;
    [ObservableProperty]
    private double lowerLimitQuantification;
    [ObservableProperty]
    private double upperLimitQuantification;
    [ObservableProperty]
    private double parameterA;
    [ObservableProperty]
    private double parameterB;
    [ObservableProperty]
    private double parameterC;
    [ObservableProperty]
    private double parameterD;
    [ObservableProperty]
    private AssayCategory category;
}
