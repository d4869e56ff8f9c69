/*
 * The two states of the sidebar: expanded or collapsed.
 */
namespace Lorlemex.Signature.Desktop.Enums;

public enum SidebarState
{
    Expanded,
    Collapsed,
}
