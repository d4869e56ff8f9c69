/*
 * Hosts an annotation form inside an overlay and imports runs from it. The constructor hands this
 * instance to the AnnotateViewModel as its wrapper, and form validity comes back through the
 * write-only FormIsValid setter into the observable IsFormValid. ImportRunsAsync passes the import
 * to the annotate model. Only when that reports true does it close the overlay, announce the added
 * run unit to the project manager and show a toast.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Desktop.Services;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Verity.Controls;
using Lorlemex.Verity.Controls.Plots;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class ImportRunDataViewModel : OverlayViewModelBase, IOverlayView, IAnnotateWrapper
{
    [ObservableProperty] private AnnotateViewModel _annotateViewModel;
    [ObservableProperty] private bool _isFormValid;
    private readonly ProjectManager _projectManager;

    public ImportRunDataViewModel(IProjectService projectService, ProjectManager projectManager,
        IPanelService panelService)
    {
        _projectManager = projectManager;
        AnnotateViewModel = new AnnotateViewModel(projectService, _projectManager, this, panelService);
    }

    public async Task ImportRunsAsync()
    {
        if (await AnnotateViewModel.ImportRuns() is true)
        {
            CloseOverlay();
            this._projectManager.OnProjectAndSelectionChanged(EventType.RunUnitAdded, InstanceId);
            Messenger.Send(new ToastMessage("Run(s) imported", AlertType.Information));
        }
    }

    /// <summary>
    /// Setter-only bridge so the wrapped annotate model can update IsFormValid and its change
    /// notification.
    /// </summary>
    public bool FormIsValid
    {
        set => IsFormValid = value;
    }
}
