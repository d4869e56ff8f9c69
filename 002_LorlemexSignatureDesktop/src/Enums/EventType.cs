/*
 * Kinds of change carried by project notifications; IMessageHub.NotifyProjectModified takes one,
 * and deleting a plate layout sends PlateLayoutAddedOrDeleted.
 */
namespace Lorlemex.Signature.Desktop.Enums;

public enum EventType
{
    ProjectModified,
    RunUnitModified,
    RunUnitAdded,
    RunUnitDeleted,
    PanelVersionModified,
    PlateLayoutAddedOrDeleted,
    NormalizationChanged,
    ProjectAndQCPlwSelectionChange,
    Workstation,
    SignatureChanged,
    ProjectUnloaded,
    ProjectReturn,
    ProjectResetCloseDown,
    ProjectLoaded,
    ProjectDespatch,
    ProjectClosed,
    ProjectClose,
    ProjectClear,
    PrintJobs,
}
