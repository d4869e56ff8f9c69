/*
 * Holds the message templates used as audit reasons for project edits, imports, deletions, QC
 * review and exports. Each is a composite format string whose numbered placeholders the caller
 * fills in; with string.Format, passing fewer arguments than the highest index plus one throws a
 * FormatException. Values are wrapped in single quotes inside the text.
 */
using System.Linq;

namespace Lorlemex.Signature.Common
{
    public static class AuditReason
    {
        /// <summary>
        /// Takes the project name first and the product second.
        /// </summary>
        public const string CreateProject = "Project created with name '{0}' for product '{1}'";
        /// <summary>
        /// Takes only the starting method, unlike NormalizationMethodChanged below, which takes old
        /// and new.
        /// </summary>
        public const string NormalizationMethodInitialized = "Normalization method initiated to '{0}'";
        /// <summary>
        /// The "changed from '{0}' to '{1}'" templates take the old value first and the new value
        /// second, so swapping the arguments reverses the logged change.
        /// </summary>
        public const string AnalysisLabNameChanged = "Analysis lab name changed from '{0}' to '{1}'";
        public const string AnalysisLabEmailChanged = "Analysis lab email changed from '{0}' to '{1}'";
        public const string ProjectNameChanged = "Project name changed from '{0}' to '{1}'";
        public const string SampleMatrixChanged = "Sample Matrix changed from '{0}' to '{1}'";
        public const string CustomerNameChanged = "Customer name changed from '{0}' to '{1}'";
        public const string CustomerEmailChanged = "Customer email changed from '{0}' to '{1}'";
        public const string BusinessDevelopmentManagerNameChanged = "Business development manager name changed from '{0}' to '{1}'";
        public const string BusinessDevelopmentManagerEmailChanged = "Business development manager email changed from '{0}' to '{1}'";
        public const string InternalNotesChanged = "Internal notes changed from '{0}' to '{1}'";
        public const string QcNotesChanged = "QC notes changed from '{0}' to '{1}'";
        public const string NormalizationMethodChanged = "Normalization method changed from '{0}' to '{1}'";
        public const string ImportSampleManifest = "Sample manifest imported '{0}'";
        public const string DeletedSampleManifest = "Sample manifest deleted '{0}'";
        /// <summary>
        /// Takes the run first and its plate second, as DeletedRunUnit does.
        /// </summary>
        public const string ImportedRunUnit = "Imported run '{0}', connected to plate '{1}'";
        public const string DeletedRunUnit = "Deleted run '{0}', connected to plate '{1}'";
        public const string UserExcludedRunUnit = "Excluded plate '{0}' from project";
        public const string UserIncludedRunUnit = "Included plate '{0}' from project";
        public const string QcReviewedSet = "QC reviewed plate '{0}'";
        public const string QcReviewedUnSet = "QC un-reviewed plate '{0}'";
        /// <summary>
        /// Needs three arguments in the order plate, old notes, new notes.
        /// </summary>
        public const string PlateNoteChanged = "Notes changed for plate '{0}' from '{1}' to '{2}'";
        public const string SetPanelVersion = "Changed version for panel '{0}' to '{1}'";
        /// <summary>
        /// {1} carries an MD5 digest of the exported report, and the template ends with its own
        /// period.
        /// </summary>
        public const string ExportAnalysisReport = "Analysis Report exported to '{0}' (MD5='{1}').";
        public const string ExportedExtended = "Extended data exported";
        public const string ExportedStandard = "Standard data exported";
        public const string CreatingProjectAnonymizedCopy = "Creating anonymized project copy '{0}'";
        /// <summary>
        /// Three arguments in the order plate, previous manifest, new manifest.
        /// </summary>
        public const string SwapSampleManifest = "Swapping sample manifest for plate '{0}' from '{1}' to '{2}'";
        public const string RerunApplied = "Rerun of '{0}' applied for plate '{1}'";
        /// <summary>
        /// Takes the version first and the panel second, the reverse of SetPanelVersion.
        /// </summary>
        public const string AddPanelVersion = "Added version '{0}' for panel '{1}'";
        public const string RemovePanelVersion = "Removed panel version for panel '{0}'";
        public const string AddedMissingDataFromMigrationIn202 = "Added missing raw data when loading project from 2.0.2";
    }
}
