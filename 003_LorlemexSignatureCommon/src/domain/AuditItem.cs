namespace Lorlemex.Signature.Common;

/// <summary>One entry of a project's history.</summary>
public class AuditItem
{
    public string AuditReason { get; init; } = string.Empty;
    public DateTime TimeStamp { get; init; }
    public User User { get; init; } = User.CurrentUser;
    public string SoftwareVersion { get; init; } = string.Empty;
    public AuditAction AuditAction { get; init; }
    public List<string> PanelDataArchiveFileNames { get; init; } = new();

    /// <summary>An entry made now by the logged-in user with this version of the software.</summary>
    public static AuditItem Create(string reason, AuditAction action) => new()
    {
        AuditReason = reason,
        AuditAction = action,
        TimeStamp = DateTime.UtcNow,
        User = User.CurrentUser,
        SoftwareVersion = AppInfo.SoftwareVersion,
    };
}
