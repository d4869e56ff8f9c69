/*
 * Builds view models, and the services they depend on, from concrete classes, with do-nothing
 * INavigableView and ILogger implementations for constructors that need them. Every member except
 * ConfirmationService is an expression-bodied property, so each read constructs a fresh object
 * graph and nothing else is cached between reads. Some properties read others, such as
 * SetPanelViewModel reading SetPanelOverlayViewModel, and build those anew as well.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core.Services;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.ViewModels;
using System;
using System.Collections.Generic;

namespace Lorlemex.Signature.Desktop.Views;

#pragma warning disable CSN1101
public static class DesignData
{
    /// <summary>
    /// The only stored instance; every view model here that takes a confirmation service gets this
    /// same object.
    /// </summary>
    private static readonly Services.IConfirmationService ConfirmationService = new Services.ConfirmationService();
    /// <summary>
    /// A new config per read, so ApplicationService and ExportService never share one.
    /// </summary>
    private static ApplicationConfig ApplicationConfig => new();
    private static Services.ApplicationService ApplicationService => new (ApplicationConfig);

    private static IPanelService PanelService => new PanelService(new PanelDtoRepository(true));

    private static Infrastructure.IMessageHub MessageHub => new Infrastructure.MessageHub();

    /// <summary>
    /// Each read builds its own PanelService, MessageHub and ApplicationService. Because
    /// ProjectService reads this property again, MainWindowViewModel's ProjectService wraps a
    /// different ProjectManager from the one passed to MainWindowViewModel directly.
    /// </summary>
    private static Infrastructure.ProjectManager ProjectManager => new (PanelService, MessageHub, ApplicationService);

    private static Desktop.Services.IProjectService ProjectService => new Services.ProjectService(PanelService, ApplicationService, ProjectManager);

    /// <summary>
    /// New on each read, so SideBarViewModel and TopBarViewModel, built on separate reads, never
    /// share a collapse service.
    /// </summary>
    private static Desktop.Services.SidebarCollapseService SidebarCollapseService => new ();

    private static Desktop.Services.IsBusyService IsBusyService => new();

    private static Desktop.Services.ExportService ExportService => new(ApplicationConfig);
    public static MainWindowViewModel MainWindowViewModel => new(ProjectService, IsBusyService, ConfirmationService, ExportService, ProjectManager);
    public static SideBarViewModel SideBarViewModel => new (SidebarCollapseService, ProjectManager, MessageHub);
    public static TopBarViewModel TopBarViewModel => new (SidebarCollapseService, ProjectService, IsBusyService, ExportService, ConfirmationService, ProjectManager);
    public static BottomBarViewModel BottomBarViewModel => new(ProjectManager);
    public static OverlayViewSwitcher OverlayViewSwitcher => new(PanelService, ProjectService, IsBusyService, ExportService, ProjectManager);

    public static ProgressBarViewModel ProgressBarViewModel => new(true);

    public static ImportRunDataViewModel ImportRunDataViewModel => new (ProjectService, ProjectManager, PanelService);
    public static OnBoardingViewModel OnBoardingViewModel => new(ProjectService, PanelService, ProjectManager, IsBusyService, ConfirmationService, ExportService);
    /// <summary>
    /// The null! passes null for the second parameter with the nullable warning silenced.
    /// </summary>
    public static SampleQcStatusOverlayViewModel SampleQcStatusOverlayViewModel => new(ProjectManager, null!);

    public static SetPanelOverlayViewModel SetPanelOverlayViewModel => new(ProjectService, ProjectManager, PanelService);
    /// <summary>
    /// Reading SetPanelOverlayViewModel builds a second overlay view model with its own
    /// ProjectService, ProjectManager and PanelService.
    /// </summary>
    public static SetPanelViewModel SetPanelViewModel => new(ProjectService, ProjectManager, PanelService, SetPanelOverlayViewModel);
    public static AnnotateViewModel AnnotateViewModel => new (ProjectService, ProjectManager, null!, PanelService);
    public static HistoryViewModel HistoryViewModel => new (ProjectManager, IsBusyService, ExportService);

    /// <summary>
    /// The PanelDtoRepository created here is separate from the one inside PanelService.
    /// </summary>
    public static LauncherViewModel LauncherViewModel =>
        new (PanelService, ProjectManager, new PanelDtoRepository(true), ApplicationService, IsBusyService, ConfirmationService, new DummyLogger());
    public static WelcomeViewModel WelcomeViewModel => new (new DummyNavigableView(), PanelService, ApplicationService, IsBusyService, ConfirmationService, ProjectManager);

    public static HeadlessViewModel HeadlessViewModel => new (new DummyNavigableView(), IsBusyService, ProjectManager);
    public static PlateDetailsViewModel PlateDetailsViewModel => new (ProjectService, ConfirmationService, ProjectManager);
    public static PlateLayoutViewModel PlateLayoutViewModel => new(ProjectManager, ExportService);
    public static HeatMapViewModel HeatMapViewModel => new (IsBusyService, ProjectManager);

    public static DetectabilityViewModel DetectabilityViewModel => new (ProjectService, ProjectManager, IsBusyService);

    public static PlateVariationViewModel PlateVariationViewModel => new (ProjectManager);
    public static PlateDataViewModel PlateDataViewModel => new (ProjectManager);

    public static WorkspaceViewModel WorkspaceViewModel => new(ProjectService, ProjectManager, IsBusyService);

    public static AmplificationCurvesViewModel AmplificationCurvesViewModel => new(ProjectService, IsBusyService, ProjectManager);

    public static QcSummaryViewModel QcSummaryViewModel => new (ProjectService, ConfirmationService, ProjectManager, IsBusyService);

    public static OverviewViewModel OverviewViewModel => new (ProjectService, ProjectManager);

    public static Desktop.ViewModels.QCViews.PlateAndPanelMetricsViewModel PlateAndPanelMetricsViewModel => new (ProjectManager, IsBusyService);
    /// <summary>
    /// Each read also builds a whole LauncherViewModel through the property above.
    /// </summary>
    public static PanelDataFilesViewModel PanelDataFilesViewModel => new(new PanelDtoRepository(true), PanelService, LauncherViewModel, new DummyLogger());
    public static SampleQcViewModel SampleQcViewModel => new(ProjectManager);

    /// <summary>
    /// The scatter plot info starts with an empty item list.
    /// </summary>
    public static SamplePlotViewModel SamplePlotViewModel => new(new Models.Plots.Scatter.ScatterPlotInfo(new List<Models.Plots.Scatter.ScatterPlotInfoItem>(), 1));

    public static AnalysisReportInputOverlayViewModel AnalysisReportInputOverlayViewModel => new(ProjectService, ProjectManager, IsBusyService,ExportService);
}

/// <summary>
/// Every member is empty, so navigation requests from WelcomeViewModel and HeadlessViewModel have
/// no effect.
/// </summary>
internal class DummyNavigableView : INavigableView
{
    public void NavigateNext()
    {
        
    }

    public void NavigatePrevious()
    {
        
    }

    public void ShowFileUpload()
    {
        
    }

    public void Remove()
    {
        
    }

    public void ReloadWelcomeView()
    {
        
    }

}

/// <summary>
/// Discards every log entry, whatever its level or exception.
/// </summary>
internal class DummyLogger : ILogger
{
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // Reports every level as enabled, so callers that check IsEnabled still build their
        // messages before they are dropped.
        return true;
    }

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull
    {
        // No scope object is created; a caller disposing the result must allow for null.
        return null;
    }
}
