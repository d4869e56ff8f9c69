/*
 * Numbering starts at 1, so Sample is 5 and zero matches no member.
 */
namespace Lorlemex.Signature.Common
{
    public enum SampleControlType
    {
        SampleControl1 = 1,
        SampleControl2,
        SampleControl3,
        SampleControl4,
        Sample,
    }
}
