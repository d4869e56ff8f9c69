/*
 * Turns a 1-based well position into a 0-based SampleIndex, counting six columns per row on a
 * split half: row 2 column 3 on Left gives 6+3-1=8, and row 2 column 9 on Right gives 6+9-7=8.
 */
namespace Lorlemex.Signature.Common;

public static class WellIndexExtensions
{
    public static SampleIndex Into(this WellIndex wellIndex, PlateSplitType plateSplitType)
    {
        return plateSplitType switch
        {
            PlateSplitType.None => new SampleIndex(wellIndex.Value - 1),
            PlateSplitType.Left => new SampleIndex((wellIndex.Row - 1) * 6 + wellIndex.Column - 1),
            PlateSplitType.Right => new SampleIndex((wellIndex.Row - 1) * 6 + wellIndex.Column - 6 - 1),
            _ => throw new ArgumentOutOfRangeException(nameof(plateSplitType), plateSplitType, null)
        };
    }
}
