/*
 * Generates synthetic run files in the fixed-line layout RunImport reads and imports them as plain
 * CSV, zip or encrypted .csvx. It checks run metadata, the cut of the chip into run units, and
 * each sample's Ct values, quality calls, raw probe values and amplification curves. Ct, Call, Raw
 * and Amp are pure functions of the 1-based sample and assay inlets. Every imported value can
 * therefore be checked against the chamber it must have come from. Layouts fixes where each table
 * starts per chip type, and RunFileText pads with blank lines to reach those starts.
 */
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Import.Tests;

public class RunImportTests
{
    /// <summary>
    /// Encrypt derives its key from this text. The .csvx test succeeds only if the importer
    /// decrypts with the same text.
    /// </summary>
    private const string Password = "RUN_DATAFILE_PASSWORD_PLACEHOLDER";
    /// <summary>
    /// Every raw and amplification row carries this many cycle values.
    /// </summary>
    private const int Cycles = 10;

    // Samples x assays and the 1-based start lines of the data, raw probe FAM and amplification tables.
    private static readonly Dictionary<IfcType, (int Samples, int Assays, int Data, int Raw, int Amp)> Layouts = new()
    {
        [IfcType.Ifc96x96_136x] = (96, 96, 13, 18456, 46113),
        [IfcType.Ifc48x48_113x] = (48, 48, 13, 4632, 11553),
        [IfcType.Ifc48x48cs_124x] = (48, 48, 13, 4632, 11553),
        [IfcType.Ifc192x24_169x] = (192, 24, 13, 9240, 23073),
    };

    // What the generated file holds for the chamber of 1-based sample inlet s and assay inlet a.
    private static double Ct(int s, int a) => s + a / 1000.0;
    /// <summary>
    /// Calls cycle through the first five QualityResult values by (s + a) mod 5. For example, s = 7
    /// and a = 48 give 55 mod 5 = 0.
    /// </summary>
    private static QualityResult Call(int s, int a) => (QualityResult)((s + a) % 5);
    /// <summary>
    /// Values are unique per chamber and cycle. Cycle c runs 1 to 10 and a stays below 100, so a *
    /// 10 + c never reaches 1000. For example, s = 2, a = 3 gives 2031 to 2040.
    /// </summary>
    private static IEnumerable<int> Raw(int s, int a) => Enumerable.Range(1, Cycles).Select(c => s * 1000 + a * 10 + c);
    /// <summary>
    /// For example, s = 1, a = 2 at cycle 1 gives 1 + 0.02 + 0.25 = 1.27. Floats are written with
    /// default formatting, which round-trips to the same float.
    /// </summary>
    private static IEnumerable<float> Amp(int s, int a) => Enumerable.Range(1, Cycles).Select(c => s + a / 100f + c / 4f);

    /// <summary>Writes a run file in the layout RunImport reads: 12 header lines, then the three tables at their fixed lines.</summary>
    private static string RunFileText(IfcType ifcType, char d = ',')
    {
        var (samples, assays, _, rawStart, ampStart) = Layouts[ifcType];
        // A comma separator uses invariant formatting. Any other separator uses sv-SE, whose
        // decimal separator is a comma, so the ';' files carry decimal commas.
        var culture = d == ',' ? CultureInfo.InvariantCulture : new CultureInfo("sv-SE");
        // Chambers run sample-major: every assay of sample 1, then every assay of sample 2, and so
        // on.
        var chambers = (from s in Enumerable.Range(1, samples) from a in Enumerable.Range(1, assays) select (s, a)).ToList();
        // Five key-value lines, six blank lines and the column header make the 12 header lines.
        var lines = new List<string>
        {
            $"RunName{d}RUN1", $"ChipBarcode{d}1362012345", $"InstrumentId{d}BMK-M-10001", $"RunDate{d}2024-05-14 13:45:00", $"IfcType{d}{ifcType}",
            "", "", "", "", "", "",
            string.Join(d, "Chamber ID", "Sample Name", "Sample Type", "Sample rConc", "Assay Name", "Assay Type", "Ct Value", "Ct Quality", "Ct Call", "Ct Threshold"),
        };
        // The assay name encodes the assay inlet twice. For a = 48 it is "P48_OID05048": the
        // number between 'P' and '_' is parsed back in the first theory, and the OID part becomes
        // the assay identifier. Ct uses three decimals.
        lines.AddRange(chambers.Select(c => string.Join(d, $"S{c.s:00}-A{c.a:00}", $"Sample {c.s}", "Unknown", "1", $"P{c.a}_OID{5000 + c.a:00000}", "Test",
            Ct(c.s, c.a).ToString("F3", culture), "0.9", Call(c.s, c.a), "0.05")));
        // Pads so that the raw table begins at 1-based line rawStart. For 96x96, 12 + 9216 = 9228
        // lines exist, and 18455 - 9228 = 9227 blanks follow. A layout whose start is too small
        // makes Repeat throw on a negative count.
        lines.AddRange(Enumerable.Repeat("", rawStart - 1 - lines.Count));
        // Raw values are integers, so they need no culture.
        lines.AddRange(chambers.Select(c => $"S{c.s:00}-A{c.a:00}{d}" + string.Join(d, Raw(c.s, c.a))));
        lines.AddRange(Enumerable.Repeat("", ampStart - 1 - lines.Count));
        lines.AddRange(chambers.Select(c => $"S{c.s:00}-A{c.a:00}{d}" + string.Join(d, Amp(c.s, c.a).Select(v => v.ToString(culture)))));
        // Lines end in LF only, with a trailing newline after the last table row.
        return string.Join("\n", lines) + "\n";
    }

    /// <summary>
    /// Each call makes a fresh temporary subdirectory, so tests can reuse names such as run1.csv
    /// without clashing.
    /// </summary>
    private static string TempPath(string fileName) => Path.Combine(Directory.CreateTempSubdirectory("runs").FullName, fileName);

    /// <summary>
    /// Every mapping in config/ifcmappings.json: the chip is cut into run units whose samples carry the
    /// Ct values, calls and curves of their inlets, keyed as RunDtoConverter looks them up.
    /// </summary>
    [Theory]
    [InlineData(ProductType.Target96, IfcType.Ifc96x96_136x, CustomMappingAction.None, new[] { PlateSplitType.None }, 96, 96)]
    [InlineData(ProductType.Target48, IfcType.Ifc96x96_136x, CustomMappingAction.None, new[] { PlateSplitType.Left, PlateSplitType.Right }, 48, 48)]
    [InlineData(ProductType.Target48, IfcType.Ifc96x96_136x, CustomMappingAction.NoSplit, new[] { PlateSplitType.None }, 96, 48)]
    [InlineData(ProductType.Flex, IfcType.Ifc48x48_113x, CustomMappingAction.SwapAdat1And2, new[] { PlateSplitType.Left }, 48, 48)]
    [InlineData(ProductType.Target48, IfcType.Ifc48x48cs_124x, CustomMappingAction.None, new[] { PlateSplitType.Left }, 48, 48)]
    [InlineData(ProductType.Focus, IfcType.Ifc192x24_169x, CustomMappingAction.None, new[] { PlateSplitType.None, PlateSplitType.None }, 96, 24)]
    public void ImportsRunTableIntoRunUnits(ProductType productType, IfcType ifcType, CustomMappingAction action, PlateSplitType[] units, int samples, int assays)
    {
        // Only the file name is expected back in RunFile, not the temporary directory.
        var path = TempPath("run1.csv");
        File.WriteAllText(path, RunFileText(ifcType));

        var run = new RunImport().Import(path, productType, action);

        // The run date is parsed from its text line into a DateTime with the given fields.
        Assert.Equal(("run1.csv", "1362012345", "BMK-M-10001", new DateTime(2024, 5, 14, 13, 45, 0), ifcType),
            (run.RunFile, run.ChipBarcode, run.InstrumentId, run.RunDate, run.IfcType));
        Assert.Equal(units, run.RunUnits.Select(u => u.PlateSplitType));
        // A single unit keeps the run name, and two units get the suffixes _1 and _2.
        Assert.Equal(units.Length == 1 ? ["RUN1"] : new[] { "RUN1_1", "RUN1_2" }, run.RunUnits.Select(u => u.Name));
        // Every chip inlet feeds one sample of one run unit.
        Assert.Equal(units.Length * samples, run.RunUnits.SelectMany(u => u.Samples.Values).Select(s => s.IfcInlet).Distinct().Count());
        foreach (var unit in run.RunUnits)
        {
            Assert.Equal((samples, assays), (unit.Samples.Count, unit.AssayAnnotations.Count));
            // Maps each assay index to its inlet by parsing the annotation. "P48_OID05048" gives
            // 48.
            var assayInlets = unit.AssayAnnotations.ToDictionary(x => x.Key, x => int.Parse(x.Value[1..x.Value.IndexOf('_')]));
            Assert.Equal(assayInlets.Values.Select(a => $"OID{5000 + a:00000}").ToHashSet(), unit.GetAssayIdentifiers());
            foreach (var (sampleIndex, sample) in unit.Samples)
            {
                // IfcInlet is nullable and wraps an int. The test expects it to equal the 1-based
                // sample inlet written into the file.
                var s = sample.IfcInlet!.Value.Value;
                // The dictionary key must equal the sample's well converted into the unit's split.
                Assert.Equal(sampleIndex, sample.WellIndex.Into(unit.PlateSplitType));
                Assert.Equal($"Sample {s}", sample.Annotation);
                // Ct values are compared as a sequence, so they must also come back in the unit's
                // assay order.
                Assert.Equal(assayInlets.Select(x => (x.Key, (double?)Ct(s, x.Value))), sample.CtValues.Select(x => (x.Key, x.Value)));
                Assert.Equal(assayInlets.Select(x => (x.Key, Call(s, x.Value))), sample.QualityResults.Select(x => (x.Key, x.Value)));
                // Curves are looked up by well index and assay index. This shows that the raw and
                // amplification tables line up with the data table per chamber.
                Assert.All(assayInlets, x => Assert.Equal(Raw(s, x.Value), unit.RawProbeFamSamples[sample.WellIndex].Assays[x.Key].Values));
                Assert.All(assayInlets, x => Assert.Equal(Amp(s, x.Value), unit.AmpCurveSamples[sample.WellIndex].Assays[x.Key].Values));
            }
        }
    }

    /// <summary>The same table zipped (here with ';' and decimal commas) or encrypted imports alike.</summary>
    [Theory]
    [InlineData(".zip")]
    [InlineData(".csvx")]
    public void ImportsZippedAndEncryptedRunFiles(string extension)
    {
        // The zip holds the table as run1.csv, written with ';' and decimal commas. The .csvx file
        // holds the comma form, encrypted.
        var path = TempPath("run1" + extension);
        if (extension == ".zip")
        {
            // The writer is disposed before the archive at the end of this block, so the entry is
            // flushed and the zip is complete before Import opens it.
            using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
            using var writer = new StreamWriter(archive.CreateEntry("run1.csv").Open());
            writer.Write(RunFileText(IfcType.Ifc48x48_113x, ';'));
        }
        else
            File.WriteAllBytes(path, Encrypt(RunFileText(IfcType.Ifc48x48_113x)));

        var run = new RunImport().Import(path, ProductType.Target48, CustomMappingAction.None);

        // A zip reports the name of its inner entry, while a .csvx keeps its own file name.
        Assert.Equal(extension == ".zip" ? "run1.csv" : "run1.csvx", run.RunFile);
        // On this 48x48 chip, sample index 6 is well B1 and is fed by inlet 7.
        var sample = run.RunUnits.Single().Samples[new SampleIndex(6)];
        Assert.Equal((new WellIndex("B1"), 7), (sample.WellIndex, sample.IfcInlet!.Value.Value));
        // Assay index 47 is assay inlet 48, so the expected Ct is 7.048. In the zip this value
        // passed through "7,048" with a decimal comma.
        Assert.Equal(Ct(7, 48), sample.CtValues[new AssayIndex(47)]);
    }

    [Fact]
    public void RefusesFilesItCannotRead()
    {
        // The same readable table is saved under three extensions, so each refusal below is caused
        // by the extension or by the product, not by the content.
        var text = TempPath("run1.txt");
        File.WriteAllText(text, RunFileText(IfcType.Ifc48x48_113x));
        var notEncrypted = Path.ChangeExtension(text, ".csvx");
        File.Copy(text, notEncrypted);
        var csv = Path.ChangeExtension(text, ".csv");
        File.Copy(text, csv);

        // An unknown extension is refused, and so is a .csvx that holds plain text instead of
        // encrypted data.
        Assert.Throws<SignatureException>(() => new RunImport().Import(text, ProductType.Target48, CustomMappingAction.None));
        Assert.Throws<SignatureException>(() => new RunImport().Import(notEncrypted, ProductType.Target48, CustomMappingAction.None));
        // A 48.48 chip is no Focus chip.
        Assert.Throws<SignatureException>(() => new RunImport().Import(csv, ProductType.Focus, CustomMappingAction.None));
    }

    private static byte[] Encrypt(string text)
    {
        // Thirty-two random bytes serve as the PBKDF2 salt and are stored in front of the
        // ciphertext.
        var header = RandomNumberGenerator.GetBytes(32);
        // PBKDF2 with SHA-1 and 50000 iterations yields 48 bytes. The first 32 are the AES-256 key
        // and the last 16 the CBC IV.
        var derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(Password), header, 50000, HashAlgorithmName.SHA1, 48);
        using var aes = Aes.Create();
        aes.Key = derived[..32];
        // The file is the salt followed by the CBC ciphertext with PKCS7 padding.
        return [.. header, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(text), derived[32..48], PaddingMode.PKCS7)];
    }
}
