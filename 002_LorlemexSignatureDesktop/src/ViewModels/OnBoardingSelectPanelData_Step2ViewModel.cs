/*
 * Backs the second wizard step, which shows an icon for the current project's product type and
 * hosts a SetPanelViewModel for editing panel data. The step passes itself to that child as its
 * ISetPanelWrapper, and values written through EnableSaveButtons land in IsFormValid.
 * Initialization reads ProjectManager.CurrentProject, so it needs a project to exist already, as
 * step one's Next provides.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Desktop.Infrastructure;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class OnBoardingSelectPanelData_Step2ViewModel : ViewModelBase, ILauncherView, ISetPanelWrapper
{
    [ObservableProperty] private SetPanelViewModel _setPanelViewModel;
    private readonly INavigableView _parent;
    [ObservableProperty] private bool _isFormValid;
    private readonly ProjectManager _projectManager;
    [ObservableProperty]
    private bool _isVisibleFlexIcon;
    [ObservableProperty]
    private bool _isVisibleFocusIcon;
    [ObservableProperty]
    private bool _isVisibleTarget48Icon;
    [ObservableProperty]
    private bool _isVisibleTarget96Icon;

    public OnBoardingSelectPanelData_Step2ViewModel(INavigableView parent,
        IProjectService projectService,
        ProjectManager projectManager, 
        IPanelService panelService)
    {
        _parent = parent;
        _projectManager = projectManager;
        SetPanelViewModel = new SetPanelViewModel(projectService, _projectManager, panelService, this);
    }

    public void Initialization()
    {
        // Uses the null-forgiving operator, so calling this before a project exists throws.
        ShowProductTypeIcon(_projectManager.CurrentProject!.ProductType);
    }
    
    /// <summary>
    /// Exactly one icon flag is true for the four known types; any other type hides all four icons.
    /// </summary>
    private void ShowProductTypeIcon(ProductType type)
    {
        IsVisibleFlexIcon = type is ProductType.Flex;
        IsVisibleFocusIcon = type is ProductType.Focus;
        IsVisibleTarget48Icon = type is ProductType.Target48;
        IsVisibleTarget96Icon = type is ProductType.Target96;
    }

    [RelayCommand]
    public void Previous()
    {
        _parent.NavigatePrevious();
    }

    [RelayCommand]
    public void Next()
    {
        _parent.NavigateNext();
    }

    /// <summary>
    /// Write-only bridge: a value set through the wrapper interface becomes IsFormValid.
    /// </summary>
    public bool EnableSaveButtons
    {
        set => IsFormValid = value;
    }

    public bool SendProjectEventMessageOnClose { get; set; }

    /// <summary>
    /// This step is only shown by the new-project wizard, so its Back button is always shown.
    /// </summary>
    public bool StartupFlow => true;
}
