/*
 * Two normalization methods; PlateControlNormalized, the zero value, is the default.
 */
namespace Lorlemex.Signature.Common;

public enum NormalizationMethod
{
    PlateControlNormalized,
    IntensityNormalized,
}
