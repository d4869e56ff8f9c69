/*
 * AbsQ and RelQ normalization types; AbsQ is zero and thus the default.
 */
namespace Lorlemex.Signature.Common
{
    public enum NormalizationType
    {
        AbsQ,
        RelQ
    }
}
