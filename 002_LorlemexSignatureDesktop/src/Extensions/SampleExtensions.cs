/*
 * Builds a sample label from its well ID and sample-type display name, joined by a space.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class SampleExtensions
{
    public static string GetIndexType(this Sample sample)
    {
        return sample.WellIndex.WellId + " " + sample.Type.GetDisplayName();
    }
}
