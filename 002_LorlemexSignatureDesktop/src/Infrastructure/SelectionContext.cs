/*
 * Tracks what is selected in a panel tree: nothing, a whole panel, or the first run unit of a
 * panel, along with the node the selection came from. Create starts on the first node. After each
 * project change, ProjectManager passes a freshly sorted node list, and the Handle methods move
 * the selection to the matching panel, or to the first node when the old target is gone.
 * IsContextChanged and SetSelectionContext together decide whether a user's choice replaces the
 * selection.
 */
using Lorlemex.Signature.Common;
using System.Collections.Generic;
using System.Linq;

namespace Lorlemex.Signature.Desktop.Infrastructure;

public sealed class SelectionContext
{
    /// <summary>
    /// The node last chosen. FindNextNode uses its PanelId to find the same panel again in a
    /// rebuilt list.
    /// </summary>
    private IPanelPlateStructure _current;

    private SelectionContext()
    {
        RunUnitId = null;
        PanelId = null;
        SelectionType = SelectionType.None;
    }

    private SelectionContext(IPanelPlateStructure panelSelection)
    {
        RunUnitId = null;
        PanelId = panelSelection.PanelId;
        SelectionType = SelectionType.Panel;
        _current = panelSelection;
    }

    public PanelId? PanelId { get; private set; }
    public RunUnitId? RunUnitId { get; private set; }
    public SelectionType SelectionType { get; private set; }

    /// <summary>
    /// An empty list gives a context with nothing selected. Otherwise the first node is selected as
    /// a panel, not as a run.
    /// </summary>
    public static SelectionContext Create(List<IPanelPlateStructure> selections)
    {
        return selections.Count == 0 ?
            new SelectionContext() :
            new SelectionContext(selections.First());
    }

    /// <summary>
    /// Nothing changes while both the selected run and the selected panel still exist. Otherwise
    /// the same panel is chosen if it is still present, or else the first node. A surviving panel
    /// that still has runs gets its first run selected, any other replacement is selected as a
    /// panel, and an empty list clears everything.
    /// </summary>
    public void HandleRemovedPlates(List<IPanelPlateStructure> selections)
    {
        if (!HasSelectedRunUnitBeenRemoved(selections) &&
            !HasSelectedPanelBeenRemoved(selections))
        {
            return;
        }

        var nodeToSelect = ResolveSelectionWhatToSelect(selections);

        if (nodeToSelect is null)
        {
            RunUnitId = null;
            PanelId = null;
            SelectionType = SelectionType.None;
            _current = null;
        }
        else if (_current is not null && _current.PanelId == nodeToSelect.PanelId && nodeToSelect.RunUnitIds.Any())
        {
            SetFirstPlateAsContext(nodeToSelect);
        }
        else
        {
            SetPanelAsContext(nodeToSelect);
        }
    }

    /// <summary>
    /// Fills only an empty selection, choosing the node for the last panel or else the first node,
    /// as a panel. An existing selection is kept when plates are added.
    /// </summary>
    public void HandleAddedPlates(List<IPanelPlateStructure> selections)
    {
        if (SelectionType != SelectionType.None)
        {
            return;
        }

        var nodeToSelect = ResolveSelectionWhatToSelect(selections);
        SetPanelAsContext(nodeToSelect);
    }

    /// <summary>
    /// Refreshes the panel id and node from the rebuilt list without touching the run id or the
    /// selection type. With an empty list, both become null.
    /// </summary>
    public void HandleChangedPanelVersion(List<IPanelPlateStructure> selections)
    {
        var nodeToSelect = ResolveSelectionWhatToSelect(selections);
        ResetPanelId(nodeToSelect);
    }

    public void SetSelectionContext(IPanelPlateStructure panelSelection)
    {
        if (panelSelection.RunUnitIds is not null && panelSelection.RunUnitIds.Any())
        {
            SetFirstPlateAsContext(panelSelection);
        }
        else
        {
            SetPanelAsContext(panelSelection);
        }
    }

    /// <summary>
    /// Returns false when the user picks what is already selected. With nothing selected, a node
    /// for the stored panel that has no runs counts as no change. With a run selected, a node whose
    /// first run is that run counts as no change. Every other case is a change, including any
    /// choice made while a panel is selected.
    /// </summary>
    public bool IsContextChanged(IPanelPlateStructure node)
    {
        if (SelectionType == SelectionType.None)
        {
            if (PanelId == node.PanelId)
            {
                if (node.RunUnitIds is null || !node.RunUnitIds.Any())
                {
                    return false;
                }
            }
        }

        if (SelectionType == SelectionType.RunUnit && node.RunUnitIds is not null && node.RunUnitIds.Any())
        {
            // A node with an empty run list is skipped here.
            var firstNodeGuid = node.RunUnitIds.First();
            if (RunUnitId == firstNodeGuid)
            {
                return false;
            }
        }

        return true;
    }

    private void SetPanelAsContext(IPanelPlateStructure panelSelection)
    {
        RunUnitId = null;
        PanelId = panelSelection.PanelId;
        SelectionType = SelectionType.Panel;
        _current = panelSelection;
    }

    /// <summary>
    /// Selects the node's first run unit, so the node's run list must not be empty.
    /// </summary>
    private void SetFirstPlateAsContext(IPanelPlateStructure panelSelection)
    {
        RunUnitId = panelSelection.RunUnitIds.First();
        PanelId = panelSelection.PanelId;
        SelectionType = SelectionType.RunUnit;
        _current = panelSelection;
    }

    private void ResetPanelId(IPanelPlateStructure panelSelection)
    {
        PanelId = panelSelection?.PanelId;
        _current = panelSelection;
    }

    /// <summary>
    /// Prefers the node for the current panel and falls back to the first node. The result is null
    /// only when the list is empty.
    /// </summary>
    private IPanelPlateStructure ResolveSelectionWhatToSelect(List<IPanelPlateStructure> selections)
    {
        return FindNextNode(selections) ?? selections.FirstOrDefault();
    }

    private IPanelPlateStructure FindNextNode(List<IPanelPlateStructure> roots)
    {
        if (_current is null)
        {
            return roots.FirstOrDefault();
        }

        return roots.FirstOrDefault(node => node.PanelId == _current.PanelId);
    }

    private bool HasSelectedRunUnitBeenRemoved(List<IPanelPlateStructure> selections)
    {
        // A panel-level selection has a null RunUnitId, so no run counts as removed.
        return RunUnitId is not null && !selections
            .SelectMany(s => s.RunUnitIds.Cast<RunUnitId?>())
            .Contains(RunUnitId);
    }

    /// <summary>
    /// Panel ids are made nullable so they compare with the stored nullable id. When no panel is
    /// stored, null is never found, so an empty selection counts as removed and HandleRemovedPlates
    /// will fill it.
    /// </summary>
    private bool HasSelectedPanelBeenRemoved(List<IPanelPlateStructure> selections)
    {
        return !selections
            .Select(s => new PanelId?(s.PanelId))
            .Contains(PanelId);
    }
}
