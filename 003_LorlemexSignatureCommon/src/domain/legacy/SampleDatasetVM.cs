/*
 * Flat observable record of one sample with its run, plate, well and panel details; the toolkit's
 * generator turns each marked field into a public property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class SampleDatasetVM : ObservableValidator
{
    [ObservableProperty] private Guid sampleGuid;
    [ObservableProperty] private string sampleName;
    [ObservableProperty] private string sampleType;
    [ObservableProperty] private bool sampleFlagged;
    [ObservableProperty] private string runName;
    [ObservableProperty] private Guid runGuid;
    [ObservableProperty] private string plateName;
    [ObservableProperty] private Guid plateGuid;
    [ObservableProperty] private string panelName;
    [ObservableProperty] private int panelVersion;
    [ObservableProperty] private string plateWell;
    /// <summary>
    /// Starts as an empty dictionary, so annotations are not null unless the property is set to
    /// null.
    /// </summary>
    [ObservableProperty] private Dictionary<string, string> annotations = new();
}
