/*
 * Records which plates were normalized and which failed, each as a run unit id paired with a plate
 * id. Entries keep insertion order, and duplicates are kept.
 */
using System.Collections.Generic;
using System.Linq;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models;

public class NormalizationResult
{
    private readonly List<PlateIdentification> _normalized = new();
    private readonly List<PlateIdentification> _errors = new();

    private class PlateIdentification
    {
        public RunUnitId RunUnitId { get; init; }
        public PlateId PlateId { get; init; }

    }

    /// <summary>
    /// Each getter builds a new list on every read; the run unit and plate lists from the same side
    /// share positions, so index i in both names one plate.
    /// </summary>
    public List<RunUnitId> NormalizedRunUnitIds => _normalized.Select(p=>p.RunUnitId).ToList();
    public List<RunUnitId> FailedRunUnitIds => _errors.Select(p=>p.RunUnitId).ToList();

    public List<PlateId> NormalizedPlateIds => _normalized.Select(p=>p.PlateId).ToList();
    public List<PlateId> FailedPlateIds => _errors.Select(p=>p.PlateId).ToList();

    public void AddNormalized(RunUnitId runInitId, PlateId plateId)
    {
        _normalized.Add(new PlateIdentification { RunUnitId = runInitId, PlateId = plateId });
    }

    public void AddError(RunUnitId runInitId, PlateId plateId)
    {
        _errors.Add(new PlateIdentification() { RunUnitId = runInitId, PlateId = plateId });
    }
}
