/*
 * Produces ready-made ConfirmationDialogBuilder instances for the desktop app's confirmation
 * prompts, each pairing a resource title and message with the buttons the user can pick. Each
 * factory creates a fresh builder, so a caller can chain further settings without affecting any
 * other dialog. The builder is handed to ConfirmationService.RequestConfirmationAsync, which reads
 * its Title, Message and Options, shows a modal dialog over the main window and returns the
 * ConfirmationResult of the chosen button.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Assets;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Services;

/// <summary>
/// Every factory except ForSignatureException adds Cancel first with Secondary style, and the next
/// options carry the results a caller checks for. Several results recur across dialogs
/// (ExitWithoutSave, Continue, SaveAndClose), so a caller has to read the result in light of the
/// factory it used.
/// </summary>
public static class BuildDialogHelper
{
    public static ConfirmationDialogBuilder ForOverwrite()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.OverwriteDialogTitle)
            .WithMessage(Resources.OverwriteDialogBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.SaveAndOverwrite, ButtonStyle.Primary);
    }

    /// <summary>
    /// Three-way prompt with the OpenProjectDialogBody text: Cancel, Save as the primary action, or
    /// ExitWithoutSave as the tertiary one.
    /// </summary>
    public static ConfirmationDialogBuilder ForSaveModifiedProject()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.UnsavedChangesTitle)
            .WithMessage(Resources.OpenProjectDialogBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.Save, ButtonStyle.Primary)
            .AddOption(ConfirmationResult.ExitWithoutSave, ButtonStyle.Tertiary);
    }

    /// <summary>
    /// Same title as ForSaveModifiedProject, but with the close-specific body and the SaveAndClose
    /// / CloseWithoutSaving results instead of Save / ExitWithoutSave.
    /// </summary>
    public static ConfirmationDialogBuilder ForCloseModifiedProject()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.UnsavedChangesTitle)
            .WithMessage(Resources.SaveUnsavedChangesOnCloseBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.SaveAndClose, ButtonStyle.Primary)
            .AddOption(ConfirmationResult.CloseWithoutSaving, ButtonStyle.Tertiary);
    }

    /// <summary>
    /// Only two options, so the one outcome other than Cancel is SaveAndExport.
    /// </summary>
    public static ConfirmationDialogBuilder ForSaveAndExport()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.UnsavedChangesTitle)
            .WithMessage(Resources.SaveAndExportBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.SaveAndExport, ButtonStyle.Primary);
    }

    public static ConfirmationDialogBuilder ForMigrate()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.MigrateDialogTitle)
            .WithMessage(Resources.MigrateDialogMessage)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.Migrate, ButtonStyle.Primary);
    }

    /// <summary>
    /// Picks singular or plural wording and result by count. Only count &gt; 1 selects the plural
    /// set, while 1, 0 and negative counts all get the singular one. For example, count 3 gives
    /// DeletePlatesOverlayHeading, DeletePlatesOverlayText and DeleteSeveralPlates, and count 1
    /// gives DeletePlateOverlayHeading, DeletePlateOverlayText and DeletePlate.
    /// </summary>
    public static ConfirmationDialogBuilder ForDeletePlates(int count)
    {
        string title = Resources.DeletePlatesOverlayHeading;
        // Despite its name this holds the singular heading and becomes the title;
        // messageContentSingle holds the singular body text.
        string messageSingle = Resources.DeletePlateOverlayHeading;
        string messageMultiple = Resources.DeletePlatesOverlayText;
        string messageContentSingle = Resources.DeletePlateOverlayText;
        string actualTitle = count > 1 ? title : messageSingle;
        var confirmationResult = count > 1
            ? ConfirmationResult.DeleteSeveralPlates
            : ConfirmationResult.DeletePlate;
        string actualMessage = count > 1 ? messageMultiple : messageContentSingle;

        // The delete option uses Urgent style rather than Primary.
        return new ConfirmationDialogBuilder()
            .WithTitle(actualTitle)
            .WithMessage(actualMessage)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(confirmationResult, ButtonStyle.Urgent);
    }

    public static ConfirmationDialogBuilder ForRemoveRecentProject(string path)
    {
        // Built from a literal English string rather than from Resources. The path is inserted as
        // given, and a null path interpolates as an empty string.
        string message =
            $"The path {path} or the project files in the path does not exist. If it is on a removable or network drive, please make sure that the drive is connected.";

        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.RemoveRecentProjectDialogTitle)
            .WithMessage(message)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.RemoveRecentProject, ButtonStyle.Primary);
    }

    /// <summary>
    /// Shares the Exit title and body with ForOnBoardingExitSaveWithoutRunData; only the primary
    /// result differs (SaveAndClose here, SaveWithoutRunData there), and that is how callers tell
    /// the two outcomes apart.
    /// </summary>
    public static ConfirmationDialogBuilder ForApplicationExitSaveAndClose()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.ExitDialogTitle)
            .WithMessage(Resources.ExitDialogBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.SaveAndClose, ButtonStyle.Primary)
            .AddOption(ConfirmationResult.ExitWithoutSave, ButtonStyle.Tertiary);
    }

    /// <summary>
    /// Continue is styled Urgent here, whereas the mapping and product-type prompts give the same
    /// result Primary style.
    /// </summary>
    public static ConfirmationDialogBuilder ForOnBoardingDiscardProject()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.DiscardProject)
            .WithMessage(Resources.PreNewProjectDialogBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.Continue, ButtonStyle.Urgent);
    }

    public static ConfirmationDialogBuilder ForOnBoardingExitSaveWithoutRunData()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.ExitDialogTitle)
            .WithMessage(Resources.ExitDialogBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.SaveWithoutRunData, ButtonStyle.Primary)
            .AddOption(ConfirmationResult.ExitWithoutSave, ButtonStyle.Tertiary);
    }

    public static ConfirmationDialogBuilder ForOnBoardingMappingsLost()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.OnboardingMappingChangeTitle)
            .WithMessage(Resources.OnboardingMappingChangeBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.Continue, ButtonStyle.Primary);
    }

    public static ConfirmationDialogBuilder ForOnBoardingProductTypeChange()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.OnboardingProductTypeChangeTitle)
            .WithMessage(Resources.OnboardingProductTypeChangeBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.Continue, ButtonStyle.Primary);
    }

    /// <summary>
    /// Uses the no-save body, so the only alternative to Cancel is CloseApplication.
    /// </summary>
    public static ConfirmationDialogBuilder ForOnboardingExitCloseApplication()
    {
        return new ConfirmationDialogBuilder()
            .WithTitle(Resources.ExitDialogTitle)
            .WithMessage(Resources.ExitDialogNoSaveOptionBody)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.CloseApplication, ButtonStyle.Primary);
    }

    /// <summary>
    /// exception must be non-null, because GetType on a null reference throws
    /// NullReferenceException.
    /// </summary>
    public static ConfirmationDialogBuilder ForException(Exception exception)
    {
        string title = Resources.UnexpectedExceptionDialogHeader;
        var exceptionType = exception.GetType().Name;
        var helpOption = ConfirmationOption.GetDescription(ConfirmationResult.ViewErrorLog);
        var cancelOption = ConfirmationOption.GetDescription(ConfirmationResult.Cancel);
        // The resource text is the format string: {0} receives the exception type's short name,
        // {1} the ViewErrorLog button description and {2} the Cancel description, so the message
        // can name the buttons added below. For example, a System.IO.IOException fills {0} with
        // "IOException".
        string message = string.Format(
            Resources.UnexpectedExceptionDialogBody,
            exceptionType, helpOption,
            cancelOption);

        return new ConfirmationDialogBuilder()
            .WithTitle(title)
            .WithMessage(message)
            .AddOption(ConfirmationResult.Cancel, ButtonStyle.Secondary)
            .AddOption(ConfirmationResult.ViewErrorLog, ButtonStyle.Primary);
    }

    /// <summary>
    /// Single Ok button and no Cancel; the body is the exception's own Message, shown unchanged.
    /// </summary>
    public static ConfirmationDialogBuilder ForSignatureException(SignatureException signatureException)
    {
        string title = Resources.SignatureExceptionDialogHeader;
        string message = signatureException.Message;

        return new ConfirmationDialogBuilder()
            .WithTitle(title)
            .WithMessage(message)
            .AddOption(ConfirmationResult.Ok, ButtonStyle.Primary);
    }
}
