/*
 * Holds the one current project and its selection context, and passes project changes on to
 * listeners through the message hub. Creating, loading and migrating all go through
 * SetCurrentProject, which rebuilds the selection from panels sorted by name. Loading and
 * migrating run on a worker thread, then normalize the project and record it among the recent
 * projects. SelectItem and OnProjectAndSelectionChanged update the selection context before they
 * notify, so listeners read the new state. Saving and anonymized copying write the project to
 * disk; the copy goes to a path with the suffix '_anonymized'.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Services;
using Lorlemex.Signature.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lorlemex.Signature.Desktop.Infrastructure;

public class ProjectManager
{
    private readonly IPanelService _panelService;
    private readonly ApplicationService _applicationService;
    /// <summary>
    /// This is null until a project is created, loaded or migrated, and null again after
    /// ClearCurrentProject. Members such as SetProjectName, GetSortedAvailableSelections and
    /// SaveProjectAsync use it without a check, so they need a project set first.
    /// </summary>
    private IProject _currentProject;

    public ProjectManager(IPanelService panelService, IMessageHub messageHub, ApplicationService applicationService)
    {
        _panelService = panelService;
        MessageHub = messageHub;
        _applicationService = applicationService;
    }

    public IProject CurrentProject => _currentProject;
    public SelectionContext SelectionContext { get; private set; }
    private IMessageHub MessageHub { get; }

    public void ClearCurrentProject()
    {
        _currentProject = null;
        SelectionContext = null;
    }

    /// <summary>
    /// The selection is rebuilt from the new project's panels. It starts on the first panel by
    /// name, or empty when the project uses no panels.
    /// </summary>
    private void SetCurrentProject(IProject project)
    {
        _currentProject = project;

        var sortedAvailableSelections = GetSortedAvailableSelections().ToList();
        SelectionContext = SelectionContext.Create(sortedAvailableSelections);
    }

    /// <summary>
    /// The context is updated and a selection message sent only when the context reports a change.
    /// Choosing the current run again leaves the state alone and sends nothing.
    /// </summary>
    public void SelectItem(IPanelPlateStructure panelPlateStructure, Guid senderGuid)
    {
        if (SelectionContext.IsContextChanged(panelPlateStructure))
        {
            SelectionContext.SetSelectionContext(panelPlateStructure);
            MessageHub.NotifySelectionChanged(senderGuid);
        }
    }

    /// <summary>
    /// For deletions, additions and panel-version changes, the selection context is adjusted before
    /// the modification message goes out, so receivers read the updated selection. Every other
    /// event type only sends the message.
    /// </summary>
    public void OnProjectAndSelectionChanged(EventType eventType, Guid senderGuid, List<RunUnitId> runUnitIds = null)
    {
        var sortedAvailableSelections = GetSortedAvailableSelections().ToList();
        if (eventType == EventType.RunUnitDeleted)
        {
            SelectionContext.HandleRemovedPlates(sortedAvailableSelections);
        }
        if (eventType == EventType.RunUnitAdded)
        {
            SelectionContext.HandleAddedPlates(sortedAvailableSelections);
        }
        if (eventType == EventType.PanelVersionModified)
        {
            SelectionContext.HandleChangedPanelVersion(sortedAvailableSelections);
        }
        MessageHub.NotifyProjectModified(eventType, senderGuid, runUnitIds);
    }

    /// <summary>
    /// Yields one entry per used panel, ordered by panel name; for example, panels 'B' and 'A' come
    /// out as A then B. Each entry lists the ids of that panel's plates, ordered by their sort
    /// helper. Plates are fetched once up front, but the per-panel query runs only when the result
    /// is enumerated, which the callers here do with ToList.
    /// </summary>
    public IEnumerable<IPanelPlateStructure> GetSortedAvailableSelections()
    {
        var allPlates = CurrentProject.GetPlates();
        return CurrentProject.GetAllUsedPanelsInProject()
            .OrderBy(panel => panel.Name)
            .Select(panel => new PanelPlateStructurePresentation(
                panel.PanelId,
                panel.Name,
                allPlates
                    .Where(plate => plate.PanelId == panel.PanelId)
                    .OrderBy(plate => plate.SortOrderHelper)
                    .Select(plate => plate.Id)
                    .ToList()));
    }

    /// <summary>
    /// With no project there are no unsaved changes, so false is returned at once. Otherwise the
    /// flag is read on a worker thread, which needs the current project to be a concrete Project.
    /// </summary>
    public Task<bool> IsProjectModifiedAsync()
    {
        if (CurrentProject is null)
        {
            return Task.FromResult(false);
        }

        return Task.Run(() => ((Project)CurrentProject).IsModified);
    }

    public void CreateProject(ProductType productType, ProjectName projectName)
    {
        var newProject = ProjectFactory.CreateProject("", _panelService, productType, projectName);
        SetCurrentProject(newProject);
    }

    /// <summary>
    /// Renaming notifies listeners with a ProjectModified event and leaves the selection context
    /// untouched.
    /// </summary>
    public void SetProjectName(ProjectName projectName, Guid senderId)
    {
        CurrentProject.Name = projectName;
        MessageHub.NotifyProjectModified(EventType.ProjectModified, senderId);
    }

    /// <summary>
    /// On a worker thread, the project is loaded, made current, normalized and then recorded as
    /// recent, in that order. So the recent list receives the normalized project.
    /// </summary>
    public Task LoadProject(string projectPath)
    {
        return Task.Run(() =>
        {
            var selectedPath = projectPath;
            var loadedProject = ProjectFactory.LoadProject(selectedPath, _panelService);
            SetCurrentProject(loadedProject);
            Normalizations.NormalizeProject((Project)CurrentProject);
            _applicationService.SaveToMostRecentProjects(selectedPath, CurrentProject);
        });
    }

    /// <summary>
    /// Loads a project from disk without touching the current project or the selection.
    /// </summary>
    private Task<IProject> GetProjectOnFile(string projectPath)
    {
        return Task.Run(() =>
        {
            return ProjectFactory.LoadProject(projectPath, _panelService);
        });
    }

    /// <summary>
    /// Follows the same steps as loading, but the factory migrates from the old path, and the new
    /// path is the one recorded as recent.
    /// </summary>
    public Task MigrateProject(string oldProjectPath, string projectPath)
    {
        return Task.Run(() =>
        {
            var migratedProject = ProjectFactory.MigrateProject(oldProjectPath, projectPath, _panelService);
            SetCurrentProject(migratedProject);
            Normalizations.NormalizeProject((Project)CurrentProject);
            _applicationService.SaveToMostRecentProjects(projectPath, CurrentProject);
        });
    }

    /// <summary>
    /// A null path is handed to Save unchanged; the recent list then uses the project's own path
    /// after the save. Any exception goes to the shared handler and comes back as false instead of
    /// propagating.
    /// </summary>
    public Task<bool> SaveProjectAsync(string projectPath = null)
    {
        return Task.Run(() =>
        {
            try
            {
                CurrentProject.Save(projectPath);
                _applicationService.SaveToMostRecentProjects(CurrentProject.ProjectPath, CurrentProject);
                return true;
            }
            catch (Exception ex)
            {
                ex.Handle();
                return false;
            }
        });
    }

    /// <summary>
    /// The current project must be a concrete Project. It gets an audit entry and is saved first,
    /// so the copy read back from disk includes that entry. The reloaded instance is then
    /// anonymized and saved under the suffixed path, and the raw data files are copied beside it.
    /// For a source path ending in 'study', the returned path ends in 'study_anonymized'.
    /// </summary>
    public async Task<String> CreateAnonymizedCopy()
    {
        var project = CurrentProject as Project;
        var sourceProjectPath = project.ProjectPath;

        project.Audit(AuditItem.Create($"Creating anonymized project copy '{project.ProjectPath + "_anonymized"}'", AuditAction.CreatingProjectAnonymizedCopy));
        project.Save();

        var currentProject = await GetProjectOnFile(sourceProjectPath);

        AnonymizeProject((Project)currentProject, "_anonymized");
        currentProject.Save();

        CopyRawProbeFamAndAmpCurveFiles(sourceProjectPath, "_anonymized");

        return currentProject.ProjectPath;
    }

    /// <summary>
    /// Copies each file from the 'amplification_curves' and 'raw_probe_fam' subfolders into the
    /// same subfolders under the suffixed path. The source folders and the target folders must all
    /// exist, or enumerating or copying throws.
    /// </summary>
    private static void CopyRawProbeFamAndAmpCurveFiles(string sourceProjectPath, string suffix)
    {
        var sourceAmpCurvesPath = System.IO.Path.Join(sourceProjectPath, "amplification_curves");
        var sourceRawProbeFamPath = System.IO.Path.Join(sourceProjectPath, "raw_probe_fam");

        var sourceAmpFiles = System.IO.Directory.EnumerateFiles(sourceAmpCurvesPath);
        var sourceRawProbeFamFiles = System.IO.Directory.EnumerateFiles(sourceRawProbeFamPath);

        foreach (var currentFile in sourceAmpFiles)
        {
            var fileName = System.IO.Path.GetFileName(currentFile);
            var targetFileName = System.IO.Path.Join(sourceProjectPath + suffix, "amplification_curves", fileName);

            // Files already present in the target are kept, because File.Copy without overwrite
            // throws on an existing file.
            if (!System.IO.File.Exists(targetFileName))
            {
                System.IO.File.Copy(currentFile, targetFileName);
            }
        }

        foreach (var currentFile in sourceRawProbeFamFiles)
        {
            var fileName = System.IO.Path.GetFileName(currentFile);
            var targetFileName = System.IO.Path.Join(sourceProjectPath + suffix, "raw_probe_fam", fileName);

            if (!System.IO.File.Exists(targetFileName))
            {
                System.IO.File.Copy(currentFile, targetFileName);
            }
        }
    }

    /// <summary>
    /// Clears the personal and free-text fields, adds the suffix to the path and name, and clears
    /// the history. It then replaces sample and plate ids layout by layout with ids built from
    /// position.
    /// </summary>
    private static void AnonymizeProject(Project project, string suffix)
    {
        project.ProjectPath += suffix;
        project.SampleMatrix = null;
        project.Comment = null;
        project.ReportComment = null;
        project.CustomerName = null;
        project.CustomerEmail = null;
        project.BusinessDevelopmentManagerName = null;
        project.BusinessDevelopmentManagerEmail = null;
        project.AnalysisLabName = null;
        project.AnalysisLabEmail = null;
        project.Name = new ProjectName($"{project.Name}_anonymized");
        project.ClearHistory();

        var layouts = project.GetAllPlateLayouts().ToList();
        // Counts layouts from 1 and supplies the p-number in every generated id. It advances once
        // per layout, including layouts that have no plates.
        var samplesIndex = 1;
        foreach (var layout in layouts)
        {
            // Plates are matched to the layout by PlateId before either one is renamed, so the
            // match uses the original ids.
            var plateNormalizationList = project.GetPlates().Where(p => p.PlateId == layout.PlateId).ToList();
            if (plateNormalizationList.Count > 0)
            {
                foreach (var plateNormalization in plateNormalizationList)
                {
                    // Samples on each plate are numbered from 1; for example, the third sample on
                    // the second layout becomes 'p2s3'.
                    var sampleIndex = 1;
                    foreach (var sample in plateNormalization.Samples)
                    {
                        // Wells in every layout that hold the sample's id are relabelled before
                        // the sample itself, because the match compares against the sample's old
                        // id.
                        foreach (var layoutWell in layouts.SelectMany(plateLayout => plateLayout.Wells.Where(well => well.SampleId.Value == sample.SampleId.Value)))
                        {
                            layoutWell.SampleId = new SampleId($"p{samplesIndex}s{sampleIndex}");
                        }
                        sample.SampleId = new SampleId($"p{samplesIndex}s{sampleIndex}");
                        sampleIndex++;
                    }

                    // Each plate on the layout takes the layout's new plate id and loses its rerun
                    // link and review comments.
                    plateNormalization.PlateId = new PlateId($"p{samplesIndex}");
                    plateNormalization.RerunOf = new RerunOf(string.Empty);
                    plateNormalization.ReviewComments = string.Empty;
                }
            }
            else
            {
                // A layout with no plates still gets position-based sample ids, numbered in well
                // order.
                var sampleIndex = 1;
                foreach (var layoutWell in layout.Wells)
                {
                    layoutWell.SampleId = new SampleId($"p{samplesIndex}s{sampleIndex}");
                    sampleIndex++;
                }
            }

            layout.PlateId = new PlateId($"p{samplesIndex}");
            samplesIndex++;
        }

        RenamePlateRuns(project);
    }

    /// <summary>
    /// Runs are named after all layouts are done, numbering every plate in project order as run1,
    /// run2 and so on.
    /// </summary>
    private static void RenamePlateRuns(Project project)
    {
        var plateIndex = 1;
        foreach (var normalization in project.Plates)
        {
            normalization.RunName = $"run{plateIndex}";
            plateIndex++;
        }
    }
}
