/*
 * Writes sample manifests in three formats and reads them back with
 * SampleManifestImport.ReadManifestFile. The formats are a sectioned comma CSV, a semicolon CSV
 * named after its plate, and an xlsx sheet built with ClosedXML. The reading test checks the
 * detected format, plate IDs, wells, sample types, names and a custom annotation column. The other
 * tests check that one well given twice in two notations is refused, and that each exported
 * template reads back as a single plate over its columns with no warnings.
 */
using ClosedXML.Excel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import;

namespace Lorlemex.Signature.Import.Tests;

public class SampleManifestTests
{
    /// <summary>
    /// Each call makes a fresh temporary subdirectory, so the fixed file names never clash between
    /// tests.
    /// </summary>
    private static string TempPath(string fileName) => Path.Combine(Directory.CreateTempSubdirectory("manifests").FullName, fileName);

    /// <summary>Each format describes PLATE1 as A1 S001 sample, B1 S002 negative control, A2 a sample control without a name.
    /// The second workbook has two blank rows above its header row.</summary>
    [Theory]
    [InlineData(SampleManifestFileType.CsvBioMark, 1)]
    [InlineData(SampleManifestFileType.CsvTargetR, 1)]
    [InlineData(SampleManifestFileType.Xlsx, 1)]
    [InlineData(SampleManifestFileType.Xlsx, 3)]
    public void ReadsManifestIntoPlateLayouts(SampleManifestFileType format, int headerRow)
    {
        // Each branch assigns path inside its write call, so it is set on every path before the
        // import.
        string path;
        // The sectioned CSV names both plates on one line and starts each plate's wells after a
        // "Well Location" header row. The Cohort column becomes a sample annotation.
        if (format == SampleManifestFileType.CsvBioMark)
            File.WriteAllText(path = TempPath("manifest.csv"), """
                File Format,BioMark Sample Format V1.0,,
                Sample Plate Name,PLATE1,PLATE2,
                Plate Type,SBS96,,
                ,,,
                Well Location,Sample Name,Sample Type,Cohort
                A1,S001,SAMPLE,A
                B1,S002,NEGATIVE_CONTROL,A
                A2,,SAMPLE_CONTROL,B
                ,,,
                Plate #2,,,
                Well Location,Sample Name,Sample Type,Cohort
                A1,S101,SAMPLE,C
                """);
        else if (format == SampleManifestFileType.CsvTargetR)
            // Target R numbers the wells down the columns: 1 = A1, 2 = B1, 9 = A2; the file name is the plate ID.
            File.WriteAllText(path = TempPath("PLATE1.csv"), "well_id;sample_id;sample_type;Cohort\n1;S001;SAMPLE;A\n2;S002;NEGATIVE_CONTROL;A\n9;;SAMPLE_CONTROL;B\n");
        else
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Manifest");
            // One header row and four data rows, three of them on PLATE1 and one on PLATE2. The
            // sample control's name is empty.
            string[][] rows = [["PlateId", "WellId", "SampleId", "SampleType", "Cohort"], ["PLATE1", "A1", "S001", "SAMPLE", "A"],
                ["PLATE1", "B1", "S002", "NEGATIVE_CONTROL", "A"], ["PLATE1", "A2", "", "SAMPLE_CONTROL", "B"], ["PLATE2", "A1", "S101", "SAMPLE", "C"]];
            // Rows start at headerRow, so headerRow 3 leaves the first two sheet rows blank and
            // the reader must find the header below them.
            for (var r = 0; r < rows.Length; r++)
                for (var c = 0; c < rows[r].Length; c++)
                    sheet.Cell(r + headerRow, c + 1).Value = rows[r][c];
            // Saved inside the using block, before the workbook is disposed.
            workbook.SaveAs(path = TempPath("manifest.xlsx"));
        }

        // The out parameter reports the format the reader detected. ToList forces the whole file
        // to be read here.
        var plates = SampleManifestImport.ReadManifestFile(path, ProductType.Target48, out var type).ToList();

        Assert.Equal(format, type);
        // A Target R file describes one plate only, named after the file.
        Assert.Equal(format == SampleManifestFileType.CsvTargetR ? ["PLATE1"] : new[] { "PLATE1", "PLATE2" }, plates.Select(p => p.PlateId.Value));
        var wells = plates[0].Wells;
        // A1, B1, A2 is both the file order and the column-major order, so this check does not
        // tell the two apart.
        Assert.Equal(["A1", "B1", "A2"], wells.Select(w => w.WellIndex.WellId));
        Assert.Equal([SampleType.Sample, SampleType.NegCtrl, SampleType.Control], wells.Select(w => w.SampleType));
        // Only the first two wells are compared by name, because the third was given none.
        Assert.Equal(["S001", "S002"], wells.Take(2).Select(w => w.SampleId.Value));
        Assert.Equal(["A", "A", "B"], wells.Select(w => w.SampleAnnotations["Cohort"]));
        // A sample control without a name gets a generated one.
        Assert.False(string.IsNullOrWhiteSpace(wells[2].SampleId.Value));
    }

    [Fact]
    public void RefusesManifestWithDuplicateWell()
    {
        // "1" is the column-major number of A1, so the two rows name the same well in different
        // notations.
        var path = TempPath("duplicate.csv");
        File.WriteAllText(path, "well_id;sample_id;sample_type\nA1;S001;SAMPLE\n1;S002;SAMPLE\n");

        // ToList makes any deferred reading run inside the lambda that Assert.Throws observes.
        var error = Assert.Throws<SignatureException>(() => SampleManifestImport.ReadManifestFile(path, ProductType.Target96, out _).ToList());
        Assert.Contains("duplicate well", error.Message);
    }

    /// <summary>A template reads back as one plate covering its wells, with the controls QC needs.</summary>
    [Theory]
    [InlineData(SampleManifestTemplate.Target96, ProductType.Target96, 1, 12)]
    [InlineData(SampleManifestTemplate.Target48Left, ProductType.Target48, 1, 6)]
    [InlineData(SampleManifestTemplate.Target48Right, ProductType.Target48, 7, 12)]
    [InlineData(SampleManifestTemplate.Flex48Left, ProductType.Flex, 1, 6)]
    [InlineData(SampleManifestTemplate.Flex48Right, ProductType.Flex, 7, 12)]
    [InlineData(SampleManifestTemplate.FocusPlate1, ProductType.Focus, 1, 12)]
    [InlineData(SampleManifestTemplate.FocusPlate2, ProductType.Focus, 1, 12)]
    public void WritesTemplateThatReadsBack(SampleManifestTemplate template, ProductType productType, int firstColumn, int lastColumn)
    {
        // The template name doubles as the file name.
        var path = TempPath($"{template}.xlsx");

        SampleManifestExport.ExportSampleManifestTemplate(template, path);
        var plate = Assert.Single(SampleManifestImport.ReadManifestFile(path, productType, out _));

        // Eight rows per column. For example, Target48Left over columns 1 to 6 must give 48
        // distinct wells.
        Assert.Equal((lastColumn - firstColumn + 1) * 8, plate.Wells.Select(w => w.WellIndex).Distinct().Count());
        Assert.All(plate.Wells, w => Assert.InRange(w.WellIndex.Column, firstColumn, lastColumn));
        // An empty warning list for the product is the check that the template contains the
        // required controls.
        Assert.Empty(plate.GetWarnings(productType));
    }
}
