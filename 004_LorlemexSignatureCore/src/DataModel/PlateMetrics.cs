/*
 * Carries one plate's quality metrics, set once through object initializers, which
 * PlateMetricConverter copies into an export record.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core.DataModel;

public class PlateMetrics
{
    public int NumberOfCustomerSamples  { get; init; }
    public int NumberOfValidCustomerSamples  { get; init; }
    public int NumberOfAssays { get; init; }
    public int NumberOfValidAssays { get; init; }
    public AnovaResult ColumnAnovaCt { get; init; }
    public AnovaResult RowAnovaCt { get; init; }

    public AnovaResult ColumnAnovaNpx { get; init; }
    public AnovaResult RowAnovaNpx { get; init; }

    /// <summary>
    /// Keyed by assay id; PlateMetricConverter looks up the panel's internal-control assays here
    /// and writes NaN for any id without an entry.
    /// </summary>
    public Dictionary<LorlemexId, InternalControlRange> InternalControlCtRanges { get; init; }

    public int NumberOfWarnedOrFailedCustomerSamples { get; init; }
    public Dictionary<SampleControlType, double> AverageIntraCv { get; init; } = new();
}
