/*
 * Computes, once at construction, the spread between the largest and smallest non-NaN CtCap among
 * a plate's Ipc samples for one assay.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Core.DataModel;

public class InternalControlRange
{
    private LorlemexId LorlemexId { get; }
    public double CtRange { get; private set; } = double.NaN;

    public InternalControlRange(LorlemexId lorlemexId, Plate plate)
    {
        LorlemexId = lorlemexId;

        SetCtRange(plate);
    }

    private void SetCtRange(Plate plate)
    {
        var ics = plate.Samples.Where(s => s.Type == SampleType.Ipc);
        var ctCaps = ics.Select(s => s.DataPointForAssay(LorlemexId).CtCap).Where(ctCap => !Double.IsNaN(ctCap)).ToList();

        // With no usable values CtRange keeps its NaN default; e.g. CtCaps 20.5, NaN and 22.3 give
        // 22.3 − 20.5 = 1.8.
        if (ctCaps.Count == 0) return;

        var max = ctCaps.Max();
        var min = ctCaps.Min();

        CtRange = max - min;
    }
}
