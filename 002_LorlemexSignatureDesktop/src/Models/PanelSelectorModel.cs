using System;
using System.Collections.ObjectModel;
using Lorlemex.Signature.Common;
using Lorlemex.Verity.Controls.Interfaces;

namespace Lorlemex.Signature.Desktop.Models;

/// <summary>
/// PanelId, Name and SubNodes have getters only and no constructor sets them, so they stay at their
/// defaults.
/// </summary>
public class PanelSelectorModel : ITreeNode
{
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
