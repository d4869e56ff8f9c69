/*
 * Describes one recently opened project entry stored as JSON. ProjectName is read and written
 * under the JSON key StudyName, and Progress defaults to 50 when not set.
 */
using System;
using System.Text.Json.Serialization;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models
{
    public class Mru
    {
        [JsonPropertyName("StudyName")]
        public string ProjectName { get; init; }

        public ProductType ProductType { get; init; }

        public string FilePath { get; init; }

        public DateTime Opened { get; init; }

        public int PanelCount { get; init; }

        public int PlateCount { get; init; }
        public int RunCount { get; init; }
        public int Progress { get; init; } = 50;
    }
}
