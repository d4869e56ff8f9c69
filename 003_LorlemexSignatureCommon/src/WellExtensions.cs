/*
 * Checks that a well lies in the half of a split plate being processed: columns 1 to 6 for Left, 7
 * and up for Right. A misplaced NotUsed well returns false, any other misplaced well throws
 * SignatureException, and PlateSplitType.None always returns true.
 */
using Lorlemex.Signature.Common.domain;

namespace Lorlemex.Signature.Common;

public static class WellExtensions
{
    public static bool IsSampleOnTheCorrectSide(
        this Well well, PlateSplitType plateSplitType)
    {
        var wellIndex = well.WellIndex;
        var sampleType = well.SampleType;
        
        if (plateSplitType == PlateSplitType.Left && wellIndex.Column > 6)
        {
            if (sampleType == SampleType.NotUsed) return false;
            throw new SignatureException(
                $"Well index {wellIndex} is outside of the plate for left side split plate. Please change plate manifest.");
        }

        if (plateSplitType == PlateSplitType.Right && wellIndex.Column < 7)
        {
            if (sampleType == SampleType.NotUsed) return false;
            throw new SignatureException(
                $"Well index {wellIndex} is outside of the plate for right side split plate. Please change plate manifest.");
        }

        return true;
    }
}
