/*
 * Shapes a detectability table: header names, then one row per plate whose LOD entries each hold
 * display text and a warning flag.
 */
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.Models
{
    public class DetectabilityTableModel
    {
        public List<LodRow> Rows { get; init; }
        public List<string> Headers { get; init; }

    }

    public class LodRow
    {
        public string PlateName { get; init; }
        public List<LodEntry> LodEntries { get; init; }

    }

    public class LodEntry
    {
        public string Value { get; init; }
        public bool HasLodWarning { get; init; }
    }
}
