using Avalonia.Controls;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Services;

/// <summary>
/// Asks the user to confirm or choose in a modal dialog.
/// </summary>
public interface IConfirmationService
{
    Task<bool> RequestConfirmationAsync(string message, string title = "Confirmation");
    Task<ConfirmationResult> RequestConfirmationAsync(ConfirmationDialogBuilder builder, Window? owner = null);
}
