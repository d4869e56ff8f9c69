/*
 * Enumerates the actions written to an audit trail, such as project creation, metadata edits,
 * manifest and run unit imports, manual fail and unfail, QC review, exports and panel version
 * changes.
 */
namespace Lorlemex.Signature.Common;

public enum AuditAction
{
    Unknown = 0,
    /// <summary>
    /// Members after Unknown take consecutive implicit values, so inserting or reordering entries
    /// changes the numeric value of every later member.
    /// </summary>
    CreateProject,
    // Set when creating a new project
    NormalizationMethodInitialized,

    AnalysisLabNameChanged,
    AnalysisLabEmailChanged,
    ProjectNameChanged,
    SampleMatrixChanged,
    CustomerNameChanged,
    CustomerEmailChanged,
    BusinessDevelopmentManagerNameChanged,
    BusinessDevelopmentManagerEmailChanged,
    InternalNotesChanged,
    QcNotesChanged,
    NormalizationMethodChanged,
    ImportSampleManifest,
    DeletedSampleManifest,

    ImportedRunUnit,
    DeletedRunUnit,
    UserExcludedRunUnit,
    UserIncludedRunUnit,

    ManualFailedSample,
    ManualFailedAssay,
    ManualFailedDatapoint,
    ManualUnFailedSample,
    ManualUnFailedAssay,
    ManualUnFailedDatapoint,
    QcReviewedSet,
    QcReviewedUnSet,

    PlateNoteChanged,
    SetPanelVersion,

    Migration,

    ExportAnalysisReport,

    ExportedExtended,
    ExportedStandard,

    CreatingProjectAnonymizedCopy,

    SwapSampleManifest,
    RerunApplied,
    AddPanelVersion,
    RemovePanelVersion,
    AddedMissingDataFromMigrationIn202
}
