/*
 * Turns one run data file into a Run. It reads the lines according to the extension, collects the
 * header keys, and has TableFormat read the data, raw probe and curve tables. The product's sample
 * and assay mappings then split the chip into run units, re-keying values from 0-based chip
 * positions to SampleIndex, AssayIndex and WellIndex.
 */
using System.Globalization;
using System.IO.Compression;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Import;

/// <summary>
/// Reads a run data file in the table format: header lines of "Key,Value" (RunName, ChipBarcode,
/// InstrumentId, RunDate, IfcType) before line 13, then the tables at the lines TableFormat fixes
/// for the IFC type. A .csv or .q100 file is the text itself, a .zip holds it as its first file,
/// and a .csvx is it encrypted.
/// </summary>
public class RunImport : IRunImport
{
    /// <summary>
    /// Passed to Cryptography.DecryptFile for .csvx files only.
    /// </summary>
    private const string RunDataFilePassword = "RUN_DATAFILE_PASSWORD_PLACEHOLDER";
    // The data table starts on line 13 for every IFC type, so the header is the 12 lines before it.
    private const int HeaderLineCount = 12;

    public Run Import(string path, ProductType productType, CustomMappingAction mappingAction)
    {
        // RunFile is the name kept for the run: the file name, or for a .zip the name of the entry
        // that was read.
        var (runFile, lines) = ReadLines(path);
        // The delimiter is the first ',', ';' or tab of the first header line.
        var delimiter = lines.FirstOrDefault("").FirstOrDefault(c => c is ',' or ';' or '\t');
        // Keys match case-insensitively, so "ifctype" finds IfcType; TryAdd keeps the first line
        // for a key and ignores later duplicates.
        var header = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Lines among the first 12 that split into fewer than two fields, such as blank lines, are
        // skipped; any fields after the second are ignored.
        foreach (var values in lines.Take(HeaderLineCount).Select(l => l.Split(delimiter)).Where(v => v.Length > 1))
        {
            header.TryAdd(values[0].Trim(), values[1].Trim());
        }

        string HeaderValue(string key) => header.TryGetValue(key, out var value)
            ? value
            : throw new SignatureException($"The run data file {Path.GetFileName(path)} has no {key} line.");

        // The IFC type is parsed ignoring case, and it chooses which lines TableFormat reads and
        // which mappings apply.
        if (!Enum.TryParse<IfcType>(HeaderValue("IfcType"), true, out var ifcType))
            throw new SignatureException($"Unknown IFC type {HeaderValue("IfcType")} in run data file {Path.GetFileName(path)}.");

        // RunDate is read with the invariant culture; a time with no zone is taken as UTC and kept
        // in UTC, so the host's time zone does not shift it.
        var run = new Run
        {
            RunFile = runFile,
            ChipBarcode = HeaderValue("ChipBarcode"),
            InstrumentId = HeaderValue("InstrumentId"),
            RunDate = DateTime.Parse(HeaderValue("RunDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
            ProductType = productType,
            IfcType = ifcType
        };
        var runName = HeaderValue("RunName");

        var (ctValues, qualityResults) = TableFormat.ReadDataTable(lines, delimiter, ifcType);
        var rawProbeFam = TableFormat.ReadRawProbeFamTable(lines, delimiter, ifcType);
        var ampCurves = TableFormat.ReadAmpCurveTable(lines, delimiter, ifcType);

        // The mappings give one entry per run unit, in the same order for samples and assays. An
        // inlet is the 1-based sample or assay number of the chamber IDs in the file.
        var sampleMappings = IfcMappings.SampleMapping(productType, ifcType, mappingAction);
        var assayMappings = IfcMappings.AssayMapping(productType, ifcType, mappingAction);
        // Zip pairs the nth sample mapping with the nth assay mapping and stops at the shorter
        // list; Index gives the 0-based unit number.
        foreach (var (unitNumber, (sampleMapping, assayMapping)) in sampleMappings.Zip(assayMappings).Index())
        {
            // A single run unit keeps the run name; with several, each gets a 1-based suffix, e.g.
            // run "R7" with two units gives "R7_1" and "R7_2".
            var runUnit = new RunUnit
            {
                Name = sampleMappings.Count == 1 ? runName : $"{runName}_{unitNumber + 1}",
                PlateSplitType = sampleMapping.PlateSplitType
            };

            foreach (var (assayIndex, assay) in assayMapping.AssayIfcMappings)
            {
                // Inlets are 1-based, so inlet 3 reads annotation index 2.
                runUnit.AssayAnnotations[assayIndex] = ctValues.AssayAnnotations[assay.IfcInlet.Value - 1];
            }

            foreach (var (sampleIndex, sampleIfcMapping) in sampleMapping.SampleIfcMappings)
            {
                var chipSample = sampleIfcMapping.IfcInlet.Value - 1;
                var sample = new Sample
                {
                    WellIndex = sampleIfcMapping.WellIndex,
                    Annotation = ctValues.SampleAnnotations[chipSample],
                    IfcInlet = sampleIfcMapping.IfcInlet,
                    IfcInletChipOrder = sampleIfcMapping.IfcInletChipOrder
                };
                var ampCurveSample = new AmpCurveSample();
                var rawProbeFamSample = new RawProbeFamSample();

                foreach (var (assayIndex, assay) in assayMapping.AssayIfcMappings)
                {
                    var chipAssay = assay.IfcInlet.Value - 1;
                    // Ct values and quality calls are copied per mapped assay, so chip assays
                    // outside this unit's mapping are left out of the sample.
                    sample.CtValues[assayIndex] = ctValues.Samples[chipSample].CtValues[chipAssay];
                    sample.QualityResults[assayIndex] = qualityResults.Samples[chipSample].QualityResults[chipAssay];
                    // Each curve gets a new list filled with the table's values rather than
                    // sharing the table's own list.
                    ampCurveSample.Assays[assayIndex] = new AmpCurveAssay();
                    ampCurveSample.Assays[assayIndex].Values.AddRange(ampCurves.Samples[chipSample].Assays[chipAssay].Values);
                    rawProbeFamSample.Assays[assayIndex] = new RawProbeFamAssay();
                    rawProbeFamSample.Assays[assayIndex].Values.AddRange(rawProbeFam.Samples[chipSample].Assays[chipAssay].Values);
                }

                // Samples are keyed by the unit's SampleIndex, but curve and raw data by the
                // sample's WellIndex.
                runUnit.Samples[sampleIndex] = sample;
                runUnit.AmpCurveSamples[sample.WellIndex] = ampCurveSample;
                runUnit.RawProbeFamSamples[sample.WellIndex] = rawProbeFamSample;
            }

            run.RunUnits.Add(runUnit);
        }

        return run;
    }

    private static (string RunFile, List<string> Lines) ReadLines(string path)
    {
        var extension = Path.GetExtension(path).ToLowerInvariant();
        switch (extension)
        {
            case ".csv":
            case ".q100":
                return (Path.GetFileName(path), File.ReadAllLines(path).ToList());
            case ".zip":
            {
                using var archive = ZipFile.OpenRead(path);
                // Entries with an empty Name are folder entries, so the first entry that is a file
                // is read.
                var entry = archive.Entries.FirstOrDefault(e => e.Name != "")
                            ?? throw new SignatureException($"The run data file {Path.GetFileName(path)} holds no file.");
                using var reader = new StreamReader(entry.Open());
                return (entry.Name, ReadLines(reader));
            }
            case ".csvx":
            {
                using var input = File.OpenRead(path);
                using var output = new MemoryStream();
                if (!Cryptography.DecryptFile(input, output, RunDataFilePassword))
                    throw new SignatureException($"The run data file {Path.GetFileName(path)} could not be decrypted.");
                using var reader = new StreamReader(output);
                return (Path.GetFileName(path), ReadLines(reader));
            }
            default:
                throw new SignatureException($"Unsupported run data file type {extension}.");
        }
    }

    private static List<string> ReadLines(TextReader reader)
    {
        var lines = new List<string>();
        // ReadLine gives null at the end of the text, which ends the loop; empty lines are kept,
        // so line positions stay aligned with the fixed positions TableFormat reads.
        while (reader.ReadLine() is { } line)
        {
            lines.Add(line);
        }

        return lines;
    }
}
