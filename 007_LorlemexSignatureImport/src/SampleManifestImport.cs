/*
 * Reads a sample manifest from an .xlsx workbook or from one of two CSV dialects and turns it into
 * plate layouts of wells, each with a well position, sample ID, sample type and free-form
 * annotations. ReadManifestFile picks the parser by file extension. The Excel path groups rows by
 * plate ID in ReadExcelManifest. The CSV path reads the first line to choose between a semicolon
 * table holding one plate and a sectioned file whose one or two sample tables are copied into
 * buffers. Both paths end in WellData records that CreateSampleManifest turns into a PlateLayout
 * after rejecting duplicate wells or sample IDs. ReadManifestFile then caps the plate count and
 * validates each layout against the product type.
 */
using System.Text;
using ClosedXML.Excel;
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;
using Lorlemex.Signature.Common;
using Range = System.Range;

namespace Lorlemex.Signature.Import;

public static class SampleManifestImport
{
    /// <summary>
    /// The three accepted values for the second field of a sectioned CSV's first line;
    /// ReadFromBiomarkCsv compares them ignoring case.
    /// </summary>
    private const string SampleFormatVersion1_0 = "BioMark Sample Format V1.0";
    private const string SampleFormatVersion1_1 = "BioMark Sample Format V1.1";
    private const string SampleFormatVersion2_1 = "BioMark Sample Format V2.1";
    /// <summary>
    /// Caps the number of distinct plate IDs in one file, not the number of rows; an Excel sheet
    /// may hold many rows for each plate.
    /// </summary>
    private const int NumberOfAllowedSampleManifestInOneFile = 40;

    /// <summary>
    /// Returns the validated plate layouts and reports through type which parser ran, or None if
    /// the extension matched neither. The path is lowercased before the extension test, so ".XLSX"
    /// and ".Csv" are accepted.
    /// </summary>
    public static IEnumerable<PlateLayout> ReadManifestFile(string file, ProductType productType, out SampleManifestFileType type)
    {
        var manifest = new List<PlateLayout>();
        type = SampleManifestFileType.None;

        if (Path.GetExtension(file.ToLower()) == ".xlsx")
        {
            type = SampleManifestFileType.Xlsx;
            // ToList forces the lazy Excel iterator here, so workbook errors surface inside this
            // call rather than later.
            manifest = ParseExcelManifest(file, productType).ToList();
        }

        if (Path.GetExtension(file.ToLower()) == ".csv")
        {
            manifest = ParseCsvManifest(file, productType, out type).ToList();
        }

        // An empty list lands here whether the extension was unknown or a recognized file produced
        // no plates, and both cases raise the same exception.
        if (manifest == null || !manifest.Any())
            throw new SignatureException("Unrecognized file extension for sample manifest " + Path.GetExtension(file));

        // Distinct IDs are counted, so two layouts sharing one ID count once; with the limit of
        // 40, a file with 41 plate IDs is refused before any layout is validated.
        if (manifest.Select(m => m.PlateId).Distinct().Count() > NumberOfAllowedSampleManifestInOneFile)
            throw new SignatureException($"Cannot import more that {NumberOfAllowedSampleManifestInOneFile} different plate IDs");

        foreach (var plateLayout in manifest)
        {
            // Per-layout rules live in PlateLayout.Validate; they run only after the count check,
            // and the first failing plate throws.
            plateLayout.Validate(productType);
        }

        return manifest;
    }

    /// <summary>
    /// Builds one plate from its well records. wellDatas is enumerated once, right here, so a lazy
    /// source such as CreateWellDatas reads from its reader during this call; that reader must
    /// still be open.
    /// </summary>
    private static PlateLayout CreateSampleManifest(string plateId, IEnumerable<WellData> wellDatas)
    {
        var wells = wellDatas.Select(wellData => new Well
            {
                SampleId = wellData.SampleId,
                SampleType = wellData.SampleType,
                WellIndex = wellData.WellIndex,
                SampleAnnotations = wellData.CustomAnnotation
            })
            .ToList();

        // Both checks run on the whole plate before the plate ID is parsed, so a duplicate well or
        // sample ID is reported even when the plate ID is also bad.
        ValidateWellIds(wells);
        ValidateSampleIds(wells);

        PlateId pId;
        // Argument errors from the PlateId constructor are rethrown as SignatureException, the
        // same type used for other content errors, with the original kept as the inner exception.
        try
        {
            pId = new PlateId(plateId);
        }
        catch (ArgumentException e)
        {
            throw new SignatureException(e.Message, e);
        }

        return new PlateLayout
        {
            PlateId = pId, Wells = wells
        };
    }

    /// <summary>
    /// Only the first line is read to pick the dialect. A line starting with "File Format" means
    /// the sectioned format; anything else, including an empty file, means the semicolon table. The
    /// chosen reader then reopens the file by path while this read-shared stream stays open until
    /// the method returns.
    /// </summary>
    private static IEnumerable<PlateLayout> ParseCsvManifest(string file, ProductType productType, out SampleManifestFileType type)
    {
        using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var streamReader = new StreamReader(fs);

        var header = streamReader.ReadLine() ?? string.Empty;
        if (header.StartsWith("File Format"))
        {
            // BioMark
            type = SampleManifestFileType.CsvBioMark;
            return ReadFromBiomarkCsv(file, productType);
        }
        else
        {
            // Target R
            type = SampleManifestFileType.CsvTargetR;
            return ReadFromTargetRCsv(file, productType);
        }
    }

    /// <summary>
    /// Treats the whole file as one plate whose ID is the file name without extension, so
    /// "run7.csv" gives plate "run7". Columns are split on semicolons, and well IDs pass through
    /// ConvertTargetRWellId before parsing.
    /// </summary>
    private static IEnumerable<PlateLayout> ReadFromTargetRCsv(string file, ProductType productType)
    {
        // The well records are read lazily, but CreateSampleManifest materializes them before this
        // reader is disposed at method exit.
        using var streamReader = new StreamReader(file);
        var wellDatas = CreateWellDatas(streamReader, ";", productType, isTargetR: true);

        var samples = new List<PlateLayout>
        {
            CreateSampleManifest($"{Path.GetFileNameWithoutExtension(file)}", wellDatas)
        };
        return samples;
    }

    /// <summary>
    /// Splits a sectioned CSV into at most two plates. After checking the first line, a small state
    /// machine scans keyword rows ("Sample Plate Name", "Plate Type", "Plate #2", "Well Location")
    /// and copies each sample table into the buffer of the current plate. Each buffer is then
    /// parsed as its own CSV with CreateWellDatas.
    /// </summary>
    private static IEnumerable<PlateLayout> ReadFromBiomarkCsv(string path, ProductType productType)
    {
        using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var streamReader = new StreamReader(fs);
        string plateId1 = "";
        string plateId2 = "";

        var buffer1 = new StringBuilder();
        var buffer2 = new StringBuilder();
        var line = streamReader.ReadLine();
        var separator = ',';

        if (line != null)
        {
            if (!line.StartsWith("File Format"))
            {
                throw new FileLoadException("Unexpected file contents, file format not defined first column first row: ", path);
            }

            // The separator is the character right after "File Format". "File Format,BioMark
            // Sample Format V1.1,..." yields ',' and "File Format;..." yields ';'. That character
            // is then used for every later split and for the CSV parser.
            separator = line["File Format".Length];

            var values = line.Split(separator);

            // At least four fields are required, but only the second one, the format name, is
            // checked.
            if (values == null || values.Length < 4)
            {
                throw new FileLoadException("Unexpected file contents, file format not defined first column first row: ", path);
            }

            var fileformat = values[1];

            if (!string.Equals(fileformat, SampleFormatVersion1_1, StringComparison.CurrentCultureIgnoreCase) && 
                !string.Equals(fileformat, SampleFormatVersion2_1, StringComparison.CurrentCultureIgnoreCase) && 
                !string.Equals(fileformat, SampleFormatVersion1_0, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new FileLoadException("File format must be BioMark Sample Format V1.0, V1.1 or V2.1", path);
            }
        }

        // sampleTable is true while inside a sample table. plateTwo flips once on a "Plate #2" row
        // and then routes every later table row to the second buffer.
        var sampleTable = false;
        var plateTwo = false;
        while ((line = streamReader.ReadLine()) != null)
        {
            // A blank line, or a row with an empty first cell, ends the current table, so the next
            // non-empty row is read as a keyword row again.
            if (string.IsNullOrWhiteSpace(line))
            {
                sampleTable = false;
                continue;
            }

            var values = line.Split(separator);

            if (values[0] == "")
            {
                sampleTable = false;
                continue;
            }


            if (!sampleTable)
            {
                switch (values[0].ToUpper())
                {
                    // The plate name row can carry both plate IDs: "Sample Plate Name,P1,P2" sets
                    // P1 and P2, while a row with only one name sets only the first.
                    case "SAMPLE PLATE NAME":
                        plateId1 = values[1];
                        if (values.Length > 2)
                            plateId2 = values[2];
                        continue;
                    case "PLATE TYPE":
                        // Only SBS96 plates are accepted, compared ignoring case.
                        if (values[1].ToUpper() != "SBS96")
                            throw new FileLoadException("Expecting Plate Type SBS96");
                        continue;
                    // A table header row needs a plate name seen earlier. break, not continue,
                    // falls through so the header line itself is buffered, giving CreateWellDatas
                    // its header record.
                    case "WELL LOCATION":
                        if (string.IsNullOrWhiteSpace(plateId1))
                            throw new FileLoadException("Sample Plate Name not defined", path);
                        break;
                    case "PLATE #2":
                        plateTwo = true;
                        continue;
                    default:
                        continue;
                }

                sampleTable = true;
                if (plateTwo)
                {
                    buffer2.Append($"{line}\n");
                }
                else
                {
                    buffer1.Append($"{line}\n");
                }

                continue;
            }

            // Inside a running table, a repeated header row is dropped so it is not parsed as a
            // well.
            if (values[0].ToUpper() == "WELL LOCATION")
            {
                continue;
            }

            if (plateTwo)
            {
                buffer2.Append($"{line}\n");
            }
            else
            {
                buffer1.Append($"{line}\n");
            }
        }

        // The buffered text is parsed as CSV with the same separator; each line was stored with a
        // "\n" ending. ToList reads all wells now, while the StringReader is alive.
        var wells1 = CreateWellDatas(new StringReader(buffer1.ToString()), separator.ToString(), productType).ToList();

        var plates = new List<PlateLayout>
        {
            CreateSampleManifest($"{plateId1}", wells1)
        };

        // The second plate is built only when a second plate name was given; otherwise rows
        // buffered after "Plate #2" are ignored.
        if (string.IsNullOrWhiteSpace(plateId2)) 
            return plates;

        var wells2 = CreateWellDatas(new StringReader(buffer2.ToString()), separator.ToString(), productType).ToList();
        plates.Add(CreateSampleManifest($"{plateId2}", wells2));

        return plates;
    }

    /// <summary>
    /// Lazily yields one WellData for each data row of a header-led table. Header names match
    /// ignoring case: "well_id"/"well location" give the well index, "sample_id"/"sample name" the
    /// sample ID and "sample_type"/"sample type" the sample type. Every other column is kept as an
    /// annotation under its original header text. Rows are read only as the caller enumerates, so
    /// textReader must stay open until then.
    /// </summary>
    private static IEnumerable<WellData> CreateWellDatas(TextReader textReader, string separator, ProductType productType, bool isTargetR = false)
    {
        using var csv = new CsvReader(textReader, new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = separator,
            HasHeaderRecord = true,
        });

        var firstRow = true;
        while (csv.Read())
        {
            // The first record is the header. ReadHeader stores it in HeaderRecord, so every later
            // row maps its fields by position to those names.
            if (firstRow)
            {
                csv.ReadHeader();
                firstRow = false;
                continue;
            }

            var wellData = new WellData();
            var sampleId = "";
            foreach (var pos in csv.HeaderRecord.Select((header, index) => new
                     {
                         index, header
                     }))
            {
                var columnValue = csv.GetField(pos.index);

                switch (pos.header.ToLower())
                {
                    case "well_id":
                        case "well location":
                        try
                        {
                            // For Target R files the raw cell passes through ConvertTargetRWellId
                            // first. A null result, or an argument error from WellIndex, becomes a
                            // SignatureException.
                            wellData.WellIndex = new WellIndex((isTargetR? columnValue.ConvertTargetRWellId() : columnValue)
                                                               ?? throw new SignatureException("WellId column not found"));
                        }
                        catch (ArgumentException e)
                        {
                            throw new SignatureException(e.Message, e);
                        }

                        break;
                    case "sample_id":
                        case "sample name":
                        sampleId = columnValue;
                        break;
                    case "sample_type":
                        case "sample type":
                        wellData.SampleType = (columnValue ?? throw new SignatureException("SampleType column not found")).ToSampleType(productType);
                        break;
                    default:
                        wellData.CustomAnnotation[pos.header] = columnValue;
                        break;
                }
            }

            // This runs after all columns are read, so column order does not matter. An unnamed
            // control gets a fresh GUID, which keeps several unnamed controls on one plate from
            // failing the duplicate sample ID check.
            if (wellData.SampleType == SampleType.Control && string.IsNullOrWhiteSpace(sampleId))
            {
                sampleId = Guid.NewGuid().ToString();
            }

            try
            {
                wellData.SampleId = new SampleId(sampleId ?? throw new SignatureException("SampleId column not found"));
            }
            catch (ArgumentException e)
            {
                throw new SignatureException(e.Message, e);
            }

            yield return wellData;
        }
    }

    /// <summary>
    /// Iterator: nothing is read until the first enumeration. Then the whole sheet is loaded and
    /// one plate is built for each plate ID.
    /// </summary>
    private static IEnumerable<PlateLayout> ParseExcelManifest(string file, ProductType productType)
    {
        var manifest = ReadExcelManifest(file, productType);

        foreach (var (plateId, wellDatas) in manifest)
        {
            yield return CreateSampleManifest(plateId, wellDatas);
        }
    }

    /// <summary>
    /// Reads the first worksheet. Its first used row is the header, and every non-empty row below
    /// it becomes a WellData grouped under the text of its PlateId cell. Grouping uses the
    /// dictionary's default string comparison, so "P1" and "p1" form two plates.
    /// </summary>
    private static Dictionary<string, List<WellData>> ReadExcelManifest(string file, ProductType productType)
    {
        var manifest = new Dictionary<string, List<WellData>>();

        using var workbook = new XLWorkbook(file);
        var worksheet = workbook.Worksheet(1);

        var firstRow = worksheet.FirstRowUsed();
        var (plateIdColumnIndex,
            wellIdColumnIndex,
            sampleIdColumnIndex,
            sampleTypeColumnIndex,
            annotationIndex) = FindHeaderIndices(firstRow, file);

        // Filtering by RowNumber keeps only the rows below the header row, wherever the header
        // row sits.
        foreach (var samplesRow in worksheet.Rows().Where(r => r.RowNumber() > firstRow.RowNumber()))
        {
            if (samplesRow.IsEmpty(XLCellsUsedOptions.Contents))
                continue;

            // Column numbers come from FindHeaderIndices and are 1-based, as ClosedXML's Cell(int)
            // expects.
            var plateId = samplesRow.Cell(plateIdColumnIndex).GetString()
                          ?? throw new SignatureException("PlateId value not found");

            var sampleType = (samplesRow.Cell(sampleTypeColumnIndex).GetString()
                              ?? throw new SignatureException("SampleType value not found for plate " + plateId))
                .ToSampleType(productType);

            var wellId = samplesRow.Cell(wellIdColumnIndex).GetString()
                         ?? throw new SignatureException("WellId value not found for plate " + plateId);

            var sampleId = samplesRow.Cell(sampleIdColumnIndex).GetString()
                           ?? throw new SignatureException("SampleId value not found for plate " + plateId);

            WellIndex wId;
            SampleId sId;
            try
            {
                wId = new WellIndex(wellId);
                // Same rule as the CSV path: an unnamed control gets a GUID so it does not clash
                // with other unnamed controls. The GUID is set before SampleId is built.
                if (sampleType == SampleType.Control && string.IsNullOrWhiteSpace(sampleId))
                    sampleId = Guid.NewGuid().ToString();

                sId = new SampleId(sampleId);
            }
            catch (ArgumentException e)
            {
                throw new SignatureException(e.Message, e);
            }

            var annotations = ParseAnnotations(samplesRow, annotationIndex);

            // The first row of a plate creates its list. Rows of one plate need not be adjacent,
            // so rows P1, P2, P1 give P1 two wells.
            if (!manifest.ContainsKey(plateId))
                manifest[plateId] = [];

            manifest[plateId].Add(new WellData
            {
                WellIndex = wId, SampleId = sId, SampleType = sampleType, CustomAnnotation = annotations
            });
        }

        return manifest;
    }

    /// <summary>
    /// Scans the header row and returns the 1-based column numbers of PlateId, WellId, SampleId and
    /// SampleType, matched ignoring case. It also returns a map from column number to header text
    /// for every other column. -1 marks a column not yet found, and all missing required headers
    /// are reported together.
    /// </summary>
    private static (int, int, int, int, Dictionary<int, string>) FindHeaderIndices(IXLRow row, string file)
    {
        var plateIdColumnIndex = -1;
        var wellIdColumnIndex = -1;
        var sampleIdColumnIndex = -1;
        var sampleTypeColumnIndex = -1;
        var annotationIndex = new Dictionary<int, string>();
        var headers = new HashSet<string>();

        foreach (var headerCell in row.Cells())
        {
            var headerValue = headerCell.GetString();
            var headerIndex = headerCell.Address.ColumnNumber;

            if (string.IsNullOrWhiteSpace(headerValue))
                continue;

            // Duplicates are found ignoring case, so "SampleId" and "sampleid" in one row throw.
            // Blank header cells are skipped before this check and never counted.
            if (!headers.Add(headerValue.ToLower()))
                throw new SignatureException("File " + file + " contains duplicate header: " + headerValue);

            switch (headerValue.ToLower())
            {
                case "plateid":
                        plateIdColumnIndex = headerIndex;
                        continue;
                    case "wellid":
                        wellIdColumnIndex = headerIndex;
                        continue;
                    case "sampleid":
                        sampleIdColumnIndex = headerIndex;
                        continue;
                    case "sampletype":
                        sampleTypeColumnIndex = headerIndex;
                        continue;
                    default:
                        annotationIndex[headerIndex] = headerValue;
                        break;
            }
        }

        var missingHeaders = new List<string>();
        if (plateIdColumnIndex == -1)
            missingHeaders.Add("PlateId");
        if (wellIdColumnIndex == -1)
            missingHeaders.Add("WellId");
        if (sampleIdColumnIndex == -1)
            missingHeaders.Add("SampleId");
        if (sampleTypeColumnIndex == -1)
            missingHeaders.Add("SampleType");

        if (missingHeaders.Count != 0)
            throw new SignatureException("File " + file + " does not contain required header(s): " + string.Join(", ", missingHeaders));

        return (plateIdColumnIndex, wellIdColumnIndex, sampleIdColumnIndex, sampleTypeColumnIndex, annotationIndex);
    }

    /// <summary>
    /// Only non-blank cells are kept, so a well's annotation map may have fewer keys than the sheet
    /// has annotation columns.
    /// </summary>
    private static Dictionary<string, string> ParseAnnotations(IXLRow row, Dictionary<int, string> annotationIndex)
    {
        var annotations = new Dictionary<string, string>();

        foreach (var (index, name) in annotationIndex)
        {
            var value = row.Cell(index).GetString();
            if (!string.IsNullOrWhiteSpace(value))
            {
                annotations[name] = value;
            }
        }

        return annotations;
    }

    /// <summary>
    /// Throws if any well index occurs more than once in the plate; grouping uses WellIndex's own
    /// equality.
    /// </summary>
    private static void ValidateWellIds(IEnumerable<Well> wells)
    {
        if (wells.GroupBy(w => w.WellIndex).Where(g => g.Count() > 1).Any())
            throw new SignatureException("Sample manifest contains duplicate well IDs");
    }

    /// <summary>
    /// Same check for sample IDs; the GUIDs given to unnamed controls keep those wells distinct.
    /// </summary>
    private static void ValidateSampleIds(IEnumerable<Well> wells)
    {
        if (wells.GroupBy(w => w.SampleId).Where(g => g.Count() > 1).Any())
            throw new SignatureException("Sample manifest contains duplicated sample IDs");
    }
}

/// <summary>
/// Carries one parsed row between the readers and CreateSampleManifest. SampleType defaults to
/// Sample, so a CSV row without a sample type column yields a Sample well. CustomAnnotation starts
/// empty so CreateWellDatas can add keys directly.
/// </summary>
public class WellData
{
    public WellIndex WellIndex { get; set; }
    public SampleId SampleId { get; set; }
    public SampleType SampleType { get; set; } = SampleType.Sample;
    public Dictionary<string, string> CustomAnnotation { get; init; } = new();
}
