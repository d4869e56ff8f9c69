/*
 * Declares the contract for one project: its descriptive metadata, saving, the plates and plate
 * layouts built from imported runs, the panel versions selected per panel, plate review flags, and
 * audit and history records. Plates can be imported in one ImportRun call or in two steps,
 * CreatePlates then CommitPlates, joined by the same transaction Guid.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Core.DataModel;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Core.Interface;

public interface IProject
{
    ProjectId Id { get; }
    ProjectName Name { get; set; }
    /// <summary>
    /// The nullable metadata members, from SampleMatrix to AnalysisReportGenerated, can be left
    /// unset on a project.
    /// </summary>
    SampleMatrix? SampleMatrix { get; set; }
    Name? CustomerName { get; set; }
    Email? CustomerEmail { get; set; }
    Name? AnalysisLabName { get; set; }
    Email? AnalysisLabEmail { get; set; }
    Name? BusinessDevelopmentManagerName { get; set; }
    Email? BusinessDevelopmentManagerEmail { get; set; }
    Notes? Comment { get; set; }
    Notes? ReportComment { get; set; }
    DateTime? AnalysisReportGenerated { get; set; }
    /// <summary>
    /// ProductType and Id have no setter, so callers can read them but cannot change them through
    /// this interface.
    /// </summary>
    ProductType ProductType { get; }
    NormalizationMethod NormalizationMethod { get; set; }

    void Save(string? projectPath = null);
    bool IsModified { get; }
    OnBoarding OnBoarding { get; }
    string ProjectPath { get; }
    List<Run> PreviewRuns { get; set; }

    /// <summary>
    /// Per-card workspace-level dismissal of the assay status banner.
    /// </summary>
    bool AssayStatusBannerDismissedForWorkspace { get; set; }

    /// <summary>
    /// Per-card Amplicon (RM) dismissal mirror of
    /// <see cref="AssayStatusBannerDismissedForWorkspace"/>.
    /// </summary>
    bool AssayStatusBannerDismissedForAmp { get; set; }
    void ImportRun(Run run, List<Panel> panels, List<PlateId> plateIds);
    /// <summary>
    /// The transactionId given here is the only link to the later CommitPlates call, so the caller
    /// must keep the same Guid between the two calls.
    /// </summary>
    void CreatePlates(Run run, List<Panel> panels, List<PlateId> plateIds, Guid transactionId);
    void CommitPlates(Guid transactionId);
    void SwapPlate(RunUnitId runUnitId, PlateId plateId);

    IEnumerable<Panel> GetAllUsedPanelsInProject();
    IEnumerable<PlateLayout> GetAllPlateLayouts();
    PlateLayout GetPlateLayout(PlateId plateId);
    void DeletePlateLayout(PlateId plateId);
    Plate GetPlateByRunUnitId(RunUnitId runUnitId);
    IHistory GetHistory();
    IEnumerable<AuditItem> GetAuditItems();
    void Audit(AuditItem item);
    List<string> DeletePlates(List<RunUnitId> runUnitIds);
    /// <summary>
    /// Follows the Try pattern: the bool result says whether panelVersion was set for panelId, and
    /// the out value should not be used when it is false.
    /// </summary>
    bool TryGetSelectedPanel(PanelId panelId, out PanelVersion panelVersion);
    bool UpdateSelectedPanel(PanelId panelId, PanelVersion panelVersion);
    Panel GetSelectedPanel(PanelId panelId);
    void RemoveSelectedPanel(PanelId panelId, PanelVersion panelVersion);
    bool IsPanelInUse(PanelId panelId);
    /// <summary>
    /// When validTypes is omitted it is null, and the accepted manifest file types are left to the
    /// implementation.
    /// </summary>
    IEnumerable<PlateId> ImportSampleManifest(string filePath, IEnumerable<SampleManifestFileType>? validTypes = null);

    IEnumerable<Plate> GetPlates(PlateFilter filter = PlateFilter.All);
    void CleanUp();

    void ExcludePlate(Plate plate);
    void IncludePlate(Plate plate);
    void SetQcReviewed(Plate plate, bool value);
    void SetReviewComments(Plate plate, string value);

    /// <summary>
    /// Because dictionary keys are unique, the result holds at most one PanelVersion for each
    /// PanelId.
    /// </summary>
    Dictionary<PanelId, PanelVersion> GetAllSelectedPanels();

    /// <summary>
    /// Read-only access to the persisted amplification curve state for a single
    /// plate.
    /// </summary>
    PlateAmplificationCurves? GetPlateAmplificationCurves(RunUnitId runUnitId);

    /// <summary>
    /// Read-only access to the persisted RawProbeFam dap + prot vectors for a
    /// single plate.
    /// </summary>
    PlateRawProbeFam? GetPlateRawProbeFam(RunUnitId runUnitId);
}
