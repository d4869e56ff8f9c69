/*
 * Turns manual QC deltas into audit items, one per recognised delta, each naming the operation,
 * the affected sample, assay or data point, the plate and the entry's reason. Samples are found on
 * the plate by well index and assays in the panel by LorlemexId.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class PlateExtensions
{
    /// <summary>
    /// Runs lazily as an iterator, so lookup failures surface while the result is enumerated, not
    /// when the method is called; delta types other than the three handled yield nothing.
    /// </summary>
    public static IEnumerable<AuditItem> GetAuditItems(this Plate plate, IEnumerable<ManualQcDelta> deltas, Panel panel)
    {
        foreach (var delta in deltas)
        {
            switch (delta)
            {
                case DeltaSample deltaSample:
                {
                    // Single throws if no sample, or more than one, sits at the delta's well
                    // index.
                    var sample = plate.Samples.Single(s => s.WellIndex == deltaSample.Index);

                    yield return AuditItem.Create(
                        $"{delta.Operation.GetDisplayName()} sample '{sample.SampleId.Value}' in plate '{plate}'. Reason: {delta.Entry.Reason}", 
                            delta.ToAuditAction());

                    break;
                }
                case DeltaAssay deltaAssay:
                {
                    // Assays are matched by LorlemexId in the panel, not the plate; an id missing
                    // from the panel throws.
                    var assay = panel.Assays.Single(a => a.LorlemexId == deltaAssay.LorlemexId);

                    yield return AuditItem.Create(
                            $"{delta.Operation.GetDisplayName()} assay '{assay.ShortName}' in plate '{plate}'. Reason: {delta.Entry.Reason}", 
                            delta.ToAuditAction());

                    break;
                }
                case DeltaDataPoint deltaDataPoint:
                {
                    // A data point needs both lookups, and either one can throw the same way.
                    var sample = plate.Samples.Single(s => s.WellIndex == deltaDataPoint.Index);
                    var assay = panel.Assays.Single(a => a.LorlemexId == deltaDataPoint.LorlemexId);

                    yield return AuditItem.Create(
                        $"{delta.Operation.GetDisplayName()} datapoint '{sample.SampleId.Value}:{assay.ShortName}' in plate '{plate}'. Reason: {delta.Entry.Reason}", 
                        delta.ToAuditAction());

                    break;
                }
            }
        }
    }
}
