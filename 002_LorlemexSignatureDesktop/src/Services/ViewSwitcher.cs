/*
 * Keeps one QcViewContainer for each QcViews value and exposes the selected one as the observable
 * CurrentView. Each view model is built through a Lazy factory from the injected services, so it
 * exists only once its container's View.Value is first read. Switching moves HasFocus from the old
 * view model to the new one, and UnregisterAll detaches this recipient and every view model that
 * was created.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.ViewModels;
using Lorlemex.Signature.Desktop.ViewModels.QCViews;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.Services;

public partial class ViewSwitcher : ObservableRecipient
{
    private readonly Dictionary<QcViews, QcViewContainer> _views;
    [ObservableProperty]
    [NotNull]
    private QcViewContainer? _currentView;

    public ViewSwitcher(IProjectService projectService, IsBusyService isBusyService,
        IConfirmationService confirmationService, IExportService exportService, ProjectManager projectManager)
    {
        // Activating the ObservableRecipient runs its OnActivated, which registers this instance's
        // message handlers.
        IsActive = true;

        // Every view SwitchView may receive needs a key here; an unknown key throws
        // KeyNotFoundException.
        _views = new Dictionary<QcViews, QcViewContainer>
        {
            { QcViews.Overview, new QcViewContainer(new(() => new OverviewViewModel(projectService, projectManager))) },
            { QcViews.PlateAndPanelMetrics, new QcViewContainer(new(() => new PlateAndPanelMetricsViewModel(projectManager, isBusyService))) },
            { QcViews.PlateDetails, new QcViewContainer(new Lazy<IApplicationView?>(() => new PlateDetailsViewModel(projectService, confirmationService, projectManager))) },
            { QcViews.PlateVariation, new QcViewContainer(new(() => new PlateVariationViewModel(projectManager))) },
            { QcViews.PlateLayout, new QcViewContainer(new(() => new PlateLayoutViewModel(projectManager, exportService))) },
            { QcViews.HeatMap, new QcViewContainer(new(() => new HeatMapViewModel(isBusyService, projectManager))) },
            { QcViews.QcSummary, new QcViewContainer(new(() => new QcSummaryViewModel(projectService, confirmationService, projectManager, isBusyService))) },
            { QcViews.SampleQc, new QcViewContainer(new(() => new SampleQcViewModel(projectManager))) },
            { QcViews.PlateData, new QcViewContainer(new(() => new PlateDataViewModel(projectManager))) },
            { QcViews.Detectability, new QcViewContainer(new(() => new DetectabilityViewModel(projectService, projectManager, isBusyService))) },
            { QcViews.Workspace, new QcViewContainer(new(() => new WorkspaceViewModel(projectService, projectManager, isBusyService))) },
            { QcViews.AmpCurves, new QcViewContainer(new(() => new AmplificationCurvesViewModel(projectService, isBusyService, projectManager))) },
            { QcViews.History, new QcViewContainer(new(() => new HistoryViewModel(projectManager, isBusyService, exportService))) },
            { QcViews.AboutView, new QcViewContainer(new(() => new AboutViewModel())) }

        };

        CurrentView = _views[QcViews.Overview];

        // Reading Value here creates the Overview view model at construction, while the others
        // wait until first switched to.
        CurrentView.View.Value!.HasFocus = true;
    }

    public async Task SwitchView(QcViews selectedView)
    {
        // The old view loses focus before the new one gains it, so switching to the current view
        // leaves HasFocus true; the first switch to a view creates its view model.
        CurrentView.View.Value!.HasFocus = false;
        _views[selectedView].View.Value!.HasFocus = true;
        CurrentView = _views[selectedView];
    }

    public void UnregisterAll()
    {
        Messenger.UnregisterAll(this);

        foreach (var container in _views.Values)
        {
            // IsValueCreated is checked so that unregistering does not build view models that were
            // never shown; only ViewModelBase instances are unregistered.
            if (container.View?.IsValueCreated == true && container.View.Value is ViewModelBase vmBase)
            {
                vmBase.UnregisterAll();
            }
        }
    }
}
