/*
 * Exports a fixed six-record RecordList with CsvExporter into a StringWriter and checks the header
 * and the surviving rows for the Standard, Extended and Internal column sets. It covers relative,
 * absolute and both quantifications. Expected headers are built from StandardRelQ and AbsQColumns,
 * so any change to column order or naming shows up as a header mismatch. Output is split on CRLF,
 * so the exporter's line ending is part of what these tests pin down.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Export.Tests;

/// <summary>CSV data export as 004's ExportUtils.Export drives it: CsvExporter.Export&lt;T&gt; on a RecordList.</summary>
public class CsvExportTests
{
    /// <summary>
    /// Header of a Standard export with relative quantification, separated by semicolons. Every
    /// other expected header in this class is derived from it.
    /// </summary>
    private const string StandardRelQ =
        "Product;Panel;PanelVersion;PlateID;WellID;SampleID;SampleType;Assay;UniProt;LorlemexID;Ct;NPX;LODNPX;BelowLOD;" +
        "SampleQC;AssayQC;MissingFreq;Normalization;SoftwareVersion;SoftwareName";

    /// <summary>
    /// The trailing semicolon lets these columns be spliced in directly after "BelowLOD;".
    /// </summary>
    private const string AbsQColumns = "QuantifiedValue;Unit;LODQuant;LLOQ;LQL;BelowLQL;ULOQ;AboveULOQ;";

    /// <summary>
    /// Only sample ID, sample type, assay type and well vary between records. The fixed values show
    /// the formatting rules. Ct 12.3456789 is written as 12.34568 (five decimals), NaN NPX as NA,
    /// MissingFreq 0.25 as 0.25000, BelowLod "False" as FALSE, and PlateControl as "Calibrator
    /// Normalized". Wells 1, 2 and 5 come out as A1, A2 and A5.
    /// </summary>
    private static RecordDto Record(string sampleId, SampleType sampleType, AssayType assayType = AssayType.Assay, int well = 1) => new()
    {
        Product = ProductType.Target48, Panel = "Inflammation", PanelVersion = 2, PlateId = "Plate1",
        WellId = new WellIndex(well).WellId, ColumnMajorWellIndex = new WellIndex(well).ColumnMajorIndex, Index = well,
        SampleId = sampleId, SampleType = sampleType, Assay = "IL6", UniProt = "P05231", LorlemexId = "OID00001",
        AssayType = assayType, AssayCategory = AssayCategory.Category0, Ct = 12.3456789, Npx = double.NaN, LodNpx = 1.5,
        BelowLod = "False", SampleQc = "PASS", AssayQc = "WARN", MissingFreq = 0.25,
        Normalization = Normalization.PlateControl, SoftwareVersion = "1.0.0", SoftwareName = "NPX Signature",
    };

    /// <summary>
    /// S2 is listed before S1 to prove the export sorts by well. The last record reuses S1's well 1
    /// with an external-control assay type, so filtering by assay type is tested separately from
    /// filtering by sample type.
    /// </summary>
    private static readonly RecordList Records = new()
    {
        Records =
        [
            Record("S2", SampleType.Sample, well: 2),
            Record("S1", SampleType.Sample),
            Record("Neg", SampleType.NegCtrl, well: 3),
            Record("Cal", SampleType.Calibrator, well: 4),
            Record("SC", SampleType.Control, well: 5),
            Record("S1", SampleType.Sample, AssayType.ExtCtrl),
        ]
    };

    /// <summary>
    /// Returns the non-empty lines of the export for column set T, header first.
    /// </summary>
    private static string[] Export<T>(Quantification quantification) where T : RecordAttribute
    {
        var writer = new StringWriter();
        new CsvExporter(writer).Export<T>(Records, quantification);
        return writer.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void StandardExport_WritesTheStandardColumnsAndOnlySampleAndSampleControlAssayRows()
    {
        // Of six records only three rows remain. S1 in well 1 comes before S2 in well 2 despite
        // the list order, and the control record is written with sample type SAMPLE_CONTROL.
        var lines = Export<Standard>(Quantification.Relative);

        Assert.Equal(StandardRelQ, lines[0]);
        // Negative controls, plate controls and internal-control assays are left out; rows are sorted by well.
        Assert.Equal(
            [
                "TARGET48;Inflammation;2;Plate1;A1;S1;SAMPLE;IL6;P05231;OID00001;12.34568;NA;1.50000;FALSE;PASS;WARN;0.25000;Calibrator Normalized;1.0.0;NPX Signature",
                "TARGET48;Inflammation;2;Plate1;A2;S2;SAMPLE;IL6;P05231;OID00001;12.34568;NA;1.50000;FALSE;PASS;WARN;0.25000;Calibrator Normalized;1.0.0;NPX Signature",
                "TARGET48;Inflammation;2;Plate1;A5;SC;SAMPLE_CONTROL;IL6;P05231;OID00001;12.34568;NA;1.50000;FALSE;PASS;WARN;0.25000;Calibrator Normalized;1.0.0;NPX Signature",
            ],
            lines[1..]);
    }

    [Fact]
    public void AbsoluteAndExtendedAndInternalExports_AddTheirColumnsAndKeepControlRows()
    {
        var standardAbsQ = Export<Standard>(Quantification.Absolute);
        // Absolute quantification inserts its columns right after BelowLOD rather than at the end.
        Assert.Equal(StandardRelQ.Replace("BelowLOD;", "BelowLOD;" + AbsQColumns), standardAbsQ[0]);

        var extended = Export<Extended>(Quantification.Relative);
        // Extended relative adds five columns after the standard ones.
        Assert.Equal(StandardRelQ + ";AssayType;IPCNormalizedNPX;LODIPCNormalizedNPX;QCDeviationDetCtrl;QCDeviationIncCtrl", extended[0]);
        // Only the negative control is dropped; the ext ctrl row shows its assay type.
        Assert.Equal(5, extended.Length - 1);
        Assert.Contains(extended, l => l.Contains(";CALIBRATOR;"));
        Assert.Contains(extended, l => l.Contains(";ext_ctrl;"));

        var extendedAbsQ = Export<Extended>(Quantification.Absolute);
        // Extended absolute omits IPCNormalizedNPX and its LOD column, keeping only AssayType and
        // the two deviation columns.
        Assert.Equal(standardAbsQ[0] + ";AssayType;QCDeviationDetCtrl;QCDeviationIncCtrl", extendedAbsQ[0]);

        var @internal = Export<Internal>(Quantification.Both);
        var header = @internal[0].Split(';');
        // The Internal export with both quantifications is checked by column count and by
        // containment rather than by exact order.
        Assert.Equal(114, header.Length);
        // Except leaves every expected column name missing from the header, so an empty result
        // means all of them are present.
        Assert.Empty((StandardRelQ + ";" + AbsQColumns + "AssayType;IPCNormalizedNPX").Split(';', StringSplitOptions.RemoveEmptyEntries).Except(header));
        Assert.Contains("AssayCategory", header);
        // AssayCategory.Category0 is written as "0" in the first data row.
        Assert.Equal("0", @internal[1].Split(';')[Array.IndexOf(header, "AssayCategory")]);
    }

    [Fact]
    public void ExportOfARecordWithoutASampleType_Fails()
    {
        // NotUsed has no export name, so exporting a record with it must fail.
        var records = new RecordList { Records = [Record("X", SampleType.NotUsed)] };
        var exception = Assert.ThrowsAny<Exception>(() => new CsvExporter(new StringWriter()).Export<Standard>(records, Quantification.Relative));
        // The message is read from the inner exception, so the error raised for the sample type
        // reaches the caller wrapped in another exception.
        Assert.Contains("'NOT_USED' not allowed in export", exception.InnerException!.Message);
    }
}
