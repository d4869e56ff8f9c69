/*
 * Gathers the operations the views perform on the open project: reading and writing its notes,
 * sample matrix and analysis report fields, importing sample manifests and run data, creating and
 * committing plates, choosing panel versions, and applying manual QC, normalization and deletion
 * to plates or run units.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Import.Dto;
using Panel = Lorlemex.Signature.Common.domain.DataModel.Panel;

namespace Lorlemex.Signature.Desktop.Services;

/// <summary>
/// The work the views do on the open project.
/// </summary>
public interface IProjectService
{
    void SetSampleMatrix(Guid senderId, SampleMatrix? sampleMatrix);
    Notes? GetInternalNotes();
    void SetInternalNotes(Guid SenderId, Notes? notes);
    AnalysisReportInformation GetAnalysisReportInformation();
    void SetAnalysisReportInformation(AnalysisReportInformation fields);
    Task<ImportSampleManifestsResult> ImportSampleManifestsAsync(IEnumerable<string> manifestPaths);
    Task ImportPreviewRunsAsync(IEnumerable<string> paths);
    /// <summary>
    /// Plates are created under a transaction id, and CommitPlatesAsync takes a transaction id as
    /// its only argument.
    /// </summary>
    Task CreatePlatesAsync(Run run, List<Panel> panels, List<PlateId> plateIds, Guid transactionId);
    Task CommitPlatesAsync(Guid transactionId);
    void UpdateSelectedPanelVersion(PanelId panelId, PanelVersion version);
    Panel GetSelectedPanel(PanelId panelId);
    Task<PlateAmplificationCurves> GetPlateAmplificationCurvesAsync(IProject project, RunUnitId runUnitId);
    List<IEnumerable<string>> UpdateManualQc(List<Plate> plates, TableSelectionStateWorkSpace selectionState, WorkspaceReasonResult result);
    Task<NormalizationResult> NormalizeRunUnitsAsync(List<RunUnitId> runUnitIds);
    /// <summary>
    /// Takes the sender's id alongside the run units to remove, as NotifyProjectModified does.
    /// </summary>
    void DeletePlates(List<RunUnitId> runUnitIds, Guid senderGuid);
}
