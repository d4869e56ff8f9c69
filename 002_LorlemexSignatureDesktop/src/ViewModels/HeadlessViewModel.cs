/*
 * Loads a project straight from a command-line path, skipping the welcome screen, and can hand
 * control back to the parent launcher's welcome page. The parent sets CmdLineArguments before
 * OpenExistingProject runs, and the busy service shows loading text while the project is checked
 * and loaded.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Services;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.ViewModels;

public class HeadlessViewModel : ViewModelBase, ILauncherView
{
    private readonly INavigableView _parent;
    private readonly IsBusyService _isBusyService;
    private readonly ProjectManager _projectManager;

    public HeadlessViewModel(INavigableView parent, IsBusyService isBusyService, ProjectManager projectManager)
    {
        _parent = parent;
        _isBusyService = isBusyService;
        _projectManager = projectManager;
    }

    public string[] CmdLineArguments { get; set; }

    public async Task OpenExistingProject()
    {
        _isBusyService.SetBusy(true);
        _isBusyService.SetProgressbarText(Assets.Resources.ProgressBarLoadingProject);

        try
        {
            // Only the first argument is used; an empty or unset array makes this line throw.
            var projectPath = CmdLineArguments[0];

            if (!Storage.FileOperations.ProjectFile(projectPath).IsValidProjectFolder())
            {
                throw new SignatureException($"Project files in the path {projectPath} does not exist");
            }

            await _projectManager.LoadProject(projectPath);
        }
        finally
        {
            // Runs after success and after any exception from validation or loading, so a failed
            // load does not leave the busy indicator on.
            _isBusyService.UnsetBusy();
        }
    }

    public void OpenWelcomeView()
    {
        _parent.ReloadWelcomeView();
    }
}
