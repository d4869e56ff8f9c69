/*
 * Holds a panel id and its list of run-unit ids behind the shared panel-plate interface. Both are
 * set once in the constructor.
 */
using Lorlemex.Signature.Common;
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.Infrastructure;

public class PanelPlateStructure : IPanelPlateStructure
{
    public PanelPlateStructure(PanelId panelId, List<RunUnitId> runUnitIds)
    {
        PanelId = panelId;
        RunUnitIds = runUnitIds;
    }

    public PanelId PanelId { get; }
    public List<RunUnitId> RunUnitIds { get; }
}
