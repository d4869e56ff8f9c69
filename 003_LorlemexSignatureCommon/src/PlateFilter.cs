/*
 * Plate selection filter; All is the zero value and the default.
 */
namespace Lorlemex.Signature.Common
{
    public enum PlateFilter
    {
        All,
        IncludedPlates,
        ExcludedPlates
    }
}
