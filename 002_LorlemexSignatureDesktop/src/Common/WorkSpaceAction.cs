/*
 * Three values naming the action chosen in the workspace: Fail, Reset or Cancel.
 */
namespace Lorlemex.Signature.Desktop.Common;

public enum WorkSpaceAction
{
    Fail,
    Reset,
    Cancel,
}
