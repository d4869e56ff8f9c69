/*
 * Holds one data point's numeric values; the toolkit generates a public, change-notifying property
 * for each field below.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Common.domain.legacy;

public partial class DataPointVM : ObservableValidator
{
    /// <summary>
    /// Nullable, so a point may carry no assay index.
    /// </summary>
    [ObservableProperty] private int? assayIndex;

    [ObservableProperty] private double ctValue;

    [ObservableProperty] private double npxValue;

    [ObservableProperty] private double linearNpxValue;

    [ObservableProperty] private double quantifiedValue;
}
