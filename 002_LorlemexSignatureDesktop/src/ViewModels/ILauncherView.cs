namespace Lorlemex.Signature.Desktop.ViewModels;

/// <summary>
/// A page of the launcher or of the new-project wizard.
/// </summary>
public interface ILauncherView
{
}
