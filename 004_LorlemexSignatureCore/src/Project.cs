/*
 * Holds one project in memory: its committed plates, the plate layouts read from sample manifests,
 * the selected version of each panel, the report fields and the metrics. Each setter of a report
 * field goes through Change, which writes an audit item with the old and the new value, and the
 * other user actions write their own audit items; LoadProjectInformation fills the fields without
 * any history. A run import takes two calls that share a transaction id: CreatePlates builds the
 * plates into a pending state and saves their curves to temporary storage, and CommitPlates moves
 * the plates into Plates. Save then moves those curves into the project folder, writes every plate
 * and the project file, and resets the checksum that IsModified compares against.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.Converters;
using Lorlemex.Signature.Core.DataModel;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Core.Import;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Core.Storage;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Import.Dto;
using Lorlemex.Signature.Storage;

namespace Lorlemex.Signature.Core;

/// <summary>
/// A project: its plates, plate layouts (sample manifests), selected panel versions, report
/// information and history. Every change a user makes through it is written to the history.
/// </summary>
public class Project : IProject
{
    private readonly IPanelService _panelService;
    private readonly ProjectFileSaver _saver;
    private readonly History _history;
    /// <summary>
    /// Cache of loaded panel definitions by panel id; GetSelectedPanel reloads an entry whose
    /// version no longer matches SelectedPanels.
    /// </summary>
    private readonly Dictionary<PanelId, Panel> _panels = new();
    /// <summary>
    /// Pending plate imports, one per transaction id, which CreatePlates fills and CommitPlates
    /// takes out.
    /// </summary>
    private readonly List<UncommitedState> _uncommittedStates = [];
    /// <summary>
    /// Null until InitChecksum runs, and while it is null IsModified reports true.
    /// </summary>
    private string? _checksum;

    /// <summary>
    /// Backing fields of the audited properties; LoadProjectInformation writes them directly so
    /// that loading adds no history.
    /// </summary>
    private ProjectName _name;
    private SampleMatrix? _sampleMatrix;
    private NormalizationMethod _normalizationMethod;
    private Name? _customerName;
    private Email? _customerEmail;
    private Name? _analysisLabName;
    private Email? _analysisLabEmail;
    private Name? _businessDevelopmentManagerName;
    private Email? _businessDevelopmentManagerEmail;
    private Notes? _comment;
    private Notes? _reportComment;

    /// <summary>
    /// With import set the project is read from storage and LoadProjectInformation fills it in;
    /// otherwise it is a new project, whose creation is written to its history.
    /// </summary>
    public Project(string studyPath, IPanelService panelService, ProductType productType, ProjectName name,
        History history, bool import)
    {
        ProjectPath = studyPath;
        _panelService = panelService;
        _saver = new ProjectFileSaver(panelService);
        ProductType = productType;
        _name = name;
        _history = history;
        // A loaded project leaves the normalization method at its enum default and writes no
        // history until LoadProjectInformation fills it in.
        if (import) return;

        // The method is set before the audit below because that audit's text contains it.
        _normalizationMethod = productType.GetDefaultNormalizationMethod();
        Audit(AuditItem.Create(string.Format(AuditReason.CreateProject, name, productType.GetDisplayText()), AuditAction.CreateProject));
        Audit(AuditItem.Create(string.Format(AuditReason.NormalizationMethodInitialized, _normalizationMethod), AuditAction.NormalizationMethodInitialized));
    }

    /// <summary>
    /// Its string form is passed to every temporary curve save, move and load call of the saver.
    /// </summary>
    public ProjectId Id { get; } = ProjectId.New();
    public string ProjectPath { get; set; }
    public ProductType ProductType { get; set; }
    public bool Migration202Verified { get; set; }
    public DateTime? AnalysisReportGenerated { get; set; }
    public OnBoarding OnBoarding { get; } = new();
    public List<Run> PreviewRuns { get; set; } = [];
    public bool AssayStatusBannerDismissedForWorkspace { get; set; }
    public bool AssayStatusBannerDismissedForAmp { get; set; }

    public List<Plate> Plates { get; } = [];
    public List<PlateLayout> PlateLayouts { get; private set; } = [];
    /// <summary>
    /// Save replaces this whole dictionary with the checksums SavePlate returned, so plates removed
    /// since the last save drop out.
    /// </summary>
    public Dictionary<RunUnitId, string> PlateChecksums { get; private set; } = new();
    /// <summary>
    /// The selection read by GetSelectedPanel, CommitPlates and UpdateSelectedPanel; an id missing
    /// here makes GetSelectedPanel throw KeyNotFoundException.
    /// </summary>
    public Dictionary<PanelId, PanelVersion> SelectedPanels { get; private set; } = new();
    /// <summary>
    /// Read by the report export; DeletePlates removes the PlateMetrics entry of each plate it
    /// deletes.
    /// </summary>
    public Dictionary<PanelId, PanelMetrics> PanelMetrics { get; } = new();
    public Dictionary<RunUnitId, PlateMetrics> PlateMetrics { get; } = new();

    public ProjectName Name
    {
        get => _name;
        set => Change(ref _name, value, AuditReason.ProjectNameChanged, AuditAction.ProjectNameChanged);
    }

    public SampleMatrix? SampleMatrix
    {
        get => _sampleMatrix;
        set => Change(ref _sampleMatrix, value, AuditReason.SampleMatrixChanged, AuditAction.SampleMatrixChanged);
    }

    public NormalizationMethod NormalizationMethod
    {
        get => _normalizationMethod;
        set => Change(ref _normalizationMethod, value, AuditReason.NormalizationMethodChanged, AuditAction.NormalizationMethodChanged);
    }

    public Name? CustomerName
    {
        get => _customerName;
        set => Change(ref _customerName, value, AuditReason.CustomerNameChanged, AuditAction.CustomerNameChanged);
    }

    public Email? CustomerEmail
    {
        get => _customerEmail;
        set => Change(ref _customerEmail, value, AuditReason.CustomerEmailChanged, AuditAction.CustomerEmailChanged);
    }

    public Name? AnalysisLabName
    {
        get => _analysisLabName;
        set => Change(ref _analysisLabName, value, AuditReason.AnalysisLabNameChanged, AuditAction.AnalysisLabNameChanged);
    }

    public Email? AnalysisLabEmail
    {
        get => _analysisLabEmail;
        set => Change(ref _analysisLabEmail, value, AuditReason.AnalysisLabEmailChanged, AuditAction.AnalysisLabEmailChanged);
    }

    public Name? BusinessDevelopmentManagerName
    {
        get => _businessDevelopmentManagerName;
        set => Change(ref _businessDevelopmentManagerName, value, AuditReason.BusinessDevelopmentManagerNameChanged, AuditAction.BusinessDevelopmentManagerNameChanged);
    }

    public Email? BusinessDevelopmentManagerEmail
    {
        get => _businessDevelopmentManagerEmail;
        set => Change(ref _businessDevelopmentManagerEmail, value, AuditReason.BusinessDevelopmentManagerEmailChanged, AuditAction.BusinessDevelopmentManagerEmailChanged);
    }

    public Notes? Comment
    {
        get => _comment;
        set => Change(ref _comment, value, AuditReason.InternalNotesChanged, AuditAction.InternalNotesChanged);
    }

    public Notes? ReportComment
    {
        get => _reportComment;
        set => Change(ref _reportComment, value, AuditReason.QcNotesChanged, AuditAction.QcNotesChanged);
    }

    /// <summary>
    /// Nothing happens when the default comparer finds the values equal. Otherwise the reason is
    /// formatted with the old value as {0} and the new one as {1}, which is why the audit comes
    /// before the assignment. Renaming "A" to "B" formats the reason with A and B, and setting "B"
    /// again writes nothing.
    /// </summary>
    private void Change<T>(ref T field, T value, string reason, AuditAction action)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        Audit(AuditItem.Create(string.Format(reason, field, value), action));
        field = value;
    }

    /// <summary>
    /// Sets the stored information of a project read from storage, without writing history.
    /// </summary>
    public void LoadProjectInformation(SampleMatrix? sampleMatrix, NormalizationMethod normalizationMethod,
        Name? customerName, Email? customerEmail, Name? businessDevelopmentManagerName,
        Email? businessDevelopmentManagerEmail, Name? analysisLabName, Email? analysisLabEmail, Notes? comment,
        Notes? reportComment, DateTime? analysisReportGenerated, bool migration202Verified,
        List<PlateLayout> plateLayouts, Dictionary<RunUnitId, string> plateChecksums,
        Dictionary<PanelId, PanelVersion> selectedPanels)
    {
        // The lists and dictionaries are kept as passed, not copied, so later changes the caller
        // makes to them show in the project.
        _sampleMatrix = sampleMatrix;
        _normalizationMethod = normalizationMethod;
        _customerName = customerName;
        _customerEmail = customerEmail;
        _businessDevelopmentManagerName = businessDevelopmentManagerName;
        _businessDevelopmentManagerEmail = businessDevelopmentManagerEmail;
        _analysisLabName = analysisLabName;
        _analysisLabEmail = analysisLabEmail;
        _comment = comment;
        _reportComment = reportComment;
        AnalysisReportGenerated = analysisReportGenerated;
        Migration202Verified = migration202Verified;
        PlateLayouts = plateLayouts;
        PlateChecksums = plateChecksums;
        SelectedPanels = selectedPanels;
    }

    #region Storage

    /// <summary>
    /// Writes the plates, their curve files and the project file to projectPath (or the project's
    /// own path), and drops the files of plates that are no longer in the project.
    /// </summary>
    public void Save(string? projectPath = null)
    {
        // A given path replaces ProjectPath before the check below and stays set for later saves.
        if (projectPath != null) ProjectPath = projectPath;
        if (string.IsNullOrWhiteSpace(ProjectPath))
            throw new SignatureException("The project has no folder to be saved in.");

        // Deleting the files of removed plates first also creates the folders the moves need.
        var runUnitIds = Plates.Select(p => p.Id).ToList();
        _saver.DeleteUnusedPlates(runUnitIds, ProjectPath);
        _saver.DeleteUnusedAmpCurves(runUnitIds, ProjectPath);
        _saver.DeleteUnusedRawProbeFam(runUnitIds, ProjectPath);

        var checksums = new Dictionary<RunUnitId, string>();
        foreach (var plate in Plates)
        {
            // Each plate is converted to its storage form once. Its curve files are moved out of
            // temporary storage under this project's id before the plate is written, and
            // SavePlate's return value becomes the plate's stored checksum.
            var plateDto = plate.Into();
            _saver.MoveAmpCurvesFromTemp(plateDto, ProjectPath, Id.ToString());
            _saver.MoveRawProbeFamFromTemp(plateDto, ProjectPath, Id.ToString());
            checksums[plate.Id] = _saver.SavePlate(plateDto, ProjectPath);
        }

        PlateChecksums = checksums;
        // History items are stored before the project file is written.
        _history.StoreItems();
        _saver.SaveProject(this.Into(), ProjectPath);
        // Resetting the checksum last makes IsModified false right after a successful save.
        InitChecksum();
    }

    /// <summary>
    /// Remembers the checksum of the project as it is now; IsModified compares against it.
    /// </summary>
    public void InitChecksum()
    {
        _checksum = CurrentChecksum();
    }

    /// <summary>
    /// Each call converts the project and every plate to storage form to compute the checksum, so
    /// its cost grows with the number of plates.
    /// </summary>
    public bool IsModified => _checksum == null || _checksum != CurrentChecksum();

    private string CurrentChecksum() =>
        _saver.GenerateProjectChecksum(this.Into(), Plates.Select(p => p.Into()).ToList());

    public PlateAmplificationCurves? GetPlateAmplificationCurves(RunUnitId runUnitId)
    {
        var plate = GetPlateByRunUnitId(runUnitId);
        // A plate imported without amplification curves has no checksum and gives null. An unknown
        // run unit id throws from GetPlateByRunUnitId.
        if (plate.AmpCurvesChecksum is null) return null;
        return _saver
            .LoadPlateAmpCurves(ProjectPath, runUnitId, plate.AmpCurvesChecksum, Id.ToString()).Into(plate);
    }

    public PlateRawProbeFam? GetPlateRawProbeFam(RunUnitId runUnitId)
    {
        var plate = GetPlateByRunUnitId(runUnitId);
        // As for the amplification curves, a plate without raw probe FAM data gives null.
        if (plate.RawProbeFamChecksum is null) return null;
        return _saver
            .LoadPlateRawProbeFam(ProjectPath, runUnitId, plate.RawProbeFamChecksum, Id.ToString()).Into(plate);
    }

    #endregion

    #region History

    public IHistory GetHistory() => _history;

    public IEnumerable<AuditItem> GetAuditItems() => _history.GetAllItems;

    public void Audit(AuditItem item) => _history.AddItem(item);

    public void ClearHistory() => _history.Clear();

    #endregion

    #region Panels

    /// <summary>
    /// Throws KeyNotFoundException when the panel is not selected. If the cache holds version 1 and
    /// SelectedPanels says 2, version 2 is fetched from the panel service and replaces the cached
    /// panel.
    /// </summary>
    public Panel GetSelectedPanel(PanelId panelId)
    {
        var version = SelectedPanels[panelId];
        if (!_panels.TryGetValue(panelId, out var panel) || panel.PanelVersion != version)
        {
            panel = _panelService.GetPanel(panelId, version);
            _panels[panelId] = panel;
        }

        return panel;
    }

    public bool TryGetSelectedPanel(PanelId panelId, out PanelVersion panelVersion) =>
        SelectedPanels.TryGetValue(panelId, out panelVersion);

    /// <summary>
    /// A copy, so a caller that changes it does not change the selection.
    /// </summary>
    public Dictionary<PanelId, PanelVersion> GetAllSelectedPanels() => new(SelectedPanels);

    public IEnumerable<Panel> GetAllUsedPanelsInProject() => SelectedPanels.Keys.Select(GetSelectedPanel).ToList();

    /// <summary>
    /// Counts excluded plates too, since it checks Plates and not only the included ones.
    /// </summary>
    public bool IsPanelInUse(PanelId panelId) => Plates.Any(p => p.PanelId == panelId);

    /// <summary>
    /// Selects a panel version. The plates of that panel move to the new version and are
    /// normalized again; a version with another number of assays is refused while plates use
    /// the panel. Returns false when the version was already selected.
    /// </summary>
    public bool UpdateSelectedPanel(PanelId panelId, PanelVersion panelVersion)
    {
        // Selecting the version that is already selected changes nothing, audits nothing and
        // normalizes nothing.
        if (SelectedPanels.TryGetValue(panelId, out var current) && current == panelVersion) return false;

        // The new panel is fetched before the check so its assay count can be compared.
        var panel = _panelService.GetPanel(panelId, panelVersion);
        var plates = Plates.Where(p => p.PanelId == panelId).ToList();
        if (plates.Count > 0)
        {
            var active = GetSelectedPanel(panelId);
            // The count includes excluded and undefined assays. If the active version has 92 and
            // the new one 96, the exception is thrown before SelectedPanels, the cache or the
            // history change.
            if (AssayCount(active) != AssayCount(panel))
                throw new SignatureException(string.Format(ExceptionText.UnsupportedPanelOperation, panelVersion, current));
        }

        // The selection and the cache are updated before the plates are normalized, because
        // NormalizePlate reads the panel through GetSelectedPanel.
        SelectedPanels[panelId] = panelVersion;
        _panels[panelId] = panel;
        // For a panel that was not selected before, current holds its default value, which chooses
        // the AddPanelVersion audit; otherwise SetPanelVersion is used.
        Audit(AuditItem.Create(
            current == default
                ? string.Format(AuditReason.AddPanelVersion, panelVersion, panel.Name)
                : string.Format(AuditReason.SetPanelVersion, panel.Name, panelVersion),
            current == default ? AuditAction.AddPanelVersion : AuditAction.SetPanelVersion));

        // Every plate of the panel, excluded ones included, is normalized again with the new
        // version.
        foreach (var plate in plates)
        {
            Normalizations.NormalizePlate(this, plate);
        }

        return true;
    }

    private static int AssayCount(Panel panel) => panel.Assays.Count + panel.ExcludedAssays.Count + panel.UndefinedAssays.Count;

    public void RemoveSelectedPanel(PanelId panelId, PanelVersion panelVersion)
    {
        // Only the currently selected version is removed; another version or an unselected panel
        // leaves everything unchanged.
        if (!SelectedPanels.TryGetValue(panelId, out var current) || current != panelVersion) return;
        // The name is read before the removal, while GetSelectedPanel can still find the entry.
        var name = GetSelectedPanel(panelId).Name;
        SelectedPanels.Remove(panelId);
        _panels.Remove(panelId);
        Audit(AuditItem.Create(string.Format(AuditReason.RemovePanelVersion, name), AuditAction.RemovePanelVersion));
    }

    #endregion

    #region Plate layouts

    public IEnumerable<PlateLayout> GetAllPlateLayouts() => PlateLayouts;

    /// <summary>
    /// First throws InvalidOperationException when no layout has this plate id.
    /// </summary>
    public PlateLayout GetPlateLayout(PlateId plateId) => PlateLayouts.First(l => l.PlateId == plateId);

    public void DeletePlateLayout(PlateId plateId)
    {
        // History is written only when a layout was actually removed.
        if (PlateLayouts.RemoveAll(l => l.PlateId == plateId) > 0)
            Audit(AuditItem.Create(string.Format(AuditReason.DeletedSampleManifest, plateId), AuditAction.DeletedSampleManifest));
    }

    /// <summary>
    /// Reads the plate layouts of a sample manifest file into the project; a layout replaces the
    /// one with the same plate id. With validTypes given, other manifest file types are refused.
    /// </summary>
    public IEnumerable<PlateId> ImportSampleManifest(string filePath, IEnumerable<SampleManifestFileType>? validTypes = null)
    {
        // The whole file is read before the type check, so a refused file adds no layout.
        var layouts = SampleManifestImport.ReadManifestFile(filePath, ProductType, out var type).ToList();
        if (validTypes != null && !validTypes.Contains(type))
            throw new SignatureException($"{type} is not a valid sample manifest file type here.");

        foreach (var layout in layouts)
        {
            // A layout replaces any layout with the same plate id, and each layout gets its own
            // audit item with the file name and the plate id.
            PlateLayouts.RemoveAll(l => l.PlateId == layout.PlateId);
            PlateLayouts.Add(layout);
            Audit(AuditItem.Create(string.Format(AuditReason.ImportSampleManifest, $"{Path.GetFileName(filePath)}: {layout.PlateId}"),
                AuditAction.ImportSampleManifest));
        }

        return layouts.Select(l => l.PlateId).ToList();
    }

    #endregion

    #region Plates

    /// <summary>
    /// Any filter value other than the two named ones returns all plates.
    /// </summary>
    public IEnumerable<Plate> GetPlates(PlateFilter filter = PlateFilter.All) => filter switch
    {
        PlateFilter.IncludedPlates => Plates.Where(p => !p.UserExcluded),
        PlateFilter.ExcludedPlates => Plates.Where(p => p.UserExcluded),
        _ => Plates
    };

    /// <summary>
    /// Single throws when no plate, or more than one, has this run unit id.
    /// </summary>
    public Plate GetPlateByRunUnitId(RunUnitId runUnitId) => Plates.Single(p => p.Id == runUnitId);

    public void ImportRun(Run run, List<Panel> panels, List<PlateId> plateIds)
    {
        // A fresh transaction id means this import's plates are committed on their own, right
        // after they are created.
        var transactionId = Guid.NewGuid();
        CreatePlates(run, panels, plateIds, transactionId);
        CommitPlates(transactionId);
    }

    /// <summary>
    /// Builds one plate for each run unit from its panel and plate layout. The curves of the run
    /// are kept in temporary storage until the project is saved. The plates join the project only
    /// when CommitPlates is called with the same transaction id.
    /// </summary>
    public void CreatePlates(Run run, List<Panel> panels, List<PlateId> plateIds, Guid transactionId)
    {
        // Every plate id needs a layout in the project, or GetPlateLayout throws before anything
        // is saved.
        var layouts = plateIds.Select(GetPlateLayout).ToList();
        var plates = run.Into(panels, layouts);
        // Calls with the same transaction id add to one pending state, so plates from several runs
        // can be committed together.
        var state = _uncommittedStates.SingleOrDefault(s => s.TransactionId == transactionId);
        if (state == null)
            _uncommittedStates.Add(state = new UncommitedState(transactionId));
        // Plates and run units are paired by position, and Zip stops at the shorter sequence.
        foreach (var (plate, runUnit) in plates.Zip(run.RunUnits))
        {
            // Curves go to temporary storage only when the run unit has them. The returned
            // checksum lets Save move the file and the Get methods load it.
            if (runUnit.AmpCurveSamples.Count > 0)
                plate.AmpCurvesChecksum = _saver.SavePlateAmpCurves(
                    runUnit.AmpCurveSamples.ConvertToStorageAmpCurvePlate(plate.Id), Id.ToString());
            if (runUnit.RawProbeFamSamples.Count > 0)
                plate.RawProbeFamChecksum = _saver.SavePlateRawProbeFam(
                    runUnit.RawProbeFamSamples.ConvertToStorageRawProbeFamPlate(plate.Id), Id.ToString());
            state.AddPlate(plate);
        }
    }

    public void CommitPlates(Guid transactionId)
    {
        // Single throws for an unknown transaction id, and also for one already committed, since
        // its state is removed here.
        var state = _uncommittedStates.Single(s => s.TransactionId == transactionId);
        _uncommittedStates.Remove(state);
        foreach (var plate in state.Plates)
        {
            // A plate's panel has to be selected already, because normalization looks the panel up
            // through GetSelectedPanel.
            if (!SelectedPanels.ContainsKey(plate.PanelId))
                throw new SignatureException($"The panel of plate {plate.PlateId} is not selected in the project.");
            Plates.Add(plate);
            Audit(AuditItem.Create(string.Format(AuditReason.ImportedRunUnit, plate.RunName, plate.PlateId), AuditAction.ImportedRunUnit));
        }
    }

    /// <summary>
    /// Gives the plate the samples of another plate layout, well by well.
    /// </summary>
    public void SwapPlate(RunUnitId runUnitId, PlateId plateId)
    {
        var plate = GetPlateByRunUnitId(runUnitId);
        var layout = GetPlateLayout(plateId);
        foreach (var sample in plate.Samples)
        {
            // Wells are matched by well index, and Single throws when the layout has no well, or
            // more than one, at a sample's index.
            var well = layout.Wells.Single(w => w.WellIndex == sample.WellIndex);
            sample.SampleId = well.SampleId;
            sample.Type = well.SampleType;
        }

        // The audit comes before PlateId changes so its text can carry both the old and the new
        // plate id.
        Audit(AuditItem.Create(string.Format(AuditReason.SwapSampleManifest, plate.RunName, plate.PlateId, plateId), AuditAction.SwapSampleManifest));
        plate.PlateId = plateId;
    }

    /// <summary>
    /// Removes the plates and returns their names.
    /// </summary>
    public List<string> DeletePlates(List<RunUnitId> runUnitIds)
    {
        var deleted = new List<string>();
        // The matches are copied to a list first because Plates is changed inside the loop; ids
        // that match no plate are ignored.
        foreach (var plate in Plates.Where(p => runUnitIds.Contains(p.Id)).ToList())
        {
            Plates.Remove(plate);
            PlateMetrics.Remove(plate.Id);
            Audit(AuditItem.Create(string.Format(AuditReason.DeletedRunUnit, plate.RunName, plate.PlateId), AuditAction.DeletedRunUnit));
            // The name is taken before Dispose.
            deleted.Add(plate.ToString());
            plate.Dispose();
        }

        return deleted;
    }

    public void ExcludePlate(Plate plate)
    {
        // An audit item is written on every call, including when the plate was already excluded.
        plate.UserExcluded = true;
        Audit(AuditItem.Create(string.Format(AuditReason.UserExcludedRunUnit, plate.PlateId), AuditAction.UserExcludedRunUnit));
    }

    public void IncludePlate(Plate plate)
    {
        plate.UserExcluded = false;
        Audit(AuditItem.Create(string.Format(AuditReason.UserIncludedRunUnit, plate.PlateId), AuditAction.UserIncludedRunUnit));
    }

    public void SetQcReviewed(Plate plate, bool value)
    {
        // The reviewer is the operating system user when the flag is set, and empty when it is
        // cleared.
        plate.SetQcReviewed(value, value ? User.CurrentUser.Name : string.Empty);
        Audit(AuditItem.Create(string.Format(value ? AuditReason.QcReviewedSet : AuditReason.QcReviewedUnSet, plate.PlateId),
            value ? AuditAction.QcReviewedSet : AuditAction.QcReviewedUnSet));
    }

    public void SetReviewComments(Plate plate, string value)
    {
        // Nothing is audited when the text is unchanged; otherwise the old text is recorded before
        // it is replaced.
        if (plate.ReviewComments == value) return;
        Audit(AuditItem.Create(string.Format(AuditReason.PlateNoteChanged, plate.PlateId, plate.ReviewComments, value), AuditAction.PlateNoteChanged));
        plate.ReviewComments = value;
    }

    /// <summary>
    /// Releases the plates and the wizard state when the project is closed.
    /// </summary>
    public void CleanUp()
    {
        foreach (var plate in Plates) plate.Dispose();
        Plates.Clear();
        PreviewRuns.Clear();
        OnBoarding.ResetState();
        // Pending transactions are dropped as well, so a later CommitPlates for one of them
        // throws.
        _uncommittedStates.Clear();
    }

    #endregion
}
