/*
 * Turns ToggleOverlayMessage broadcasts into the overlay's state. Active follows the enum's
 * numeric value being above zero. On activation a new view model is built for the requested
 * overlay from the services stored by the constructor. On deactivation only a progress bar view is
 * dropped, so any other view stays in CurrentView while Active is false.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models.SampleQc;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.Infrastructure;

namespace Lorlemex.Signature.Desktop.ViewModels;

public class OverlayViewSwitcher : ViewModelBase, IRecipient<ToggleOverlayMessage>
{
    private bool _active;
    private readonly IPanelService _panelService;
    private readonly IProjectService _projectService;
    private readonly IsBusyService _isBusyService;
    private readonly IExportService _exportService;
    private readonly ProjectManager _projectManager;
    /// <summary>
    /// Holds the view built by the latest handled activation; null until the first one.
    /// </summary>
    private IOverlayView? _currentView;

    public bool Active
    {
        get => _active;
        private set => SetProperty(ref _active, value);
    }

    public IOverlayView? CurrentView
    {
        get => _currentView;
        private set => SetProperty(ref _currentView, value);
    }

    public OverlayViewSwitcher(IPanelService panelService, IProjectService projectService, IsBusyService isBusyService,
        IExportService exportService, ProjectManager projectManager)
    {
        _panelService = panelService;
        _projectService = projectService;
        _isBusyService = isBusyService;
        _exportService = exportService;
        _projectManager = projectManager;
    }

    /// <summary>
    /// Each handled case builds a new instance, so no state carries over between openings. None,
    /// EmptyOverlay and unlisted members leave CurrentView as it was.
    /// </summary>
    private void SwitchView(ToggleOverlayMessage message)
    {
        switch (message.OverlayView)
        {
            case OverlayView.ProgressBar:
                CurrentView = new ProgressBarViewModel(false);
                break;
            case OverlayView.ProgressBarIndeterminate:
                CurrentView = new ProgressBarViewModel(true);
                break;
            case OverlayView.ImportRunData:
                CurrentView = new ImportRunDataViewModel(_projectService, _projectManager, _panelService);
                break;
            case OverlayView.SetProjectVersion:
                CurrentView = new SetPanelOverlayViewModel(_projectService, _projectManager, _panelService);
                break;
            case OverlayView.AnalysisReportInput:
                CurrentView = new AnalysisReportInputOverlayViewModel(_projectService, _projectManager, _isBusyService, _exportService);
                break;
            case OverlayView.SampleQcStatus:
                // The payload must be a SampleQcStatusReasonIdentifier; a payload of another type
                // throws InvalidCastException here.
                var id = (SampleQcStatusReasonIdentifier)message.Payload;
                CurrentView = new SampleQcStatusOverlayViewModel(_projectManager, id);
                break;
            case OverlayView.None:
            case OverlayView.EmptyOverlay:
            default:
                break;
        }
    }

    public void Receive(ToggleOverlayMessage message)
    {
        // Any member whose numeric value is above zero activates the overlay, even one SwitchView
        // does not handle, which then shows the previous view.
        Active = message.OverlayView > 0;
        // On closing, only a ProgressBarViewModel is released; other views keep their instance
        // until the next activation replaces it.
        if (Active) SwitchView(message);
        else
            if (CurrentView is ProgressBarViewModel)
            CurrentView = null;
    }
}
