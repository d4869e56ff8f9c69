/*
 * Undefined comes last, so the zero-valued default is A, not Undefined.
 */
namespace Lorlemex.Signature.Common
{
    public enum NormalizerType
    {
        A, B, C, Undefined
    }
}
