namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// One legacy audit entry; read by OAFAuditItemExtensions.ReadFromFile.
/// </summary>
internal class OAFAuditItem
{
    public string? AuditReason { get; set; }
    public DateTime TimeStamp { get; set; }
    public OAFUser? User { get; set; }
}
