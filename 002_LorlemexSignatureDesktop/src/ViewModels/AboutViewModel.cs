/*
 * A view model filling the launcher and application view roles, with nothing to reload.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorlemex.Signature.Desktop.ViewModels;

public class AboutViewModel : ViewModelBase, ILauncherView, IApplicationView
{
    internal bool IsDirty = false;

    internal override Task Refresh()
    {
        // Awaiting callers resume at once, without yielding.
        return Task.CompletedTask;
    }
}
