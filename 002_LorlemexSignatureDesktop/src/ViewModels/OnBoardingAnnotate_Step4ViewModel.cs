/*
 * Wraps an AnnotateViewModel for the fourth onboarding step and gives the view flags for the
 * current project's product type plus the project name. The inner view model gets this object as
 * its wrapper and reports form validity through the write-only FormIsValid setter. Init needs a
 * current project; Previous saves the annotation state before navigating back, and
 * IsRunsImportedAsync imports runs and then announces them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Common.Services.PanelService;
using System.Threading.Tasks;
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.ViewModels
{
    public partial class OnBoardingAnnotate_Step4ViewModel : ViewModelBase, ILauncherView, IAnnotateWrapper
    {
        [ObservableProperty]
        private AnnotateViewModel _annotateViewModel;

        [ObservableProperty]
        private bool _isFlex;

        [ObservableProperty]
        private bool _isFocus;

        [ObservableProperty]
        private bool _isTarget48;

        [ObservableProperty]
        private bool _isTarget96;

        [ObservableProperty]
        private string _projectName;

        [ObservableProperty]
        private bool _isFormValid;

        private readonly IProjectService _projectService;
        private readonly ProjectManager _projectManager;
        private readonly INavigableView _parent;

        public OnBoardingAnnotate_Step4ViewModel(INavigableView parent, IProjectService projectService, ProjectManager projectManager, IPanelService  panelService)
        {
            _projectManager = projectManager;
            _parent = parent;

            AnnotateViewModel = new AnnotateViewModel(projectService, projectManager, this, panelService);
        }

        public void Init()
        {
            // At most one flag is true: a product type other than the four listed leaves all of
            // them false.
            var productType = _projectManager.CurrentProject.ProductType;
            IsFlex = productType == ProductType.Flex;
            IsFocus = productType == ProductType.Focus;
            IsTarget48 = productType == ProductType.Target48;
            IsTarget96 = productType == ProductType.Target96;
            ProjectName = _projectManager.CurrentProject.Name.Value;
        }

        public bool FormIsValid
        {
            // Write-only so the inner annotate view model can set validity without reading it
            // back.
            set => IsFormValid = value;
        }

        public void Previous()
        {
            // Saving comes first so the annotation state is stored before the page changes.
            AnnotateViewModel.SaveOnBoardingState();
            _parent.NavigatePrevious();
        }

        public async Task<bool> IsRunsImportedAsync()
        {
            // A failed import returns false and raises no event.
            if (!await AnnotateViewModel.ImportRuns())            
                return false;

            // The RunUnitAdded change is announced through the project manager only after a
            // successful import.
            _projectManager.OnProjectAndSelectionChanged(EventType.RunUnitAdded, InstanceId);

            return true;
        }
    }
}
