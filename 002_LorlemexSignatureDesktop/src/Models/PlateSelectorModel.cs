/*
 * Represents a plate as a tree node keyed by its run unit id.
 */
using Lorlemex.Signature.Common;
using System;
using System.Collections.ObjectModel;
using Lorlemex.Verity.Controls.Interfaces;

namespace Lorlemex.Signature.Desktop.Models;

public class PlateSelectorModel : ITreeNode
{
    public string Name { get; }
    public Guid NodeId { get; init; }

    /// <summary>
    /// Uniquely identifies the Node. The RunUnitId for this implementation.
    /// </summary>
    public RunUnitId RunUnitId { get; }
    public ObservableCollection<ITreeNode> SubNodes { get; private set; } = [];
    public PlateSelectorModel(string name, RunUnitId runUnitId, Guid? nodeId = null)
    {
        Name = name;
        RunUnitId = runUnitId;
        // Without a given id, the node id is hashed from the run unit id's string form, so the
        // same run unit always gets the same Guid.
        NodeId = nodeId ?? NodeIdFactory.FromString(runUnitId.Value.ToString());
    }
}
