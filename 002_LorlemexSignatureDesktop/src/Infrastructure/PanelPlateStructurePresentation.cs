/*
 * Carries the same panel and run-unit pairing as the plain structure, plus a panel name for
 * display. The name can change later, while the id and the list reference stay fixed.
 */
using Lorlemex.Signature.Common;
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.Infrastructure;

public class PanelPlateStructurePresentation : IPanelPlateStructure
{
    public PanelPlateStructurePresentation(PanelId panelId, string panelName, List<RunUnitId> runUnitIds)
    {
        PanelId = panelId;
        PanelName = panelName;
        RunUnitIds = runUnitIds;
    }

    public PanelId PanelId { get; }
    public string PanelName { get; set; }
    public List<RunUnitId> RunUnitIds { get; }
}
