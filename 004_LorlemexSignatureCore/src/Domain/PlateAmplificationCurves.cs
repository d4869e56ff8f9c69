using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Core.Domain;

/// <summary>
/// Amplification curve data of a run unit, per well and assay.
/// </summary>
public class PlateAmplificationCurves
{
    public RunUnitId RunUnitId { get; init; }

    public Dictionary<WellIndex, Dictionary<AssayIndex, AmplificationCurve>> AmplificationCurves;
        
    /// <summary>
    /// Internal, so instances can only be built within this assembly.
    /// </summary>
    internal PlateAmplificationCurves(RunUnitId runUnitId, Dictionary<WellIndex, Dictionary<AssayIndex, AmplificationCurve>> ampCurves)
    {
        RunUnitId = runUnitId;
        AmplificationCurves = ampCurves;
    }
}
