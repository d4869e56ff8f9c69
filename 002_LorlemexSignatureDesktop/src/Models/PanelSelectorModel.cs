using System;
using System.Collections.ObjectModel;
using Lorlemex.Signature.Common;
using Lorlemex.Verity.Controls.Interfaces;

namespace Lorlemex.Signature.Desktop.Models;

public class PanelSelectorModel : ITreeNode
{
    public PanelSelectorModel(PanelId panelId, string name, IEnumerable<ITreeNode> subNodes)
    {
        PanelId = panelId;
        Name = name;
        NodeId = NodeIdFactory.FromString(panelId.Value);
        SubNodes = new ObservableCollection<ITreeNode>(subNodes);
    }

    /// <summary>
    /// Uniquely identifies the Node. The Panels psName for this implementation, that is only one per node.
    /// </summary>
    public PanelId PanelId { get; }
    public string Name { get; }

    /// <summary>
    /// Uniquely identifies the Node. The Panels psName for this implementation, that is only one per node.
    /// </summary>
    public Guid NodeId { get; init; }
    public ObservableCollection<ITreeNode> SubNodes { get; }
}
