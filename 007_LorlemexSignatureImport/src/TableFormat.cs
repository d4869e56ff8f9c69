/*
 * Parses three fixed-position tables from a delimited text export: the result data table, the raw
 * probe table and the amplification curve table. Their sizes and 1-based start lines depend only
 * on the IfcType. Each reader looks up the layout and takes samples × assays lines from its start
 * line. It decodes the chamber ID in the first column into zero-based sample and assay indices,
 * then writes into a preallocated container of that size. Decimal values are parsed with a culture
 * chosen from the table's own contents.
 */
using System.Globalization;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

internal static class TableFormat
{
    /// <summary>
    /// Fields are used by position: 0 is the chamber ID, 1 the sample annotation, 4 the assay
    /// annotation, 6 the Ct value parsed with the sniffed culture, and 8 the quality result parsed
    /// by enum name. Annotations are rewritten by every row of the same sample or assay, so the
    /// last row wins.
    /// </summary>
    internal static (FamMgbData, QualityResultData) ReadDataTable(IEnumerable<string> lines, char delimiter, IfcType ifcType)
    {
        var layout = GetFileLayout(ifcType);
        // Start lines are 1-based, hence the minus one; each table holds one row for each sample
        // and assay pair, for example 96 × 96 = 9216 rows for Ifc96x96_136x.
        var rows = lines
            .Skip(layout.DataTableStartLine - 1)
            .Take(layout.NumAssays * layout.NumSamples)
            .ToList();

        var culture = SniffDecimalSeparator(rows, delimiter);

        var signatures = new FamMgbData(layout.NumSamples, layout.NumAssays);
        var results = new QualityResultData(layout.NumSamples, layout.NumAssays);
        foreach (var row in rows.Take(layout.NumAssays * layout.NumSamples))
        {
            var values = row.Split(delimiter);
            var (sampleIndex, assayIndex) = ParseSampleAndAssayIndices(values[0]);
            signatures.SampleAnnotations[sampleIndex] = values[1];
            signatures.AssayAnnotations[assayIndex] = values[4];
            signatures.Samples[sampleIndex].CtValues[assayIndex] = Double.Parse(values[6], culture.NumberFormat);

            results.SampleAnnotations[sampleIndex] = values[1];
            results.AssayAnnotations[assayIndex] = values[4];
            results.Samples[sampleIndex].QualityResults[assayIndex] = System.Enum.Parse<QualityResult>(values[8]);
        }

        return (signatures, results);
    }

    /// <summary>
    /// Checks the seventh field of each row in turn and decides on the first row that holds a '.'
    /// (invariant culture) or a ',' (Swedish culture, whose decimal separator is a comma). If no
    /// row holds either, for example when every value is an integer, the current culture is used.
    /// Each row checked must have at least seven fields, or First throws.
    /// </summary>
    private static CultureInfo SniffDecimalSeparator(IEnumerable<string> tableLines, char delimiter)
    {
        foreach (var tableLine in tableLines)
        {
            var value = tableLine.Split(delimiter).Skip(6).First();
            if (value.Contains('.'))
            {
                return CultureInfo.InvariantCulture;
            }
            else if (value.Contains(','))
            {
                return new CultureInfo("sv-SE");
            }
        }
        return CultureInfo.CurrentCulture;
    }

    /// <summary>
    /// Drops the first character of each half of the chamber ID and converts to zero-based indices:
    /// "S05-A12" gives sample 4 and assay 11.
    /// </summary>
    private static (int, int) ParseSampleAndAssayIndices(string chamberId)
    {
        var indices = chamberId.Split('-');
        var value = indices[0];
        var sampleIndex = int.Parse(value.Substring(1, value.Length - 1)) - 1;
        value = indices[1];
        var assayIndex = int.Parse(value.Substring(1, value.Length - 1)) - 1;

        return (sampleIndex, assayIndex);
    }

    /// <summary>
    /// Every non-empty field after the chamber ID is an integer reading, appended in column order
    /// to that sample and assay's value list; int.Parse uses the current culture.
    /// </summary>
    internal static RawProbeFamData ReadRawProbeFamTable(IEnumerable<string> lines, char delimiter, IfcType ifcType)
    {
        var layout = GetFileLayout(ifcType);
        var rows = lines
            .Skip(layout.RawProbeFamTableStartLine - 1)
            .Take(layout.NumAssays * layout.NumSamples)
            .ToList();

        var tableData = new RawProbeFamData(layout.NumSamples, layout.NumAssays);
        foreach (var row in rows.Take(layout.NumAssays * layout.NumSamples))
        {
            var values = row.Split(delimiter);
            var (sampleIndex, assayIndex) = ParseSampleAndAssayIndices(values[0]);

            var probeRfs = values[1..]
                .Where(v => v != "")
                .Select(int.Parse)
                .ToList();

            tableData.Samples[sampleIndex].Assays[assayIndex].Values.AddRange(probeRfs);
        }

        return tableData;
    }

    /// <summary>
    /// Same shape as the raw table, but readings are floats parsed with the culture sniffed from
    /// this table's seventh field.
    /// </summary>
    internal static AmpCurveData ReadAmpCurveTable(IEnumerable<string> lines, char delimiter, IfcType ifcType)
    {
        var layout = GetFileLayout(ifcType);
        var rows = lines
            .Skip(layout.AmpCurveTableStartLine - 1)
            .Take(layout.NumAssays * layout.NumSamples)
            .ToList();

        var culture = SniffDecimalSeparator(rows, delimiter);

        var tableData = new AmpCurveData(layout.NumSamples, layout.NumAssays);
        foreach (var row in rows.Take(layout.NumAssays * layout.NumSamples))
        {
            var values = row.Split(delimiter);
            var (sampleIndex, assayIndex) = ParseSampleAndAssayIndices(values[0]);

            var probeRfs = values[1..]
                .Where(v => v != "")
                .Select(v => float.Parse(v, culture))
                .ToList();

            tableData.Samples[sampleIndex].Assays[assayIndex].Values.AddRange(probeRfs);
        }

        return tableData;
    }

    /// <summary>
    /// An IfcType without a layout throws, so every reader fails before touching the lines.
    /// </summary>
    private static FileLayout GetFileLayout(IfcType ifcType)
    {
        FileLayout fileLayout;
        switch (ifcType)
        {
            case IfcType.Ifc96x96_136x:
                fileLayout = new FileLayout
                {
                    NumAssays = 96,
                    NumSamples = 96,
                    DataTableStartLine = 13,
                    RawProbeFamTableStartLine = 18456,
                    AmpCurveTableStartLine = 46113
                };
                break;
            case IfcType.Ifc48x48_113x:
                fileLayout = new FileLayout
                {
                    NumAssays = 48,
                    NumSamples = 48,
                    DataTableStartLine = 13,
                    RawProbeFamTableStartLine = 4632,
                    AmpCurveTableStartLine = 11553,
                };
                break;
            // Ifc48x48cs_124x uses the same layout as Ifc48x48_113x.
            case IfcType.Ifc48x48cs_124x:
                fileLayout = new FileLayout
                {
                    NumAssays = 48,
                    NumSamples = 48,
                    DataTableStartLine = 13,
                    RawProbeFamTableStartLine = 4632,
                    AmpCurveTableStartLine = 11553,
                };
                break;
            case IfcType.Ifc192x24_169x:
                // Ifc192x24_169x has 192 samples × 24 assays = 4608 rows in each table.
                fileLayout = new FileLayout
                {
                    NumAssays = 24,
                    NumSamples = 192,
                    DataTableStartLine = 13,
                    RawProbeFamTableStartLine = 9240,
                    AmpCurveTableStartLine = 23073,
                };
                break;
            default:
                throw new SignatureException($"Unexpected ifc type {ifcType}");
        }

        return fileLayout;
    }

    /// <summary>
    /// Holds the table sizes for each type and the 1-based line where each table starts; every
    /// table has NumSamples × NumAssays rows.
    /// </summary>
    private struct FileLayout
    {
        public int NumAssays;
        public int NumSamples;
        public int DataTableStartLine;
        public int RawProbeFamTableStartLine;
        public int AmpCurveTableStartLine;
    }
}
