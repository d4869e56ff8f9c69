using System.Globalization;

namespace Lorlemex.Signature.Tests.Helpers;

/// <summary>
/// A Target 48 panel (45 assays and the three internal controls), a run file of a 48.48 chip in the
/// table layout the run import reads, and a BioMark sample manifest of the left plate half.
/// </summary>
public static class Target48Files
{
    public const string PanelId = "P0048";
    public const string PlateId = "PLATE1";
    public const int Assays = 48;

    /// <summary>Assay inlet a (1-based) is panel assay index a-1; 46-48 are Inc Ctrl 1, Ext Ctrl, Det Ctrl.</summary>
    public static string PanelXml(int[]? versions = null) => PanelFiles.Xml(PanelId, "T48TST", "TARGET48", versions ?? [1],
        Enumerable.Range(1, 45).Select(a => ($"A{a}", $"OID{5000 + a:00000}")).ToArray());

    public static string AssayName(int a) => a switch
    {
        46 => "Inc Ctrl 1",
        47 => "Ext Ctrl",
        48 => "Det Ctrl",
        _ => $"A{a}_OID{5000 + a:00000}"
    };

    /// <summary>The left-half well of sample inlet s (1-based): A1..A6, B1..B6, ...</summary>
    public static string WellId(int s) => $"{(char)('A' + (s - 1) / 6)}{(s - 1) % 6 + 1}";

    /// <summary>Sample types by well: column 6 holds 3 negative controls, 3 calibrators and 2 sample controls.</summary>
    public static string SampleType(int s) => (s - 1) % 6 != 5 ? "SAMPLE"
        : ((s - 1) / 6) switch { < 3 => "NEGATIVE_CONTROL", < 6 => "CALIBRATOR", _ => "SAMPLE_CONTROL" };

    public static string SampleName(int s) => SampleType(s) == "SAMPLE" ? $"S{s:00}" : $"C{s:00}";

    public static string ManifestCsv() =>
        "File Format,BioMark Sample Format V1.0,,\nSample Plate Name," + PlateId + ",,\nPlate Type,SBS96,,\n\n" +
        "Well Location,Sample Name,Sample Type,Cohort\n" +
        string.Concat(Enumerable.Range(1, 48).Select(s => $"{WellId(s)},{SampleName(s)},{SampleType(s)},A\n"));

    /// <summary>A run file: ct(s, a) and call(s, a) give each chamber's Ct value and instrument call.</summary>
    public static string RunCsv(Func<int, int, double> ct, Func<int, int, string>? call = null, string runName = "RUN1") =>
        RunTable("Ifc48x48_113x", Assays, SampleName, AssayName, ct, call, runName);

    /// <summary>A run file of a square chip (size samples by size assays) of the given IFC type.</summary>
    public static string RunTable(string ifcType, int size, Func<int, string> sampleName, Func<int, string> assayName,
        Func<int, int, double> ct, Func<int, int, string>? call, string runName)
    {
        call ??= (_, _) => "Pass";
        var chambers = (from s in Enumerable.Range(1, size) from a in Enumerable.Range(1, size) select (s, a)).ToList();
        var lines = new List<string>
        {
            $"RunName,{runName}", "ChipBarcode,1362012345", "InstrumentId,BMK-M-10001", "RunDate,2024-05-14 13:45:00",
            $"IfcType,{ifcType}", "", "", "", "", "", "",
            "Chamber ID,Sample Name,Sample Type,Sample rConc,Assay Name,Assay Type,Ct Value,Ct Quality,Ct Call,Ct Threshold"
        };
        lines.AddRange(chambers.Select(c => string.Join(",", $"S{c.s:00}-A{c.a:00}", sampleName(c.s), "Unknown", "1",
            assayName(c.a), "Test", ct(c.s, c.a).ToString("F3", CultureInfo.InvariantCulture), "0.9", call(c.s, c.a), "0.05")));
        return string.Join("\n", lines) + "\n";
    }

    public static string WriteTemp(string fileName, string text)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("t48").FullName, fileName);
        File.WriteAllText(path, text);
        return path;
    }
}
