/*
 * Tracks the sidebar as both a bool and a SidebarState, starting expanded; toggling flips the bool
 * and derives the state from it so both stay in step.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.Services;

public partial class SidebarCollapseService : ObservableObject
{
    [ObservableProperty] private bool _isCollapsed;
    [ObservableProperty] private SidebarState _sidebarState;

    public SidebarCollapseService()
    {
        IsCollapsed = false;
        SidebarState = SidebarState.Expanded;
    }

    public void ToggleSidebarCollapsed()
    {
        IsCollapsed = !IsCollapsed;
        SidebarState = IsCollapsed ? SidebarState.Collapsed : SidebarState.Expanded;
    }
}
