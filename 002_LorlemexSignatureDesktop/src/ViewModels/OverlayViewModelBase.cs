/*
 * Gives overlay view models one shared way to close, by broadcasting a ToggleOverlayMessage with
 * OverlayView.None.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Messages;

namespace Lorlemex.Signature.Desktop.ViewModels;

public class OverlayViewModelBase : ViewModelBase
{
    public void CloseOverlay() => Messenger.Send(new ToggleOverlayMessage(OverlayView.None));
}
