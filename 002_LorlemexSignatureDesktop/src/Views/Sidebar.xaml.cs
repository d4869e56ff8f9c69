/*
 * Manages the sidebar's navigation buttons and a two-level tree of nodes, made of top-level main
 * nodes and their sub nodes, both backed by SideBarViewModel. Button clicks move a "pressed" style
 * class between buttons and decide whether ProjectButton stays checked. Tree selection changes go
 * through ApplySelectionToTree, which informs the view model, marks the main item of a selected
 * sub node with "child-selected", restores remembered expansion and scrolls to the item. Keyboard
 * shortcuts, hooked on the host window while the view is attached, pass the target node to the
 * view model's ChangeContext rather than selecting it in the tree directly. _expandedNodes is
 * shared by the toggle-button handlers, the selection code and the shortcuts, and is pruned
 * against the view model's AvailableSelections.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.Interfaces;
using Button = Avalonia.Controls.Button;
using TreeView = Avalonia.Controls.TreeView;

namespace Lorlemex.Signature.Desktop.Views
{
    public partial class SidebarView : MainViewComponent
    {
        /// <summary>
        /// Every button that can carry the "pressed" class; all of them are cleared before a
        /// clicked button is marked.
        /// </summary>
        private System.Collections.Generic.List<Button> ViewButtons { get; }
        /// <summary>
        /// Subset of buttons whose selection keeps ProjectButton checked; clicking any other view
        /// button unchecks it.
        /// </summary>
        private System.Collections.Generic.List<Button> ProjectButtons { get; }
        /// <summary>
        /// Static, so it is shared by every SidebarView instance. It holds the last clicked button
        /// other than ProjectButton and is null until the first such click.
        /// </summary>
        private static Button LastSelectedButton { get; set; }

        /// <summary>
        /// Only the tree's direct logical children are visited, which are the top-level items that
        /// can receive "child-selected".
        /// </summary>
        private void RemoveChildSelectedClass(TreeView treeView)
        {
            foreach (TreeViewItem? mainNode in treeView.GetLogicalChildren().OfType<TreeViewItem>())
            {
                mainNode.Classes.Remove("child-selected");
            }
        }

        /// <summary>
        /// Ids of nodes recorded as expanded, used to re-expand collapsed top-level items after a
        /// selection change.
        /// </summary>
        private System.Collections.Generic.HashSet<Guid> _expandedNodes = new System.Collections.Generic.HashSet<Guid>();

        public SidebarView()
        {
            // The DataContext is assigned before InitializeComponent, so the XAML bindings see the
            // view model when they are created.
            DataContext = App.GetService<SideBarViewModel>();
            InitializeComponent();
            // Matches the initial state, in which the overview page is the selected one.
            ProjectOverViewButton.Classes.Add("pressed");

            ViewButtons = new System.Collections.Generic.List<Button>
            {
                ProjectButton,
                ProjectOverViewButton,
                SidebarPlateAndPanelButton,
                SidebarPlateDetailsButton,
                SidebarPlateLayoutButton,
                SidebarQcSummaryButton,
                SidebarSampleQCButton,
                SidebarPlateDataButton,
                SidebarTableButton,
                SidebarAmpCurvesButton,
                SidebarHeatMapButton,
                SidebarDetectabilityButton,
                SidebarPlateVariationButton,
                SidebarHistoryButton
            };

            ProjectButtons = new System.Collections.Generic.List<Button>
            {
                ProjectButton,
                ProjectOverViewButton,
                SidebarPlateLayoutButton
            };
            InitializeKeyEvents();
        }
        private void InitializeKeyEvents()
        {
            AttachedToVisualTree += OnAttachedToVisualTree;
            DetachedFromVisualTree += OnDetachedFromVisualTree;
        }

        /// <summary>
        /// The handler is added to the whole window with tunnelling, so the shortcuts reach the
        /// sidebar before the focused control, wherever focus is in the window.
        /// </summary>
        private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            if (this.VisualRoot is Window window)
            {
                window.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
            }
        }

        /// <summary>
        /// Removing the handler on detach stops a sidebar that has left the tree from reacting to
        /// keys, and stops the window from holding onto it.
        /// </summary>
        private void OnDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            if (this.VisualRoot is Window window)
            {
                window.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
            }
        }

        public void PressedClicked(object? sender, RoutedEventArgs args)
        {
            SetSidebarButtonAsSelected(sender);
        }

        private void SidebarDeselectViewButtons()
        {
            // The loop runs only when at least one button is pressed; otherwise there is nothing
            // to clear.
            if (ViewButtons.Any(p => p.Classes.Contains("pressed")))
                foreach (var btn in ViewButtons)
                    btn.Classes.Remove("pressed");
        }

        /// <summary>
        /// Buttons are compared by Name. For example, if LastSelectedButton is the plate-layout
        /// button and ProjectButton is clicked while checked, both ProjectButton and the
        /// plate-layout button end up pressed. If LastSelectedButton is null or the heat-map
        /// button, the overview button is pressed instead and the page changes to Overview.
        /// </summary>
        private void SetSidebarButtonAsSelected(object? sender)
        {
            SidebarDeselectViewButtons();
            var btn = (Button)sender!;
            var context = this.GetDataContext<SideBarViewModel>();

            // Clicking ProjectButton on a collapsed sidebar first expands the sidebar and forces
            // the button checked, so the branch below restores a sub-selection.
            if (context.SidebarIsCollapsed() && btn.Name == ProjectButton.Name)
            {
                context.SidebarChangeCollapseState();
                ProjectButton.IsChecked = true;
            }

            btn.Classes.Add("pressed");
            if (btn.Name == ProjectButton.Name)
            {
                if (ProjectButton.IsChecked != null)
                {
                    if ((bool)ProjectButton.IsChecked && ProjectButtons.Contains(btn))
                    {
                        if (!ProjectButtons.Contains(LastSelectedButton))
                        {
                            ProjectOverViewButton.Classes.Add("pressed");

                            if (context.ChangePageCommand.CanExecute(Enums.QcViews.Overview))
                                context.ChangePageCommand.Execute(Enums.QcViews.Overview);
                        }
                        else
                        {
                            LastSelectedButton.Classes.Add("pressed");
                        }
                    }
                }
            }
            else
            {
                // For any other button, ProjectButton shows as checked exactly when the clicked
                // button belongs to ProjectButtons.
                ProjectButton.IsChecked = ProjectButtons.Contains(btn);
            }

            // ProjectButton is never stored here, so re-pressing it can restore whichever project
            // page was shown before.
            if (ProjectButton != btn)
                LastSelectedButton = btn;
        }

        private void TreeView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {            
            // Only the first newly added item is handled; a deselection with nothing added does
            // nothing.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is ITreeNode node)
            {
                ApplySelectionToTree(sender as TreeView, node); 
            }
        }

        private void ChangeContextInViewModel(ITreeNode? node)
        {
            this.GetDataContext<SideBarViewModel>()
                .ChangeContext(node);
        }

        /// <summary>
        /// The order matters. Old "child-selected" marks are cleared before the new one is added,
        /// and the container found by ExpandNode is used for both marking and scrolling.
        /// </summary>
        private void ApplySelectionToTree(TreeView? treeView, ITreeNode node)
        {
            var context = this.GetDataContext<SideBarViewModel>();
            RemoveChildSelectedClass(treeView!);
            context.SetSelectionContext(node);
            var expandedItem = ExpandNode(treeView!, node);
            // The node is remembered only when the found item is a top-level item that is already
            // expanded.
            if (expandedItem is { IsExpanded: true, Parent: Avalonia.Controls.TreeView })
            {
                _expandedNodes.Add(node.NodeId);
            }

            // For a sub node, expandedItem is its main item, so the parent row gets the
            // "child-selected" style.
            if (!IsMainNode(treeView, node))
                AddChildSelectedClass(expandedItem);

            UpdateExpandedList(treeView);
            treeView!.ScrollIntoView(expandedItem);
        }

        /// <summary>
        /// Only collapsed top-level items are touched, and only by expanding them. An item the user
        /// has collapsed stays collapsed if its id is absent.
        /// </summary>
        private void UpdateExpandedList(TreeView? treeView)
        {
            foreach (TreeViewItem? item in treeView!.GetLogicalChildren().OfType<TreeViewItem>())
            {
                if (item.DataContext is ITreeNode controlNode && item.Parent is not TreeViewItem && !item.IsExpanded)
                    item.IsExpanded = _expandedNodes.Contains(controlNode.NodeId);
            }

            CleanUpExpandedList();
        }

        /// <summary>
        /// Drops every remembered id that no longer belongs to a node in the view model's
        /// AvailableSelections.
        /// </summary>
        private void CleanUpExpandedList()
        {
            var context = this.GetDataContext<SideBarViewModel>();
            var validNodeIds = new System.Collections.Generic.HashSet<Guid>(context.AvailableSelections.Select(node => node.NodeId));
            _expandedNodes.RemoveWhere(nodeId => !validNodeIds.Contains(nodeId));
        }

        /// <summary>
        /// Returns the top-level container for a main node, or the container of its parent for a
        /// direct sub node, and null for deeper or unknown nodes. It sets no IsExpanded itself. For
        /// a collapsed parent it only asks the generator to create containers for the children.
        /// </summary>
        private TreeViewItem? ExpandNode(TreeView treeView, ITreeNode? selectedNode)
        {
            foreach (TreeViewItem? item in treeView.GetLogicalChildren().OfType<TreeViewItem>())
            {
                if (item.DataContext is not ITreeNode node)
                    continue;

                if (node.NodeId == selectedNode!.NodeId)
                {
                    return item;
                }

                foreach (var subItem in node.SubNodes)
                {
                    if (subItem.NodeId != selectedNode.NodeId)
                        continue;

                    if (item.IsExpanded == false)
                    {
                        var index = 0;
                        foreach (var childItem in item.Items)
                        {
                            item.ItemContainerGenerator.CreateContainer(childItem, index++, null);
                        }
                    }
                    return item;
                }
            }
            return null;
        }

        private void AddChildSelectedClass(TreeViewItem? rootItem)
        {
            if (rootItem == null)
                return;

            rootItem.Classes.Add("child-selected");
        }
        
        /// <summary>
        /// Depth-first pre-order walk that skips null SubNodes. For main A with subs A1 and A2,
        /// where A1 has A1a, it yields A, A1, A1a, A2.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ITreeNode> TraverseSubNodes(System.Collections.Generic.IEnumerable<ITreeNode> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                if (node.SubNodes == null) continue;
                foreach (var subNode in TraverseSubNodes(node.SubNodes))
                {
                    yield return subNode;
                }
            }
        }

        /// <summary>
        /// Setting SelectedItem raises the tree's selection change, so the first main node goes
        /// through ApplySelectionToTree like a click would.
        /// </summary>
        private void SelectFirstNode(TreeView? treeView)
        {
            if (treeView!.Items.Count == 0)
                return;

            treeView.SelectedItem = treeView.Items.OfType<ITreeNode>().FirstOrDefault();
        }
        
        /// <summary>
        /// Applies only when a main node is selected. It records that node as expanded and moves
        /// the context to its first sub node, if it has one.
        /// </summary>
        private void SelectFirstSubNode(TreeView? treeView)
        {
            if (treeView?.SelectedItem is not ITreeNode mainNode) return;
            
            if (!IsMainNode(treeView, mainNode)) return;
            
            _expandedNodes.Add(mainNode.NodeId);

            var firstSubNode = mainNode.SubNodes?.FirstOrDefault();
            if (firstSubNode != null)
                ChangeContextInViewModel(firstSubNode);
        }
        
        /// <summary>
        /// With sub nodes [S1, S2, S3], S2 moves to S1 and S1 moves to the parent. A selected main
        /// node has no parent, so nothing happens.
        /// </summary>
        private void SelectPreviousSubNode(TreeView? treeView)
        {
            object? value;
            if ((value = treeView?.SelectedItem) is not ITreeNode selectedNode) return;

            var parentNode = FindParentNode(treeView!, selectedNode);
            var subNodes = parentNode?.SubNodes?.ToList();
            if (subNodes == null) return;

            var selectedIndex = subNodes.FindIndex(n => n.NodeId == selectedNode.NodeId);
            if (selectedIndex > 0)
            {
                var previousNode = subNodes[selectedIndex - 1];
                ChangeContextInViewModel(previousNode);
            }
            else
            {
                ChangeContextInViewModel(parentNode!);
            }
        }

        /// <summary>
        /// Toggles the first top-level item that is selected or marked "child-selected". While a
        /// sub node is selected, its main item is the one that opens or closes.
        /// </summary>
        private void ExpendCollapseSelected(TreeView? treeView)
        {
            if (treeView?.SelectedItem is not ITreeNode)
                return;

            foreach (TreeViewItem? item in treeView.GetLogicalChildren().OfType<TreeViewItem>())
            {
                if (item.Classes.Contains("child-selected") || item.IsSelected)
                {
                    item.IsExpanded = !item.IsExpanded;
                    return;
                }
            }
        }

        /// <summary>
        /// With a main node selected, FindParentNode finds no parent, so the key falls through to
        /// its first sub node. On the last sub node nothing happens.
        /// </summary>
        private void SelectNextSubNode(TreeView? treeView)
        {
            object? value;
            if ((value = treeView?.SelectedItem) is not ITreeNode selectedNode) return;

            var parentNode = FindParentNode(treeView!, selectedNode);
            var subNodes = parentNode?.SubNodes?.ToList();
            if (subNodes == null)
            {
                SelectFirstSubNode(treeView);
                return;
            }

            var selectedIndex = subNodes.FindIndex(n => n.NodeId == selectedNode.NodeId);
            if (selectedIndex >= 0 && selectedIndex + 1 < subNodes.Count)
            {
                var nextNode = subNodes[selectedIndex + 1];
                ChangeContextInViewModel(nextNode);
            }
        }
        
        private void SelectNextMainNode(TreeView treeView) 
            => SelectMainNodeByOffset(treeView, 1);

        private void SelectPreviousMainNode(TreeView treeView) 
            => SelectMainNodeByOffset(treeView, -1);

        /// <summary>
        /// currentIndex is the selected main node's position, or else the position of the main node
        /// whose subtree contains the selection. If neither is found it is -1, so offset 1 gives 0
        /// and selects the first main node. Offset -1 from index 0 gives -1, which is out of range,
        /// so nothing happens.
        /// </summary>
        private void SelectMainNodeByOffset(TreeView treeView, int offset)
        {
            object? value;
            if ((value = treeView.SelectedItem) is not ITreeNode selectedNode) return;

            var tree = treeView.Items.OfType<ITreeNode>().ToList();
            var currentIndex =
                tree.FindIndex(n => n.NodeId == selectedNode.NodeId) != -1
                    ? tree.FindIndex(n => n.NodeId == selectedNode.NodeId)
                    : tree.FindIndex(main =>
                        TraverseSubNodes(new[] { main }).Any(n => n.NodeId == selectedNode.NodeId));

            var adjacentIndex = currentIndex + offset;
            if (adjacentIndex >= 0 && adjacentIndex < tree.Count)
            {
                var adjacentNode = tree[adjacentIndex];
                ChangeContextInViewModel(adjacentNode);
            }
        }
        /// <summary>
        /// Nodes are identified by NodeId, not by reference, here and in the lookups below.
        /// </summary>
        private bool IsMainNode(TreeView treeView, ITreeNode node)
        {
            return treeView.Items.OfType<ITreeNode>().Any(main => main.NodeId == node.NodeId);
        }


        /// <summary>
        /// Searches only one level below the top-level nodes. A deeper node, or a main node itself,
        /// yields null.
        /// </summary>
        private ITreeNode? FindParentNode(TreeView treeView, ITreeNode childNode)
        {
            foreach (var mainNode in treeView.Items.OfType<ITreeNode>())
            {
                if (mainNode.SubNodes != null && mainNode.SubNodes.Any(subNode => subNode.NodeId == childNode.NodeId))
                {
                    return mainNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Keys are ignored while the view model reports an overlay. Handled is set only for the
        /// shortcuts below, so all other keys pass on unchanged.
        /// </summary>
        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            if (this.GetDataContext<SideBarViewModel>().OverlayShown)
                return;
            var ctrl = e.KeyModifiers.HasFlag(KeyModifiers.Control);
            var shift = e.KeyModifiers.HasFlag(KeyModifiers.Shift);

            // Only Control and Shift are checked, so a shortcut still matches when another
            // modifier such as Alt is held as well.
            if (ctrl && !shift)
            {
                switch (e.Key)
                {
                    case Key.OemComma:
                        SelectPreviousSubNode(TreeView);
                        e.Handled = true;
                        break;
                    case Key.Enter:
                        ExpendCollapseSelected(TreeView);
                        e.Handled = true;
                        break;
                    case Key.OemPeriod:
                        SelectNextSubNode(TreeView);
                        e.Handled = true;
                        break;
                }
            }
            else if (ctrl && shift)
            {
                switch (e.Key)
                {
                    case Key.OemComma:
                        SelectPreviousMainNode(TreeView);
                        e.Handled = true;
                        break;
                    case Key.OemPeriod:
                        SelectNextMainNode(TreeView);
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the first main node once the tree has loaded, so the view model starts with a
        /// selection context.
        /// </summary>
        private void LorlemexTree_Loaded(object? sender, RoutedEventArgs e)
        {
            SelectFirstNode(TreeView);
        }

        /// <summary>
        /// Keeps _expandedNodes in step with the expander arrow: checking adds the item's node id
        /// and unchecking removes it.
        /// </summary>
        private void InitializeToggleButton(TreeViewItem item)
        {
            var toogleButton = item.GetVisualDescendants().OfType<ToggleButton>().FirstOrDefault();
            if (toogleButton != null)
            {
                toogleButton.Checked += (_, __) => _expandedNodes.Add((item.DataContext as ITreeNode)?.NodeId ?? Guid.Empty);
                toogleButton.Unchecked += (_, __) => _expandedNodes.Remove((item.DataContext as ITreeNode)?.NodeId ?? Guid.Empty);
            }
        }

        /// <summary>
        /// The handler waits for the item's Loaded event, because its templated ToggleButton is
        /// only found among its visual descendants after that.
        /// </summary>
        private void LorlemexTree_ContainerPrepared(object? sender, ContainerPreparedEventArgs e)
        {
            var treeViewItem = e.Container as TreeViewItem;
            if (treeViewItem is null) return;
            treeViewItem.Loaded += (s, args) => InitializeToggleButton(treeViewItem);
        }
    }
}
