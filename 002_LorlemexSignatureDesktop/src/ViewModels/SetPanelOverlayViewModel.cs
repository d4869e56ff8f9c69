/*
 * Overlay that wraps a SetPanelViewModel and passes itself in as the ISetPanelWrapper. It also
 * shows one icon for the current project's product type. Its close command sends the overlay-close
 * message first. Only if SendProjectEventMessageOnClose is set does it then raise
 * PanelVersionModified on the project manager.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using System.Diagnostics.CodeAnalysis;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class SetPanelOverlayViewModel : OverlayViewModelBase, IOverlayView, ISetPanelWrapper
{
    /// <summary>
    /// NotNull tells nullable analysis the field holds a value, which the constructor assigns.
    /// </summary>
    [ObservableProperty] [NotNull] private SetPanelViewModel _setPanelViewModel;
    [ObservableProperty] private bool _isVisibleFlexIcon;
    [ObservableProperty] private bool _isVisibleFocusIcon;
    [ObservableProperty] private bool _isVisibleTarget48Icon;
    [ObservableProperty] private bool _isVisibleTarget96Icon;
    [ObservableProperty] private bool _sendProjectEvent;
    private readonly ProjectManager _projectManager;

    public SetPanelOverlayViewModel(IProjectService projectService, ProjectManager projectManager,
        IPanelService panelService)
    {
        _projectManager = projectManager;
        SetPanelViewModel = new SetPanelViewModel(projectService, _projectManager, panelService, this);
        ShowProductTypeIcon(projectManager.CurrentProject.ProductType);
    }

    /// <summary>
    /// Exactly one flag turns true when the type is one of these four; any other product type hides
    /// every icon.
    /// </summary>
    private void ShowProductTypeIcon(ProductType type)
    {
        IsVisibleFlexIcon = type == ProductType.Flex;
        IsVisibleFocusIcon = type == ProductType.Focus;
        IsVisibleTarget48Icon = type == ProductType.Target48;
        IsVisibleTarget96Icon = type == ProductType.Target96;
    }

    [RelayCommand]
    public void CloseAndSendProjectEventMessage()
    {
        // Closing happens before the optional project event is raised.
        Messenger.Send(new ToggleOverlayMessage(OverlayView.None));
        // Reads the plain SendProjectEventMessageOnClose property, not the observable
        // SendProjectEvent generated from the field above.
        if (SendProjectEventMessageOnClose)
        {
            _projectManager.OnProjectAndSelectionChanged(EventType.PanelVersionModified, InstanceId);
        }
    }

    /// <summary>
    /// Plain auto-properties with no change notification, unlike the observable fields above.
    /// </summary>
    public bool EnableSaveButtons { get; set; }
    public bool SendProjectEventMessageOnClose { get; set; }
}
