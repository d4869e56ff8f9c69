/*
 * Hosts the main window's view switching and overlay state, driven by messenger messages. The
 * constructor hands the injected services to a new ViewSwitcher, which this class then delegates
 * to. ToggleOverlayMessage sets OverlayShown, and ChangeViewMessage forwards the requested view to
 * the switcher.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class MainWindowViewModel : ViewModelBase, IRecipient<ToggleOverlayMessage>, IRecipient<ChangeViewMessage>
{
    public ViewSwitcher ViewSwitcher { get; }
    [ObservableProperty]
    private bool _overlayShown;

    public MainWindowViewModel(IProjectService projectService, IsBusyService isBusyService,
        IConfirmationService confirmationService, IExportService exportService, ProjectManager projectManager)
    {
        ViewSwitcher = new ViewSwitcher(projectService, isBusyService, confirmationService,
            exportService, projectManager);
    }

    public void Receive(ToggleOverlayMessage message)
    {
        // Any overlay other than None counts as shown, so only OverlayView.None hides it.
        OverlayShown = message.OverlayView != OverlayView.None;
    }

    public void Receive(ChangeViewMessage message)
    {
        ViewSwitcher.SwitchView(message.View);
    }

    /// <summary>
    /// Because this hides the base method with new, it runs only when called through a
    /// MainWindowViewModel reference. It resets the workspace view state and unregisters the
    /// switcher before the base unregistration.
    /// </summary>
    public new void UnregisterAll()
    {
        AppState.WorkspaceViewState.Reset();
        ViewSwitcher.UnregisterAll();
        base.UnregisterAll();
    }
}
