/*
 * Asks for an overlay view to be toggled, with an optional untyped payload that defaults to null.
 */
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.Messages;

public class ToggleOverlayMessage
{
    public ToggleOverlayMessage(OverlayView overlayView, object payload = null)
    {
        OverlayView = overlayView;
        Payload = payload;
    }

    public OverlayView OverlayView { get; }
    public object Payload { get; }
}
