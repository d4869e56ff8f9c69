/*
 * Marks record properties for export selection and gives each marker type a hook to filter rows;
 * the base hook returns the list unchanged.
 */
using Lorlemex.Signature.Common;
using System;
using System.Linq;

namespace Lorlemex.Signature.Export.Dto;

[AttributeUsage(AttributeTargets.Property)]
public class RecordAttribute : Attribute
{
    public virtual RecordList Filter(RecordList data)
    {
        return data;
    }

    /// <summary>
    /// Orders by panel, plate, column-major well position and then assay index, returning a new
    /// list and leaving the input untouched.
    /// </summary>
    public static RecordList Sort(RecordList data)
    {
        var ordered = data.Records
            .OrderBy(r => r.Panel)
            .ThenBy(r => r.PlateId)
            .ThenBy(r => r.ColumnMajorWellIndex)
            .ThenBy(r => r.AssayIndex);

        return new RecordList
        {
            Records = ordered.ToList()
        };
    }
}
