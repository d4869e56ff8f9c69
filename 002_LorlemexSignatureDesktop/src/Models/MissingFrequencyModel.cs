/*
 * Pairs an assay display name with its valid, outside-LOQ and missing data shares, which the
 * detectability converter fills as percentages.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models;

public class MissingFrequencyModel
{
    public string DisplayName { get; init; }
    public DetectabilityData Frequencies { get; init; }
}

public class DetectabilityData
{
    public double ValidData { get; init; }
    public double OutsideLoq { get; init; }
    public double MissingData { get; init; }
}
