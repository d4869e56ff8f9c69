using System;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models
{
    public class RowId : IEquatable<RowId>
    {
        public WellIndex WellIndex { get; init; }
        public PlateId PlateId { get; init; }
        /// <summary>
        /// Two rows are equal when well and plate both match; GetHashCode combines both.
        /// </summary>
        public bool Equals(RowId other)
        {
            return other is not null && WellIndex.Equals(other.WellIndex) && PlateId.Equals(other.PlateId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RowId);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(WellIndex, PlateId);
        }
    }
}
