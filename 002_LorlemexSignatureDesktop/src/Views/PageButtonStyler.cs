using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Serilog;

namespace Lorlemex.Signature.Desktop.Views;

/// <summary>
/// Custom UI Behavior
/// that updates the background color of the page switcher buttons
/// </summary>
public static class PageButtonStyler
{
    #region Properties
    /// <summary>
    /// Gets or sets the current page
    /// </summary>
    public static readonly AttachedProperty<int> CurrentPageProperty =
        AvaloniaProperty.RegisterAttached<Button, int>(
            "CurrentPage",
            typeof(Button),
            defaultValue: 0,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

    /// <summary>
    /// Gets or sets what page this relates to
    /// </summary>
    public static readonly AttachedProperty<int> PageIndexProperty =
        AvaloniaProperty.RegisterAttached<Button, int>(
            "PageIndex",
            typeof(Button),
            defaultValue: 0,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

    #endregion

    #region Methods

    /// <summary>
    /// Gets the controls current index
    /// </summary>
    /// <param name="element"></param>
    /// <returns>the button's index</returns>
    public static int GetCurrentPage(AvaloniaObject element) =>
        element.GetValue(CurrentPageProperty);

    /// <summary>
    /// Gets the output index
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public static int GetPageIndex(AvaloniaObject element) =>
        element.GetValue(PageIndexProperty);

    static PageButtonStyler()
    {
        // Only a change to CurrentPage restyles the button; a change to PageIndex alone leaves the
        // "pressed" class as it was until CurrentPage changes again.
        CurrentPageProperty.Changed.AddClassHandler<Button>((button, e) =>
        {
            // A button whose CurrentPage is never set keeps the default 0 and raises no change, so
            // it is never styled, even when its PageIndex is 0.
            UpdateButtonClass(button);
        });
    }

    private static void UpdateButtonClass(Button button)
    {
        int currentPage = GetCurrentPage(button);
        int pageIndex = GetPageIndex(button);

        // Equality is the only rule: with CurrentPage 2, the button with PageIndex 2 gets
        // "pressed" and every other button loses it.
        if (currentPage == pageIndex)
        {
            // The button matches the index, apply the class
            button.Classes.Add("pressed");
        }
        else
        {
            // Removing a class the button does not have leaves the class list unchanged.
            button.Classes.Remove("pressed");
        }
    }

    #endregion
}
