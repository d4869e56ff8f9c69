/*
 * Tree helpers over ITreeNode collections: pre-order flattening, lookup by selection context or
 * node id, stepping to the next node and finding a parent. Each method recurses through SubNodes.
 */
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Verity.Controls.Interfaces;

namespace Lorlemex.Signature.Desktop.ViewModels;

public static class TreeNodeExtensions
{
    /// <summary>
    /// Yields nodes depth-first in pre-order: for roots A(B, C) and D the order is A, B, C, D.
    /// </summary>
    public static IEnumerable<ITreeNode> Flatten(this IEnumerable<ITreeNode> nodes)
    {
        foreach (var node in nodes)
        {
            yield return node;
            foreach (var child in node.SubNodes.Flatten())
            {
                yield return child;
            }
        }
    }

    /// <summary>
    /// Children are searched before the node itself, so the deepest match wins. Panels match on
    /// PanelId and plates on RunUnitId.
    /// </summary>
    public static ITreeNode? FindNode(this IEnumerable<ITreeNode> roots, SelectionContext? search)
    {
        if (search == null)
            return null;

        foreach (var node in roots)
        {
            var found = node.SubNodes.FindNode(search);
            if (found != null)
                return found;

            if (node is PanelSelectorModel panelSelector && search.PanelId == panelSelector.PanelId)
                return node;

            if (node is PlateSelectorModel plateSelector && search.RunUnitId == plateSelector.RunUnitId)
                return node;
        }

        return null;
    }

    /// <summary>
    /// Matches on NodeId, checking each node before its children.
    /// </summary>
    public static ITreeNode? FindNode(this IEnumerable<ITreeNode> roots, ITreeNode? search)
    {
        if (search == null)
            return null;

        foreach (var node in roots)
        {
            if (node.NodeId == search.NodeId)
                return node;

            var found = node.SubNodes.FindNode(search);
            if (found != null)
                return found;
        }

        return null;
    }

    /// <summary>
    /// Returns the pre-order successor. It returns null when the current node is last or not found,
    /// and the first root when no node is given.
    /// </summary>
    public static ITreeNode? FindNextNode(this IEnumerable<ITreeNode> roots, ITreeNode? currentNode)
    {
        if (currentNode == null)
            return roots.FirstOrDefault();

        var useNextNode = false;
        // flatten all nodes and return the node after the current node
        foreach (var node in roots.Flatten())
        {
            if (useNextNode)
            {
                return node;
            }
            
            if (node.NodeId == currentNode.NodeId)
            {
                useNextNode = true;
            }
        }
        return null;

    }
    
    /// <summary>
    /// Falls back to the first root when no parent is found.
    /// </summary>
    public static ITreeNode? FindParentOrRootNode(this IEnumerable<ITreeNode> roots, ITreeNode? childNode)
    {
        if (childNode == null)
            return roots.FirstOrDefault();
        
        return FindParentOfNode(roots, childNode.NodeId) ?? roots.FirstOrDefault();
    }

    /// <summary>
    /// A root id yields that root itself. A direct child yields the node holding it. Deeper ids are
    /// resolved by recursing into SubNodes, which returns the actual parent.
    /// </summary>
    public static ITreeNode? FindParentOfNode(this IEnumerable<ITreeNode> roots, Guid childNodeId)
    {
        // Check if childNodeId corresponds to one of the root nodes
        var rootMatch = roots.FirstOrDefault((c) => c.NodeId == childNodeId);
        if (rootMatch != null)
            return rootMatch;
        
        foreach (var root in roots)
        {
            // Direct match: childNodeId corresponds to one of the root nodes
            if (root.NodeId == childNodeId)
                return root;

            // Check if childNodeId is a direct child of any node's SubNodes
            if (root.SubNodes.Any((c) => c.NodeId == childNodeId))
                return root;

            // Recursively check in the SubNodes
            var parent = root.SubNodes.FindParentOfNode(childNodeId);
            if (parent != null)
                return parent;
        }

        // No parent found
        return null;
    }
}
