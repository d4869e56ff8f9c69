/*
 * Base for main views that, when removed from the visual tree, calls UnregisterAll on its view
 * model before the base detach logic runs.
 */
using Avalonia;

using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.Views;

namespace Lorlemex.Signature.Desktop.Common;

public abstract class  MainViewComponent : ViewBase
{
    protected MainViewComponent()
    {
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        // Throws SignatureException at detach time if DataContext is null or not a ViewModelBase.
        if (DataContext is not ViewModelBase vmBase)
        {
            throw new SignatureException("Invalid DataContext DataContext");
        }

        vmBase.UnregisterAll();

        base.OnDetachedFromVisualTree(e);
    }
}
