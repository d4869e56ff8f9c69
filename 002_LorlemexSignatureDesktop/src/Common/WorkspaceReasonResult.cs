using Lorlemex.Verity.Theme;

namespace Lorlemex.Signature.Desktop.Common;

// ReSharper disable once InconsistentNaming
public readonly record struct WorkspaceReasonResult(string Reason, WorkSpaceAction WorkSpaceAction);
