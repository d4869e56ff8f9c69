/*
 * Backs the first step of the new-project wizard, where the user picks a product type and enters a
 * project name and an optional sample matrix. ProjectTypeClicked records the type and resets the
 * shared ProjectManager's current project. Next then writes the name and matrix into that project
 * and asks the parent to move forward. ProjectTypeAndNameValid is re-raised whenever the type,
 * name or matrix changes, so a bound control can follow it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Serilog;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Infrastructure;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class OnBoardingNewProject_Step1ViewModel : ViewModelBase, ILauncherView
{
    private readonly INavigableView _parent;
    private readonly IPanelService _panelService;
    private readonly ProjectManager _projectManager;

    public OnBoardingNewProject_Step1ViewModel(INavigableView parent, IPanelService panelService, ProjectManager projectManager)
    {
        _parent = parent;
        _panelService = panelService;
        _projectManager = projectManager;
    }

    /// <summary>
    /// One flag per product type; ProjectTypeClicked sets the flag matching the selection and
    /// clears the other three.
    /// </summary>
    [ObservableProperty]
    private bool _isTarget48Selected;

    [ObservableProperty]
    private bool _isTarget96Selected;
    
    [ObservableProperty]
    private bool _isFocusSelected;
    
    [ObservableProperty]
    private bool _isFlexSelected;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ProjectTypeAndNameValid))]
    private ProductType _selectedProjectType;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(ProjectTypeAndNameValid))]
    [CustomValidation(typeof(Validation), nameof(Validation.ValidateProjectName))]
    private string? _projectName;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [NotifyPropertyChangedFor(nameof(ProjectTypeAndNameValid))]
    [CustomValidation(typeof(Validation), nameof(Validation.ValidateSampleMatrix))]
    private string? _sampleMatrix;
    
    /// <summary>
    /// True only for one of the four listed types, a name that ProjectName.IsInvalid accepts, and a
    /// sample matrix that is either valid or null/empty. For example, Flex with a valid name and an
    /// empty matrix passes.
    /// </summary>
    public bool ProjectTypeAndNameValid => SelectedProjectType is (ProductType.Target96 or 
                                               ProductType.Target48 or 
                                               ProductType.Flex or 
                                               ProductType.Focus) &&
                                          !Signature.Common.ProjectName.IsInvalid(ProjectName, out var _) &&
                                          (!Signature.Common.SampleMatrix.IsInvalid(SampleMatrix, out var _) || string.IsNullOrEmpty(SampleMatrix))!;

    public void ProjectTypeClicked(ProductType selectedProjectType)
    {
        SelectedProjectType = selectedProjectType;
        IsTarget48Selected = SelectedProjectType == ProductType.Target48;
        IsTarget96Selected = SelectedProjectType == ProductType.Target96;
        IsFocusSelected = SelectedProjectType == ProductType.Focus;
        IsFlexSelected = SelectedProjectType == ProductType.Flex;

        // Clearing forces the next Next to create a fresh project with the newly chosen type,
        // since Next only renames an existing project and never changes its type.
        _projectManager.ClearCurrentProject();
    }

    [RelayCommand]
    public void Next()
    {
        // With no current project, one is created from the selected type and name; otherwise only
        // the name is overwritten and the earlier type is kept.
        if (_projectManager.CurrentProject == null)
        {
            _projectManager.CreateProject(SelectedProjectType, new Signature.Common.ProjectName(ProjectName));
        }
        else
        {
            _projectManager.CurrentProject.Name = new Signature.Common.ProjectName(ProjectName);
        }

        // When SampleMatrix.IsInvalid rejects the matrix, any earlier value on the project is
        // reset to null rather than kept.
        if (!Signature.Common.SampleMatrix.IsInvalid(SampleMatrix, out var _))
        {
            _projectManager.CurrentProject.SampleMatrix = new SampleMatrix(SampleMatrix);
        }
        else
        {
            _projectManager.CurrentProject.SampleMatrix = null;
        }
        
        _parent.NavigateNext();
    }

    /// <summary>
    /// Passes on whatever product types the panel service reports, for the type selection.
    /// </summary>
    public List<ProductType> AvailablePanelTypes()
    {
        return _panelService.GetAvailableProductTypes();
    }
}
