/*
 * Wraps the project held by ProjectManager.CurrentProject with the operations the desktop UI calls
 * on it: editing notes, the sample matrix and report fields, importing manifests and preview runs,
 * creating and committing plates, manual QC changes, normalization and deletion. Long operations
 * run on a worker thread through Task.Run. Problems are either gathered into result objects or
 * sent as ToastMessage through the Messenger inherited from ObservableRecipient. Some edits raise
 * OnProjectAndSelectionChanged with the caller's sender id, while others change the project
 * without raising it here.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Extensions;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Messages;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Import.Dto;
using Lorlemex.Verity.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlertType = Lorlemex.Verity.Controls.AlertType;
using Project = Lorlemex.Signature.Core.Project;

using Plate = Lorlemex.Signature.Core.Plate;

namespace Lorlemex.Signature.Desktop.Services;

public class ProjectService : ObservableRecipient, IProjectService
{
    private readonly ApplicationService _applicationService;
    private readonly IPanelService _panelService;
    private readonly ProjectManager _projectManager;
    private string? _projectHash;

    public ProjectService(IPanelService panelService, ApplicationService applicationService,
        ProjectManager projectManager)
    {
        _panelService = panelService;
        _applicationService = applicationService;
        _projectManager = projectManager;
    }


    /// <summary>
    /// Replaces the matrix, null included, then raises ProjectModified carrying senderId so
    /// listeners learn the project changed.
    /// </summary>
    public void SetSampleMatrix(Guid senderId, Lorlemex.Signature.Common.SampleMatrix? sampleMatrix)
    {
        _projectManager.CurrentProject.SampleMatrix = sampleMatrix;
        _projectManager.OnProjectAndSelectionChanged(Enums.EventType.ProjectModified, senderId);
    }


    public Notes? GetInternalNotes()
    {
        return _projectManager.CurrentProject.Comment;
    }

    /// <summary>
    /// Same pattern as SetSampleMatrix: stores the notes, null allowed, then raises ProjectModified
    /// with the given sender id.
    /// </summary>
    public void SetInternalNotes(Guid SenderId, Notes? notes)
    {
        _projectManager.CurrentProject.Comment = notes;
        _projectManager.OnProjectAndSelectionChanged(Enums.EventType.ProjectModified, SenderId);
    }

    /// <summary>
    ///     Gets the current analysis report information
    /// </summary>
    /// <returns>An AnalysisReportInformation obtained from the project</returns>
    public AnalysisReportInformation GetAnalysisReportInformation()
    {
        // The as-cast yields null when CurrentProject is not a Core.Project, and the property
        // reads below would then throw NullReferenceException.
        var project = _projectManager.CurrentProject as Core.Project;

        return new AnalysisReportInformation
        {
            CustomerName = project.CustomerName,
            CustomerEmail = project.CustomerEmail,
            BusinessDevelopmentManagerName = project.BusinessDevelopmentManagerName,
            BusinessDevelopmentManagerEmail = project.BusinessDevelopmentManagerEmail,
            AnalysisLabName = project.AnalysisLabName,
            AnalysisLabEmail = project.AnalysisLabEmail,
            ReportComment = project.ReportComment
        };
    }

    /// <summary>
    ///     Sets the analysis report information in the current project
    /// </summary>
    /// <param name="fields">The filled form AnalysisReportInformationFields</param>
    public void SetAnalysisReportInformation(AnalysisReportInformation fields)
    {
        var project = _projectManager.CurrentProject as Core.Project;

        // Every field is copied over as is, nulls included; unlike SetInternalNotes, no
        // ProjectModified event is raised here.
        project.CustomerName = fields.CustomerName;
        project.CustomerEmail = fields.CustomerEmail;
        project.BusinessDevelopmentManagerName = fields.BusinessDevelopmentManagerName;
        project.BusinessDevelopmentManagerEmail = fields.BusinessDevelopmentManagerEmail;
        project.AnalysisLabName = fields.AnalysisLabName;
        project.AnalysisLabEmail = fields.AnalysisLabEmail;
        project.ReportComment = fields.ReportComment;
    }

    /// <summary>
    /// Runs on a worker thread and never throws for a bad file: each manifest is imported on its
    /// own, so one failure is logged and recorded while the remaining paths are still processed.
    /// </summary>
    public Task<ImportSampleManifestsResult> ImportSampleManifestsAsync(IEnumerable<string> manifestPaths)
    {
        return Task.Run(() =>
        {
            var project = _projectManager.CurrentProject as Project;
            var errorMessages = new List<string>();
            var warningMessages = new List<string>();
            var allPlateIds = new List<PlateId>();
            // The same list of three file types is handed to every ImportSampleManifest call.
            List<SampleManifestFileType>
                importedSuccessfully = [SampleManifestFileType.Xlsx, SampleManifestFileType.CsvBioMark, SampleManifestFileType.CsvTargetR];

            foreach (var manifestPath in manifestPaths)
                try
                {
                    // Plate ids are gathered so warnings can be checked once all files have been
                    // imported.
                    var plateIds = project.ImportSampleManifest(manifestPath, importedSuccessfully);
                    allPlateIds.AddRange(plateIds.ToList());
                }
                catch (SignatureException e)
                {
                    e.AddToLog();
                    errorMessages.Add($"{Path.GetFileName(manifestPath)}: {e.Message}");
                }
                catch (IOException e)
                {
                    e.AddToLog();
                    errorMessages.Add($"{Path.GetFileName(manifestPath)}: {e.Message}.");
                }
                catch (Exception e)
                {
                    e.AddToLog();
                    errorMessages.Add($"{Path.GetFileName(manifestPath)}: Unknown error.");
                }

            // Only plates from successful imports are checked; a plate with warnings yields one
            // message whose warnings are separated by blank lines.
            foreach (var plateId in allPlateIds)
            {
                var plateWarnings = project.GetPlateLayout(plateId).GetWarnings(project.ProductType);

                if (plateWarnings.Count != 0)
                    warningMessages.Add(
                        $"Warnings found in in plate: {plateId.Value}:\n\n{string.Join("\n\n", plateWarnings)}");
            }

            // The result is returned even when every file failed, so callers must inspect its
            // errors rather than catch exceptions.
            var result = new ImportSampleManifestsResult();
            result.AddErrors(errorMessages);
            result.AddWarnings(warningMessages);
            return result;
        });
    }

    /// <summary>
    /// Exceptions from RunImport are not caught, so one unreadable path faults the task and none of
    /// this batch's runs are added, because AddRange is reached only after the loop.
    /// </summary>
    public Task ImportPreviewRunsAsync(IEnumerable<string> paths)
    {
        return Task.Run(() =>
        {
            var project = _projectManager.CurrentProject as Project;

            List<Run> newPreviewRuns = [];
            foreach (var path in paths)
            {
                // Evaluated per file, so UseRnd picks the SwapAdat1And2 mapping for every run
                // imported while it is set.
                var customMappingAction = _applicationService.UseRnd
                    ? CustomMappingAction.SwapAdat1And2
                    : CustomMappingAction.None;
                var run = new RunImport().Import(path, project.ProductType,
                    customMappingAction);

                run.ImportedFileName = Path.GetFileName(path);
                // Duplicate names are checked only against runs already in the project, not
                // against files earlier in this same batch; a clash is toasted and that file
                // skipped.
                if (project.PreviewRuns.Any(f => f.ImportedFileName == run.ImportedFileName))
                {
                    Messenger.Send(new ToastMessage(
                        $"Could not upload file with filename {run.ImportedFileName}, it already exist a file with the same name.",
                        AlertType.Error));
                    continue;
                }

                newPreviewRuns.Add(run);
            }

            // All accepted runs are added together at the end.
            project.PreviewRuns.AddRange(newPreviewRuns);
        });
    }


    /// <summary>
    /// Builds plates for the run under transactionId on a worker thread; CommitPlatesAsync later
    /// takes a transaction id to commit them.
    /// </summary>
    public async Task CreatePlatesAsync(Run run, List<Lorlemex.Signature.Common.domain.DataModel.Panel> panels,
        List<PlateId> plateIds, Guid transactionId)
    {
        await Task.Run(() =>
        {
            _projectManager.CurrentProject.CreatePlates(run, panels, plateIds, transactionId);
        });
    }

    public async Task CommitPlatesAsync(Guid transactionId)
    {
        await Task.Run(() =>
        {
            var project = (Project)_projectManager.CurrentProject;
            project.CommitPlates(transactionId);
            // Normalization runs over the whole project right after the commit, inside the same
            // background task.
            Normalizations.NormalizeProject(project);
        });
    }

    public void UpdateSelectedPanelVersion(PanelId panelId, Lorlemex.Signature.Common.PanelVersion version)
    {
        // The panel is looked up before updating so its name and version are available for the
        // toasts.
        var panel = _panelService.GetPanel(panelId, version);

        // A false return means nothing changed, so no toasts are sent.
        if (!_projectManager.CurrentProject.UpdateSelectedPanel(panelId, version))
            // no changes due to this update
            return;

        Messenger.Send(new ToastMessage(
            $"Successfully changed {panel.Name} to version: {panel.PanelVersion}", AlertType.Success));
        Messenger.Send(new ToastMessage(
            $"Successfully normalized panel {panel.Name}", AlertType.Success));
    }

    public Lorlemex.Signature.Common.domain.DataModel.Panel GetSelectedPanel(PanelId panelId)
    {
        return _projectManager.CurrentProject.GetSelectedPanel(panelId);
    }

    /// <summary>
    /// Works on the project passed in, not on CurrentProject, on a worker thread.
    /// </summary>
    public Task<PlateAmplificationCurves> GetPlateAmplificationCurvesAsync(IProject project, RunUnitId runUnitId)
    {
        return Task.Run(() => { return project.GetPlateAmplificationCurves(runUnitId); });
    }

    /// <summary>
    /// For each plate, computes the new manual QC state, audits the difference and applies it;
    /// returns one group of toast texts per plate that produced any, so plates without messages add
    /// nothing.
    /// </summary>
    public List<IEnumerable<string>> UpdateManualQc(List<Plate> plates, TableSelectionStateWorkSpace selectionState,
        WorkspaceReasonResult result)
    {
        var toasts = new List<IEnumerable<string>>();

        foreach (var plate in plates)
        {
            var panel = _projectManager.CurrentProject.GetSelectedPanel(plate.PanelId);
            var qcResult = plate.QcResult;
            // Read before UpdateManualQcState below, so the delta and the toast texts compare
            // against the state as it was before this change.
            var previousManualQcState = plate.GetManualQcState(true);
            var newManualQcState = selectionState.UpdateManualQcState(result, plate, qcResult);
            var delta = newManualQcState.GetDelta(previousManualQcState).ToList();

            // Audit items are written before the new state is applied to the plate.
            foreach (var auditItem in plate.GetAuditItems(delta, panel))
                _projectManager.CurrentProject.Audit(auditItem);

            plate.UpdateManualQcState(newManualQcState);

            var toastMessages = selectionState.GetToasterMessages(previousManualQcState, result, plate, panel);
            if (toastMessages.Any())
                toasts.Add(toastMessages);
        }

        return toasts;
    }

    /// <summary>
    /// Normalizes each plate separately; a failing plate is recorded as an error and the rest
    /// continue.
    /// </summary>
    public Task<NormalizationResult> NormalizeRunUnitsAsync(List<RunUnitId> runUnitIds)
    {
        return Task.Run(() =>
        {
            var result = new NormalizationResult();
            var project = _projectManager.CurrentProject as Project;

            // Select is lazy, so GetPlateByRunUnitId runs during the foreach outside the try, and
            // a failed lookup faults the whole task instead of being recorded.
            var runUnits = runUnitIds.Select(id => project.GetPlateByRunUnitId(id));
            foreach (var plate in runUnits)
                try
                {
                    Normalizations.NormalizePlate(project, plate);
                    result.AddNormalized(plate.Id, plate.PlateId);
                }
                catch (Exception)
                {
                    result.AddError(plate.Id, plate.PlateId);
                }

            return result;
        });
    }

    public void DeletePlates(List<RunUnitId> runUnitIds, Guid senderGuid)
    {
        // The change event and the toast happen only when at least one plate was actually removed.
        var deletedPlates = _projectManager.CurrentProject.DeletePlates(runUnitIds);

        if (deletedPlates.Count == 0) return;
        // The event carries all requested ids, not only the ones that were deleted.
        _projectManager.OnProjectAndSelectionChanged(Enums.EventType.RunUnitDeleted, senderGuid, runUnitIds);
        Messenger.Send(new ToastMessage("Removed plates:\n\n" + string.Join('\n', deletedPlates),
            AlertType.Success));
    }
}
