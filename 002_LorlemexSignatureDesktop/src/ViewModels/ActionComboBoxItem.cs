/*
 * Pairs a display label with the workspace action it stands for.
 */
namespace Lorlemex.Signature.Desktop.ViewModels;

public class ActionComboBoxItem
{
    public string DisplayName { get; set; } = null!;

    public Common.WorkSpaceAction WorkSpaceAction { get; set; }
}
