/*
 * Carries panel-level quality metrics across plates, set once through object initializers: sample
 * and assay counts, ANOVA results by column, row and plate for both NPX and Ct, average CVs per
 * sample control type, and detected-protein summaries. PanelMetricConverter reads the CV
 * dictionaries and the six ANOVA results into an export record.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core.DataModel;

public class PanelMetrics
{
    public List<Cv> InterCv { get; init; } = [];
    public int NumberOfPlates { get; init; }
    public int NumberOfCustomerSamples  { get; init; }
    public int NumberOfValidCustomerSamples  { get; init; }
    public int NumberOfValidAssays { get; init; }
    public AnovaResult ColumnAnovaNpx { get; init; }
    public AnovaResult RowAnovaNpx { get; init; }
    public AnovaResult PlateAnovaNpx { get; init; }
    public AnovaResult ColumnAnovaCt { get; init; }
    public AnovaResult RowAnovaCt { get; init; }
    public AnovaResult PlateAnovaCt { get; init; }

    public int NumberOfWarnedOrFailedCustomerSamples { get; init; }
    public IEnumerable<MissingFrequency> MissingFrequencies { get; init; }

    /// <summary>
    /// A sample control type absent from this dictionary, or from AverageInterCv, is exported as
    /// NaN rather than as zero.
    /// </summary>
    public Dictionary<SampleControlType, double> AverageIntraCv { get; init; } = new();

    public Dictionary<SampleControlType, double> AverageInterCv { get; init; } = new();

    public DetectedProteins ProteinsWithinLoq { get; init; }
    public DetectedProteins ProteinsAboveLod { get; init; }
}
