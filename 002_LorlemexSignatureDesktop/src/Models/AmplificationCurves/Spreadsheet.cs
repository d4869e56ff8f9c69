/*
 * Gathers the grid's plate headers, rows, row headers and column headers; all four lists are
 * nullable and can be set only during construction.
 */
namespace Lorlemex.Signature.Desktop.Models.AmplificationCurves;

using System.Collections.Generic;

public class Spreadsheet
{
    public List<PlateHeader>? PlateHeaders { get; init; }
    public List<RowModel>? Rows { get; init; }
    public List<SampleHeaderModel>? RowHeaders { get; init; }
    public List<AssayHeaderModel>? ColumnHeaders { get; init; }

    /// <summary>
    /// Returns four empty lists rather than nulls, so callers can enumerate each one without
    /// checks.
    /// </summary>
    public static Spreadsheet Empty() =>
        new()
        {
            PlateHeaders = [],
            Rows = [],
            RowHeaders = [],
            ColumnHeaders = [],
        };
}
