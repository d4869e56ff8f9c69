/*
 * Pairs a run unit id with its RawProbeFam values, looked up by well and then assay index, keeping
 * the passed dictionary itself rather than a copy.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Core.Domain;

public class PlateRawProbeFam
{
    public RunUnitId RunUnitId { get; init; }

    public Dictionary<WellIndex, Dictionary<AssayIndex, RawProbeFam>> RawProbeFam;
        
    public PlateRawProbeFam(RunUnitId runUnitId, Dictionary<WellIndex, Dictionary<AssayIndex, RawProbeFam>> rawProbeFam)
    {
        RunUnitId = runUnitId;
        RawProbeFam = rawProbeFam;
    }
}
