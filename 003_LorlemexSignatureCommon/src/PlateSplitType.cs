/*
 * Plate half selector; None is zero and the default for an unset value.
 */
namespace Lorlemex.Signature.Common
{
    public enum PlateSplitType
    {
        None,
        Left,
        Right,
    }
}
