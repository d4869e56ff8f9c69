/*
 * Numbered IfcType layouts; Unknown (0) is the default value.
 */
namespace Lorlemex.Signature.Common
{
    public enum IfcType
    {
        Unknown = 0,
        Ifc96x96_136x = 1,
        Ifc48x48cs_124x = 2,
        Ifc48x48_113x = 3,
        Ifc192x24_169x = 4,
        Biomark = 5,
    }
}
