using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Lorlemex.Signature.Desktop.Common.Interfaces;

namespace Lorlemex.Signature.Desktop.Behavior;

public class CtrlClickBehavior : Behavior<Button>
{
    protected override void OnAttached() {
        base.OnAttached();
        // Listens on bubbling PointerPressed to record Ctrl before the button's click reaches the
        // view model. The button marks the press handled itself, so handled events are included.
        AssociatedObject?.AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Bubble, handledEventsToo: true);
    }

    protected override void OnDetaching() {
        AssociatedObject?.RemoveHandler(InputElement.PointerPressedEvent, OnPointerPressed);
        base.OnDetaching();
    }

    private static void OnPointerPressed(object? sender, PointerPressedEventArgs e) {
        var button = sender as Button;
        if (button == null) return;

        // Only a left press updates the flag; other buttons leave the last value in place.
        if (e.GetCurrentPoint(button).Properties.IsLeftButtonPressed)
            if (button.DataContext is ICtrlClickable viewModel)
                viewModel.IsCtrlPressed = e.KeyModifiers.HasFlag(KeyModifiers.Control);
    }
}
