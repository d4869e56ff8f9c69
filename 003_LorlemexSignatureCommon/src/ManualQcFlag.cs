/*
 * Two manual QC flags; Fail is the zero value and so the default.
 */
namespace Lorlemex.Signature.Common;

public enum ManualQcFlag
{
    Fail,
    Warn,
}
