using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Infrastructure;

/// <summary>
/// A panel and the run units (plates) of it that are selected or selectable.
/// </summary>
public interface IPanelPlateStructure
{
    PanelId PanelId { get; }
    List<RunUnitId> RunUnitIds { get; }
}
