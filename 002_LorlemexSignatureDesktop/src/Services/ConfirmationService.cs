using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using Lorlemex.Signature.Desktop.Components;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Services;

/// <summary>
/// Concrete implementation of <see cref="IConfirmationService"/> using Avalonia.
/// Encapsulates modal dialog logic within the window.
/// </summary>
/// <example>
/// Sample usage in the code:
/// <code>
/// var result = await Ioc.Default.GetService&lt;IConfirmationService&gt;()!
///     .RequestConfirmationAsync(BuildDialogHelper.ForOverwrite());
/// if (result == ConfirmationResult.SaveAndOverwrite)
/// {
///     await _projectService.SaveAsync();
/// }
/// else
/// {
///     return;
/// }
/// </code>
/// </example>
public class ConfirmationService : IConfirmationService
{
    private bool _isActive;

    /// <summary>
    /// Displays a modal dialog and returns true if the user confirms (approves), otherwise false.
    /// </summary>
    /// <param name="message">Message to display inside the dialog.</param>
    /// <param name="title">Optional custom title (defaults to "Confirmation").</param>
    /// <returns>True if user confirms; otherwise, false.</returns>
    public async Task<bool> RequestConfirmationAsync(string message, string title = "Confirmation")
    {
        // This overload always uses the desktop main window as owner. Outside a classic desktop
        // lifetime the owner is null, and ShowDialogAsync throws InvalidOperationException.
        Window? owner = (Application.Current?.ApplicationLifetime
            as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        var builder = new ConfirmationOption[]
        {
            new(ConfirmationResult.Cancel, ButtonStyle.Secondary),
            new(ConfirmationResult.Approve, ButtonStyle.Primary)
        };
        // Only Approve yields true; Cancel and any other result from closing the dialog yield
        // false.
        return await ShowDialogAsync(title, message, builder, owner) == ConfirmationResult.Approve;
    }

    public async Task<ConfirmationResult> RequestConfirmationAsync(ConfirmationDialogBuilder builder,
        Window? owner = null)
    {
        // An explicit owner takes precedence; the main window is only the fallback.
        owner ??= (Application.Current?.ApplicationLifetime
            as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        return await ShowDialogAsync(builder.Title, builder.Message, builder.Options, owner);
    }

    private async Task<ConfirmationResult> ShowDialogAsync(string title, string message,
        IEnumerable<ConfirmationOption> options, Window? owner)
    {
        if (owner == null)
        {
            throw new InvalidOperationException("Owner window is not available.");
        }

        var dialog = new DialogWindow(title, message, options);
        var overlay = CreateOverlay();
        // The overlay is added before the dialog opens and removed after it returns, so the owner
        // is dimmed only while the modal is up. AddOverlay throws when the owner's content is not
        // a Panel, and this happens before any dialog is shown.
        AddOverlay(owner, overlay);

        var result = await dialog.ShowDialog<ConfirmationResult>(owner);

        RemoveOverlay(owner, overlay);
        return result;
    }

    private static void AddOverlay(Window owner, Border overlay)
    {
        if (owner.Content is Panel panel)
        {
            // Appended as the last child so it draws above the panel's existing children.
            panel.Children.Add(overlay);
        }
        else
        {
            throw new InvalidOperationException("Owner window content must be a Panel to add overlay.");
        }
    }

    private static void RemoveOverlay(Window owner, Border overlay)
    {
        if (owner.Content is Panel panel)
        {
            panel.Children.Remove(overlay);
        }
    }

    private static Border CreateOverlay()
    {
        var overlay = new Border
        {
            Background = new SolidColorBrush(Color.Parse("#A355738B"))
        };
        // Stretching in both directions makes the overlay cover the whole panel.
        overlay.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
        overlay.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
        return overlay;
    }
}
