/*
 * Describes one assay of a panel. Identity and display fields are fixed at initialization, and
 * sample-control and normalizer settings live in contexts the assay owns. Numeric parameters and
 * limits stay settable after construction.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common.domain.DataModel;

public class Assay : AssayBase
{
    public required string Name { get; init; }
    public required string ShortName { get; init; }
    public required string UniprotId { get; init; }
    public required string Unit { get; init; }
    public required int? Sequence { get; init; }
    public required int DisplayIndex { get; init; }
    public required string DisplayName { get; init; }
    public required bool Bimodal { get; init; }

    /// <summary>
    /// Created empty with the assay and has no setter, so callers fill its list rather than replace
    /// the context.
    /// </summary>
    public SampleControlContext SampleControlContext { get; } = new();
    public NormalizerContext NormalizerContext { get; } = new();
    public required AssayType AssayType { get; init; }
    public required bool InternalControl { get; init; }

    [SuppressMessage("ReSharper", "EmptyConstructor", Justification = "Used by serialization")]
    public Assay() { }

    public double QuantifiedUloq { get; set; }
    public double QuantifiedLloq { get; set; }

    public double ParameterA { get; set; }
    public double ParameterB { get; set; }
    public double ParameterC { get; set; }
    public double ParameterD { get; set; }

    /// <summary>
    /// NaN marks these values as not yet set.
    /// </summary>
    public double FixSd { get; set; } = double.NaN;
    public double CorrectionFactor { get; set; } = double.NaN;
    public double BackgroundCap { get; set; } = double.NaN;

    /// <summary>
    /// The infinite defaults mean no value falls below Lloq or above Uloq until real limits are
    /// assigned.
    /// </summary>
    public double Lloq { get; set; } = double.NegativeInfinity;

    public double Uloq { get; set; } = double.PositiveInfinity;

    public override string ToString()
    {
        // Index is zero-based, so an assay with Index 0 and ShortName "X" shows as "1. X".
        return $"{Index + 1}. {ShortName}";
    }
}
