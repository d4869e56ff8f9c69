/*
 * Turns a ConfirmationResult into a button option that carries its label, its style name and the
 * result. Labels come from a fixed lookup table that mixes resource strings with literal text, and
 * any result missing from the table falls back to its enum name.
 */
using System.Collections.Generic;
using Lorlemex.Signature.Desktop.Assets;

namespace Lorlemex.Signature.Desktop.Models;

public class ConfirmationOption
{
    /// <summary>
    /// Maps each result to its button text; a result with no entry here is still accepted and shown
    /// by its enum name.
    /// </summary>
    private static readonly Dictionary<ConfirmationResult, string> ConfirmationOptionDescriptions = new()
    {
        { ConfirmationResult.Cancel, Resources.Cancel },
        { ConfirmationResult.Approve, "Approve" },
        { ConfirmationResult.Save, Resources.Save },
        { ConfirmationResult.ExitWithoutSave, Resources.DontSave },
        { ConfirmationResult.SaveAndClose, Resources.SaveAndClose },
        { ConfirmationResult.Continue, Resources.Continue },
        { ConfirmationResult.SaveAndOverwrite, "Save and overwrite" },
        { ConfirmationResult.ViewErrorLog, "View error log" },
        { ConfirmationResult.Ok, "OK" },
        { ConfirmationResult.CloseApplication, "Close application" },
        { ConfirmationResult.SaveWithoutRunData, Resources.SaveWithoutRunData },
        { ConfirmationResult.Migrate, "Migrate" },
        { ConfirmationResult.RemoveRecentProject, "Remove from list" },
        { ConfirmationResult.CloseWithoutSaving, Resources.CloseWithoutSave },
        { ConfirmationResult.RemovePlate, Resources.DeletePlateOverlayButton },
        { ConfirmationResult.RemovePlates, Resources.DeletePlatesOverlayButton },
        { ConfirmationResult.SaveAndExport, "Save and export" }
    };
    /// <summary>
    /// Looks up the label for a result, e.g. Save gives the Save resource text, while a result with
    /// no entry returns option.ToString().
    /// </summary>
    public static string GetDescription(ConfirmationResult option)
    {
        return ConfirmationOptionDescriptions.TryGetValue(option, out string? description)
            ? description
            : option.ToString();
    }

    public ConfirmationOption(ConfirmationResult result, ButtonStyle buttonStyle = ButtonStyle.Primary)
    {
        Label = GetDescription(result);
        Result = result;
        // Classes is the style name in lower case, e.g. ButtonStyle.Primary becomes "primary", so
        // it can serve as a style class name.
        Classes = buttonStyle.ToString().ToLowerInvariant();
        Style = buttonStyle;
    }
    public string Classes { get; }
    public string Label { get; }
    public ButtonStyle Style { get; }
    public ConfirmationResult Result { get; }
}
