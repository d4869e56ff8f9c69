using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.Infrastructure;

/// <summary>
/// Tells the views that the selection, the project or the shown page changed.
/// </summary>
public interface IMessageHub
{
    void NotifySelectionChanged(Guid senderGuid);
    void NotifyProjectModified(EventType eventType, Guid senderGuid, List<RunUnitId> runUnitIds = null);
    void ChangePage(QcViews selectedPage);
}
