namespace Lorlemex.Signature.Common;

public interface IHistory
{
    /// <summary>The stored items followed by the pending ones, oldest first.</summary>
    IEnumerable<AuditItem> GetAllItems { get; }
}
