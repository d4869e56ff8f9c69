/*
 * Holds per-sample median deviations for two control groups as observable dictionaries, each
 * created empty.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class QCResultVM: ObservableValidator
{
    /// <summary>
    /// Only replacing the whole dictionary raises a change notification; adding entries does not.
    /// </summary>
    [ObservableProperty]
    public Dictionary<SampleId, double> incCtrlMedianDeviation = new();
    [ObservableProperty]
    public Dictionary<SampleId, double> detCtrlMedianDeviation = new();
    
    public QCResultVM(){}
}
