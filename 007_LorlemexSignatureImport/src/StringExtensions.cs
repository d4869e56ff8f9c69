using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

public static class StringExtensions
{
    /// <summary>
    /// Gives the identifier a panel knows an assay by. A run file names an assay by its short name
    /// and Lorlemex id joined with '_' (e.g. "IL6_OID05001" gives "OID05001"); an annotation with no
    /// "OID" part, such as an internal control's short name ("Inc Ctrl 1"), is its own identifier.
    /// </summary>
    public static string ParseAssayAnnotation(this string assayAnnotation)
    {
        var annotation = assayAnnotation.Trim();
        return annotation.Split('_').LastOrDefault(part => part.StartsWith("OID", StringComparison.OrdinalIgnoreCase)) ?? annotation;
    }

    /// <summary>
    /// Target R manifests number the wells down the columns (1 = A1, 2 = B1, 9 = A2, 96 = H12), as
    /// the ColumnMajorIndex of the data export does; the number is turned into a well id such as
    /// "A2". Any other text is returned as it is.
    /// </summary>
    public static string? ConvertTargetRWellId(this string? wellId)
    {
        if (!int.TryParse(wellId, out var columnMajorIndex))
            return wellId;

        var row = (columnMajorIndex - 1) % WellIndex.Rows;
        var column = (columnMajorIndex - 1) / WellIndex.Rows + 1;
        return $"{(char)('A' + row)}{column}";
    }
}
