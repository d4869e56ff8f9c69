/*
 * Answers a confirmation dialog can return, as IConfirmationService.RequestConfirmationAsync does.
 */
namespace Lorlemex.Signature.Desktop.Models;

public enum ConfirmationResult
{
    Cancel,
    Approve,
    Ok,
    No,
    Continue,
    Save,
    SaveAndClose,
    SaveAndExport,
    SaveAndOverwrite,
    SaveWithoutRunData,
    ExitWithoutSave,
    CloseWithoutSaving,
    CloseApplication,
    Migrate,
    RemoveRecentProject,
    RemovePlate,
    RemovePlates,
    /// <summary>
    /// These aliases share the values of RemovePlate and RemovePlates, so they compare equal.
    /// </summary>
    DeletePlate = RemovePlate,
    DeleteSeveralPlates = RemovePlates,
    ViewErrorLog,
}
