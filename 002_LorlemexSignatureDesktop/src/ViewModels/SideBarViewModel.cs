/*
 * Builds a two-level tree of panels and their plates from the project manager, and turns a node
 * the user picks into a panel/plate selection context sent back to the manager, tagged with this
 * instance's id. Project events and context changes from other senders call Refresh, which
 * rebuilds the tree and reselects the node matching the manager's current context. It also
 * forwards page changes to the message hub and exposes the sidebar collapse state and whether an
 * overlay is shown.
 */
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorlemex.Verity.Controls.Interfaces;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class SideBarViewModel : ViewModelBase, 
  IRecipient<ProjectEventMessage>,
  IRecipient<ToggleOverlayMessage>,
  IRecipient<ContextChangedMessage>
{
  private readonly ProjectManager _projectManager;
  private readonly IMessageHub _messageHub;
  [ObservableProperty] private bool _projectSelectionExpanded;
  public SidebarCollapseService SidebarCollapseService { get; }
  private ITreeNode _selectedNode;
  public bool OverlayShown { get; private set; }

  public ITreeNode SelectedNode
  {
    get => _selectedNode;
    set
    {
      // Change notification fires only when the reference differs, so reassigning the same node
      // object does nothing.
      if (_selectedNode != value)
      {
        _selectedNode = value;
        OnPropertyChanged(nameof(SelectedNode));
      }
    }
  }


  [ObservableProperty] private List<ITreeNode> _availableSelections = [];
  [ObservableProperty] private bool _hasSelection;

  public SideBarViewModel(SidebarCollapseService sidebarCollapseService, ProjectManager projectManager, IMessageHub messageHub)
  {
    SidebarCollapseService = sidebarCollapseService;
    _projectManager = projectManager;
    _messageHub = messageHub;
    _projectSelectionExpanded = true;
    // Populates the tree at construction so the sidebar has content before any project event
    // arrives.
    Refresh();
  }

  public void ChangeContext(ITreeNode node)
  {
    // The context is set before SelectedNode changes, so the sameness check compares the new node
    // against the previous selection.
    SetSelectionContext(node);
    UpdateUI(node);
  }

  private bool IsNodeSame(ITreeNode node1, ITreeNode node2)
  {
    if (node1 == null || node2 == null)
    {
      return false;
    }

    // Nodes match only when both NodeId and Name are equal; a null on either side never matches,
    // so the first selection always goes through.
    return node1.NodeId.Equals(node2.NodeId) && node1.Name.Equals(node2.Name);
  }
  
  public void SetSelectionContext(ITreeNode node)
  {
    if (IsNodeSame(node, _selectedNode))
    {
      return;
    }
    
    PanelPlateStructure context;

    switch (node)
    {
      case PanelSelectorModel p:
        // A panel node selects the whole panel with no plate list, while a plate node looks up its
        // plate by run-unit id and selects that plate's panel with only that plate.
        context = new PanelPlateStructure(p.PanelId, null);
        break;
      case PlateSelectorModel plateSelectorModel:
      {
        var plate = _projectManager.CurrentProject.GetPlateByRunUnitId(plateSelectorModel.RunUnitId);
        context = new PanelPlateStructure(plate.PanelId, [plate.Id]);
        break;
      }
      default:
        throw new ArgumentException("Invalid node type for conversion to PanelPlatestructure.", nameof(node));
    }
    
    // The InstanceId tag lets Receive(ContextChangedMessage) skip contexts this view model sent
    // itself.
    _projectManager.SelectItem(context, InstanceId);
  }
  
  private IEnumerable<ITreeNode> GetAvailablePanelSelections()
  {
    return _projectManager.GetSortedAvailableSelections()
      .Cast<PanelPlateStructurePresentation>()
      .ToList()
      .Select(panel =>
      {
        // For example, a panel with two run units gets two plate children labelled by PlateId,
        // with " (Excluded)" appended for a user-excluded plate.
        var plates = panel.RunUnitIds
          .Select(runUnit =>
          {
            var plate = _projectManager.CurrentProject.GetPlateByRunUnitId(runUnit);
            return new PlateSelectorModel(
              $"{plate.PlateId}{(plate.UserExcluded ? " (Excluded)" : "")}",
              runUnit);
          }).ToList();
        
        return new PanelSelectorModel(panel.PanelId, panel.PanelName, plates);
      });
  }

  private void UpdateUI(ITreeNode node)
  {
    SelectedNode = node;
  }
  
  internal override Task Refresh()
  {
    AvailableSelections = GetAvailablePanelSelections().ToList();
    HasSelection = AvailableSelections.Count == 0;
    // Sets SelectedNode directly instead of through SetSelectionContext, so rebuilding the tree
    // doesn't send the selection back to the manager.
    UpdateUI(AvailableSelections.FindNode(_projectManager.SelectionContext));
    return Task.CompletedTask;
  }

  public void SidebarChangeCollapseState()
  {
    SidebarCollapseService.ToggleSidebarCollapsed();
  }

  public bool SidebarIsCollapsed()
  {
    return SidebarCollapseService.IsCollapsed;
  }

  [RelayCommand]
  private void ChangePage(QcViews selectedPage)
  {
    _messageHub.ChangePage(selectedPage);
  }
  
  public void Receive(ProjectEventMessage message)
  {
    switch (message.Type)
    {
      // Only these event types rebuild the tree; all other types are ignored.
      case EventType.ProjectLoaded or 
        EventType.ProjectClosed or 
        EventType.ProjectUnloaded or 
        EventType.SignatureChanged or 
        EventType.PanelVersionModified or
        EventType.RunUnitAdded or EventType.RunUnitDeleted or EventType.RunUnitModified:
        Refresh();
        break;
    }
  }

  public void Receive(ToggleOverlayMessage message)
  {
    OverlayShown = message.OverlayView != OverlayView.None;
  }

  public void Receive(ContextChangedMessage message)
  {
    // Changes this instance made are already shown, so only other senders trigger a rebuild.
    if (message.SenderId != InstanceId)
    {
      Refresh();
    }
  }
}
