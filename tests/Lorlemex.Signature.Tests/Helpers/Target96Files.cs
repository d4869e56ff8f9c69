namespace Lorlemex.Signature.Tests.Helpers;

/// <summary>
/// A Target 96 panel (93 assays and the three internal controls), a run file of a 96.96 chip and a
/// sample manifest of the whole plate (inlet s is well s, row by row).
/// </summary>
public static class Target96Files
{
    public const string PanelId = "P0096";
    public const string PlateId = "PLATE96";

    /// <summary>Assay inlet a (1-based) is panel assay index a-1; 94-96 are Inc Ctrl 1, Ext Ctrl, Det Ctrl.</summary>
    public static string PanelXml() => PanelFiles.Xml(PanelId, "T96TST", "TARGET96", [1],
        Enumerable.Range(1, 93).Select(a => ($"A{a}", $"OID{6000 + a:00000}")).ToArray());

    public static string AssayName(int a) => a switch
    {
        94 => "Inc Ctrl 1",
        95 => "Ext Ctrl",
        96 => "Det Ctrl",
        _ => $"A{a}_OID{6000 + a:00000}"
    };

    /// <summary>Sample types by well: column 12 holds 3 negative controls, 3 interplate controls and 2 sample controls.</summary>
    public static string SampleType(int s) => s % 12 != 0 ? "SAMPLE"
        : (s / 12) switch { <= 3 => "NEGATIVE_CONTROL", <= 6 => "INTERPLATE_CONTROL", _ => "SAMPLE_CONTROL" };

    public static string SampleName(int s) => SampleType(s) == "SAMPLE" ? $"S{s:00}" : $"C{s:00}";

    public static string ManifestCsv() =>
        "File Format,BioMark Sample Format V1.0,,\nSample Plate Name," + PlateId + ",,\nPlate Type,SBS96,,\n\n" +
        "Well Location,Sample Name,Sample Type,Cohort\n" + string.Concat(Enumerable.Range(1, 96).Select(s =>
            $"{(char)('A' + (s - 1) / 12)}{(s - 1) % 12 + 1},{SampleName(s)},{SampleType(s)},A\n"));

    public static string RunCsv(Func<int, int, double> ct, Func<int, int, string>? call = null) =>
        Target48Files.RunTable("Ifc96x96_136x", 96, SampleName, AssayName, ct, call, "RUN96");
}
