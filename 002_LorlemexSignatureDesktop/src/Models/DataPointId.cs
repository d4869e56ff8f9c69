using System;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models;

public class DataPointId : IEquatable<DataPointId>
{
    public LorlemexId LorlemexId { get; init; }
    public RowId RowId { get; init; }

    /// <summary>
    /// Equality needs both the assay id and the row; GetHashCode combines both.
    /// </summary>
    public bool Equals(DataPointId other)
    {
        return other is not null && LorlemexId.Equals(other.LorlemexId) && RowId.Equals(other.RowId);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as DataPointId);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(LorlemexId, RowId);
    }
}
