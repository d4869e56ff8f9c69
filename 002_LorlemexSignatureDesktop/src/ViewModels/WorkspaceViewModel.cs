using Avalonia;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class WorkspaceViewModel : ViewModelBase, IApplicationView
{
    private readonly IProjectService _projectService;
    private readonly ProjectManager _projectManager;
    private readonly IsBusyService _isBusyService;

    public WorkspaceViewModel(IProjectService projectService, ProjectManager projectManager, IsBusyService isBusyService)
    {
        _projectService = projectService;
        _projectManager = projectManager;
        _isBusyService = isBusyService;
    }

    public Vector OffsetDataScrollViewer { get; set; }

    public ActionComboBoxItem SelectedAction { get; set; }

    public Task CommitChanges(WorkspaceReasonResult result) => Task.CompletedTask;
}
