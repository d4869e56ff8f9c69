using ClosedXML.Excel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Import;

/// <summary>
/// Writes sample manifest templates in the XLSX layout that SampleManifestImport reads.
/// </summary>
public static class SampleManifestExport
{
    /// <summary>
    /// One row for each well of the template's plate or plate half, filled down the columns:
    /// samples first, then the product's controls in the last wells, each as often as QC needs it.
    /// </summary>
    public static void ExportSampleManifestTemplate(SampleManifestTemplate template, string file)
    {
        var (productType, firstColumn, lastColumn, plateId) = template switch
        {
            SampleManifestTemplate.Target96 => (ProductType.Target96, 1, 12, "Plate1"),
            SampleManifestTemplate.Target48Left => (ProductType.Target48, 1, 6, "Plate1"),
            SampleManifestTemplate.Target48Right => (ProductType.Target48, 7, 12, "Plate1"),
            SampleManifestTemplate.Flex48Left => (ProductType.Flex, 1, 6, "Plate1"),
            SampleManifestTemplate.Flex48Right => (ProductType.Flex, 7, 12, "Plate1"),
            SampleManifestTemplate.FocusPlate1 => (ProductType.Focus, 1, 12, "Plate1"),
            SampleManifestTemplate.FocusPlate2 => (ProductType.Focus, 1, 12, "Plate2"),
            _ => throw new SignatureException($"Unknown sample manifest template {template}")
        };

        var controls = Enumerable.Repeat(SampleType.NegCtrl, QcLimits.MinimumNumberOfNegativeControlReplicates)
            .Concat(productType.AllValidSampleControls().SelectMany(t => Enumerable.Repeat(t, QcLimits.MinimumNumberOfSampleControlReplicates)))
            .Concat(productType.AllValidPlateControls().SelectMany(t => Enumerable.Repeat(t, QcLimits.MinimumNumberOfPlateControlReplicates)))
            .ToList();
        var wells = Enumerable.Range(firstColumn, lastColumn - firstColumn + 1)
            .SelectMany(column => Enumerable.Range(0, WellIndex.Rows).Select(row => new WellIndex(row * WellIndex.Columns + column)))
            .ToList();
        var sampleTypes = Enumerable.Repeat(SampleType.Sample, wells.Count - controls.Count).Concat(controls).ToList();

        using var workbook = new XLWorkbook();
        var worksheet = workbook.Worksheets.Add(template.GetEnumDescription());
        worksheet.Cell(1, 1).Value = "PlateId";
        worksheet.Cell(1, 2).Value = "WellId";
        worksheet.Cell(1, 3).Value = "SampleId";
        worksheet.Cell(1, 4).Value = "SampleType";

        // Sample IDs are numbered per type, e.g. "Sample 1" or "Negative Control 2".
        var replicates = new Dictionary<SampleType, int>();
        for (var i = 0; i < wells.Count; i++)
        {
            var sampleType = sampleTypes[i];
            replicates[sampleType] = replicates.GetValueOrDefault(sampleType) + 1;
            worksheet.Cell(i + 2, 1).Value = plateId;
            worksheet.Cell(i + 2, 2).Value = wells[i].WellId;
            worksheet.Cell(i + 2, 3).Value = $"{sampleType.GetDisplayName()} {replicates[sampleType]}";
            worksheet.Cell(i + 2, 4).Value = sampleType.ToTypeName();
        }

        workbook.SaveAs(file);
    }
}
