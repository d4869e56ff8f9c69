/*
 * Holds manual QC overrides keyed three ways: whole assays by LorlemexId, whole samples by
 * WellIndex, and single data points by the (WellIndex, LorlemexId) pair. Each key maps to a
 * ManualQcEntry carrying a Fail or Warn flag and a reason. The Fail, Warn and AddOrUpdate methods
 * write or edit entries, the Clear methods remove them, and the Is and Get methods read them back,
 * treating a missing key as no override. A caller can keep a Copy of an earlier state and call
 * GetDelta on the edited one to get the set, change and clear operations between the two.
 */
namespace Lorlemex.Signature.Common.DataModel;

/// <summary>
/// This state can be used to store updated flags entered manually by user, that override the default flags for ProteinResultsTable (e.g. because a control has failed)
/// </summary>
public class ManualQcState
{
    /// <summary>
    /// The three maps are independent: failing an assay writes nothing to Samples or DataPoints, so
    /// a data point can hold its own entry under a failed assay.
    /// </summary>
    public Dictionary<LorlemexId, ManualQcEntry> Assays { get; init; } = [];
    public Dictionary<WellIndex, ManualQcEntry> Samples { get; init; } = [];
    public Dictionary<(WellIndex, LorlemexId), ManualQcEntry> DataPoints { get; init; } = [];

    /// <summary>
    /// The copy gets new dictionaries and new ManualQcEntry objects. A Reason changed through
    /// AddOrUpdate in one copy will therefore not show up in the other, and GetDelta between them
    /// will see that change.
    /// </summary>
    public ManualQcState Copy()
    {
        return new ManualQcState
        {
            Assays = Assays.ToDictionary(kv => kv.Key, kv => new ManualQcEntry { Flag = kv.Value.Flag, Reason = kv.Value.Reason }),
            Samples = Samples.ToDictionary(kv => kv.Key, kv => new ManualQcEntry { Flag = kv.Value.Flag, Reason = kv.Value.Reason }),
            DataPoints = DataPoints.ToDictionary(kv => kv.Key, kv => new ManualQcEntry { Flag = kv.Value.Flag, Reason = kv.Value.Reason })
        };
    }

    public void FailAssay(LorlemexId lorlemexId, string reason)
    {
        // Indexer assignment replaces any existing entry for the id, so a Warn followed by a Fail
        // leaves only the Fail with the new reason.
        Assays[lorlemexId] = new ManualQcEntry { Flag = ManualQcFlag.Fail, Reason = reason };
    }
    public void WarnAssay(LorlemexId lorlemexId, string reason)
    {
        Assays[lorlemexId] = new ManualQcEntry { Flag = ManualQcFlag.Warn, Reason = reason };
    }

    public void ClearAssay(LorlemexId lorlemexId)
    {
        Assays.Remove(lorlemexId);
    }

    /// <summary>
    /// Returns false when no entry exists; a warned assay gives false here and true from
    /// IsAssayWarned.
    /// </summary>
    public bool IsAssayFailed(LorlemexId lorlemexId)
    {
        return Assays.ContainsKey(lorlemexId) && Assays[lorlemexId].Flag == ManualQcFlag.Fail;
    }

    public bool IsAssayWarned(LorlemexId lorlemexId)
    {
        return Assays.ContainsKey(lorlemexId) && Assays[lorlemexId].Flag == ManualQcFlag.Warn;
    }

    /// <summary>
    /// Returns the reason whatever the flag is, so a warned assay also yields its reason; null only
    /// when there is no entry.
    /// </summary>
    public string? GetAssayFailedReason(LorlemexId lorlemexId)
    {
        if (Assays.TryGetValue(lorlemexId, out var entry)) return entry.Reason;
        return null;
    }

    public void FailSample(WellIndex wellIndex, string reason)
    {
        Samples[wellIndex] = new ManualQcEntry { Flag = ManualQcFlag.Fail, Reason = reason };
    }

    public void WarnSample(WellIndex wellIndex, string reason)
    {
        Samples[wellIndex] = new ManualQcEntry { Flag = ManualQcFlag.Warn, Reason = reason };
    }

    public void ClearSample(WellIndex wellIndex)
    {
        Samples.Remove(wellIndex);
    }
    /// <summary>
    /// Empties all three maps in place, so anything holding these same dictionaries sees them
    /// empty, while a Copy taken earlier keeps its entries.
    /// </summary>
    public void ClearAll()
    {
        Assays.Clear();
        Samples.Clear();
        DataPoints.Clear();
    }
    public bool IsSampleFailed(WellIndex wellIndex)
    {
        return Samples.ContainsKey(wellIndex) && Samples[wellIndex].Flag == ManualQcFlag.Fail;
    }

    public bool IsSampleWarned(WellIndex wellIndex)
    {
        return Samples.ContainsKey(wellIndex) && Samples[wellIndex].Flag == ManualQcFlag.Warn;
    }

    public string? GetSampleFailedReason(WellIndex wellIndex)
    {
        if (Samples.TryGetValue(wellIndex, out var entry)) return entry.Reason;
        return null;
    }

    public void FailDataPoint(WellIndex wellIndex, LorlemexId lorlemexId, string reason)
    {
        DataPoints[(wellIndex, lorlemexId)] = new ManualQcEntry { Flag = ManualQcFlag.Fail, Reason = reason };
    }

    public void WarnDataPoint(WellIndex wellIndex, LorlemexId lorlemexId, string reason)
    {
        DataPoints[(wellIndex, lorlemexId)] = new ManualQcEntry { Flag = ManualQcFlag.Warn, Reason = reason };
    }

    public void ClearDataPoint(WellIndex wellIndex, LorlemexId lorlemexId)
    {
        DataPoints.Remove((wellIndex, lorlemexId));
    }

    /// <summary>
    /// Removes every data point whose key carries the given id, across all wells; entries for other
    /// ids, and the assay-level entry in Assays, stay.
    /// </summary>
    public void ClearDataPoints(LorlemexId lorlemexId)
    {
        foreach (var (wellIndex, LorlemexId) in DataPoints.Keys)
        {
            if (LorlemexId == lorlemexId) DataPoints.Remove((wellIndex, lorlemexId));
        }
    }

    public bool IsDataPointFailed(WellIndex wellIndex, LorlemexId lorlemexId)
    {
        return DataPoints.ContainsKey((wellIndex, lorlemexId)) && DataPoints[(wellIndex, lorlemexId)].Flag == ManualQcFlag.Fail;
    }

    /// <summary>
    /// Like the assay and sample getters, returns the reason for Warn and Fail entries alike.
    /// </summary>
    public string? GetDataPointFailedReason(WellIndex wellIndex, LorlemexId lorlemexId)
    {
        if (DataPoints.TryGetValue((wellIndex, lorlemexId), out var entry)) return entry.Reason;
        return null;
    }

    /// <summary>
    /// Add a new sample to the manual qc state, or updates its reason
    /// </summary>
    /// <param name="wellIndex"></param>
    /// <param name="reason"></param>
    public void AddOrUpdateSample(WellIndex wellIndex, string? reason)
    {
        // An existing entry is edited in place only when a reason is given, and then keeps its
        // flag. Otherwise a fresh Fail entry replaces it: calling with null on a well holding a
        // Warn entry turns it into Fail with an empty reason, and calling with "x" on a new well
        // adds Fail with reason "x".
        if (Samples.TryGetValue(wellIndex, out var entry) && reason != null)
        {
            entry.Reason = reason;
        }
        else Samples[wellIndex] = new ManualQcEntry { Flag = ManualQcFlag.Fail, Reason = reason ?? "" };
    }
    
    /// <summary>
    /// Add a new datapoint to the manual qc state, or updates its reason
    /// </summary>
    /// <param name="wellIndex"></param>
    /// <param name="lorlemexId"></param>
    /// <param name="reason"></param>
    public void AddOrUpdateDataPoint(WellIndex wellIndex, LorlemexId lorlemexId, string? reason)
    {
        // Same rule as AddOrUpdateSample, keyed by the (well, id) pair: a null reason always
        // leaves a Fail entry with an empty reason, even over an existing Warn.
        if (DataPoints.TryGetValue((wellIndex, lorlemexId), out var entry) && reason != null)
        {
            entry.Reason = reason;
        }
        else DataPoints[(wellIndex, lorlemexId)] = new ManualQcEntry { Flag = ManualQcFlag.Fail, Reason = reason ?? "" };
    }

    /// <summary>
    /// Iterates over all differences between 'this' and oldState.
    /// </summary>
    /// <param name="oldState"></param>
    /// <returns></returns>
    public IEnumerable<ManualQcDelta> GetDelta(ManualQcState oldState)
    {
        // The method is a lazy iterator, so nothing is compared until the result is enumerated,
        // and edits to either state before then change the outcome. Current entries are yielded
        // first, in assay, sample, data point order, when the key is new or its flag or reason
        // differs; the operation comes from the current flag.
        foreach (var (lorlemexId, entry) in Assays)
        {
            // Reason uses string equality, so an edit that changes only the reason text still
            // yields a delta.
            if (!oldState.Assays.TryGetValue(lorlemexId, out var oldEntry)
                || oldEntry.Flag != entry.Flag
                || oldEntry.Reason != entry.Reason
            )
            {
                yield return new DeltaAssay(entry.Flag.ToManualQcOperation(), entry, lorlemexId);
            }
        }

        foreach (var (wellIndex, entry) in Samples)
        {
            if (!oldState.Samples.TryGetValue(wellIndex, out var oldEntry)
                || oldEntry.Flag != entry.Flag
                || oldEntry.Reason != entry.Reason
            )
            {
                yield return new DeltaSample(entry.Flag.ToManualQcOperation(), entry, wellIndex);
            }
        }

        foreach (var ((wellIndex, lorlemexId), entry) in DataPoints)
        {
            if (!oldState.DataPoints.TryGetValue((wellIndex, lorlemexId), out var oldEntry)
                || oldEntry.Flag != entry.Flag
                || oldEntry.Reason != entry.Reason
            )
            {
                yield return new DeltaDataPoint(entry.Flag.ToManualQcOperation(), entry, wellIndex, lorlemexId);
            }
        }

        // Keys found only in oldState are yielded afterwards as Clear, carrying the old entry so
        // its last flag and reason stay available.
        foreach (var (lorlemexId, entry) in oldState.Assays)
        {
            if (!Assays.ContainsKey(lorlemexId))
            {
                yield return new DeltaAssay(ManualQcOperation.Clear, entry, lorlemexId);
            }
        }

        foreach (var (wellIndex, entry) in oldState.Samples)
        {
            if (!Samples.ContainsKey(wellIndex))
            {
                yield return new DeltaSample(ManualQcOperation.Clear, entry, wellIndex);
            }
        }

        foreach (var ((wellIndex, lorlemexId), entry) in oldState.DataPoints)
        {
            if (!DataPoints.ContainsKey((wellIndex, lorlemexId)))
            {
                yield return new DeltaDataPoint(ManualQcOperation.Clear, entry, wellIndex, lorlemexId);
            }
        }
    }
}

/// <summary>
/// Flag is init-only while Reason can be set, which is why the AddOrUpdate methods can change a
/// reason in place but must build a new entry to change a flag.
/// </summary>
public class ManualQcEntry
{
    public required ManualQcFlag Flag { get; init; }
    public required string Reason { get; set; }
}

/// <summary>
/// Base of the three delta kinds yielded by GetDelta; the subclass shows which map the change came
/// from and carries its key.
/// </summary>
public abstract class ManualQcDelta(ManualQcOperation operation, ManualQcEntry entry)
{
    public ManualQcOperation Operation { get; } = operation;
    public ManualQcEntry Entry { get; } = entry;
}

public class DeltaSample(ManualQcOperation operation, ManualQcEntry entry, WellIndex index)
    : ManualQcDelta(operation, entry)
{
    public WellIndex Index { get; } = index;
}

public class DeltaAssay(ManualQcOperation operation, ManualQcEntry entry, LorlemexId lorlemexId)
    : ManualQcDelta(operation, entry)
{
    public LorlemexId LorlemexId { get; } = lorlemexId;
}

public class DeltaDataPoint(ManualQcOperation operation, ManualQcEntry entry, WellIndex index, LorlemexId lorlemexId) : ManualQcDelta(operation, entry)
{
    public WellIndex Index { get; } = index;
    public LorlemexId LorlemexId { get; } = lorlemexId;
}
