/*
 * Describes a saved project: its id and name, product type, normalization method, plate layouts, a
 * checksum for each run unit, report details, an audit history and the selected panels with their
 * versions. SampleMatrix and the ReportInformation contact and note entries are public fields, not
 * properties.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Storage.Dto;

public class Project
{
    public ProjectId Id { get; set; }
    public required ProjectName Name { get; set; }
    public SampleMatrix? SampleMatrix;
    public required ProductType ProductType { get; set; }
    public required NormalizationMethod NormalizationMethod { get; set; }
    public List<PlateLayout> PlateLayouts { get; set; } = [];
    /// <summary>
    /// Holds one checksum string for each run unit; IProjectSaver.LoadPlate takes a run unit id and
    /// a checksum together.
    /// </summary>
    public Dictionary<RunUnitId, string> PlateChecksums { get; set; } = new();
    public required ReportInformation ReportInformation { get; set; }
    /// <summary>
    /// A newly built project starts at version 1.
    /// </summary>
    public int Version { get; set; } = 1;
    public bool Migration202Verified { get; init; }
    public required History History { get; init; }
    public Dictionary<PanelId, PanelVersion> SelectedPanels { get; set; } = new();
}

public class ReportInformation
{
    public Name? CustomerName;
    public Email? CustomerEmail;
    public Name? BusinessDevelopmentManagerName;
    public Email? BusinessDevelopmentManagerEmail;
    public Name? AnalysisLabName;
    public Email? AnalysisLabEmail;
    public Name? PerformedBy;
    public Name? Reviewer;
    public Notes? Comment;
    public Notes? ReportComment;
    public DateTime? AnalysisReportGenerated { get; set; }
}

public class History
{
    /// <summary>
    /// The member is required, so every object initializer must set it and the empty-array default
    /// is always replaced.
    /// </summary>
    public required IEnumerable<AuditItem> AuditItems { get; set; } = Array.Empty<AuditItem>();
}

public class AuditItem
{
    /// <summary>
    /// The member is required, so the UtcNow default is always overwritten by the value the
    /// initializer supplies.
    /// </summary>
    public required DateTime Timestamp { get; init; } = DateTime.UtcNow;
    public required string UserId { get; init; }
    public required string Username { get; init; }
    public required string Reason { get; init; }
    public required string SoftwareVersion { get; init; }
    public List<string> PanelDataArchiveFileNames { get; init; } = [];
    public required AuditAction AuditAction { get; init; }
}
