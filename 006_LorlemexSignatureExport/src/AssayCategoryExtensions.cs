using System.ComponentModel;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Export;

/// <summary>
/// Maps an AssayCategory to the category number the panel data files use for it.
/// </summary>
public static class AssayCategoryExtensions
{
    public static string ToTypeName(this AssayCategory assayCategory) => assayCategory switch
    {
        AssayCategory.Category0 => "0",
        AssayCategory.Category1 => "1",
        AssayCategory.Category2 => "2",
        AssayCategory.Category3 => "3",
        _ => throw new InvalidEnumArgumentException($"'{assayCategory}' is not a valid {nameof(AssayCategory)}.")
    };
}
