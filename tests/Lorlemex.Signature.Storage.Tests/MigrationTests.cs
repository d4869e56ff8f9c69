/*
 * Writes legacy .oaf and .npx files with LegacyFiles into a temporary directory per test and
 * migrates them with ProjectFileSaver against the single Focus panel. It checks the migrated
 * project, its audit history, its plate layouts and datapoints, and then loads the saved project
 * and its plates back. The .npx tests also check curves and raw values per assay slot and manifest
 * annotations, and that a file with more auxiliary plates than plates is refused.
 */
using Lorlemex.Signature.Common;
using static Lorlemex.Signature.Storage.Tests.LegacyFiles;

namespace Lorlemex.Signature.Storage.Tests;

public class MigrationTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own directory. Dispose
    /// removes it recursively.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("migration-tests").FullName;
    /// <summary>
    /// The saver knows only the FOC panel, version 2. This matches WriteOaf's defaults.
    /// </summary>
    private readonly ProjectFileSaver _saver = new(new PanelService(FocusPanel()));

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// The names cover every matching case. "A2" and "A3" match by short name, "OID00" matches by
    /// ID, "unknown" matches nothing, and "x" is expected as index 2, the excluded assay X. OID00
    /// is the only failing datapoint.
    /// </summary>
    private static readonly Datapoint[] Datapoints =
    [
        new("A2", 11.5f, true, [1.5f, 2.5f], [20, 21]),
        new("unknown", 1f, true, [9f, 9f], [9, 9]),
        new("OID00", 10.25f, false, [0.5f, 1.5f], [10, 11]),
        new("x", 13f, true, [3f, 3.5f], [30, 31]),
        new("A3", 14f, true, [5f, 5.5f], [50, 51])
    ];

    /// <summary>
    /// S1 at position 14 and NC at position 1 share the same five datapoints. Sample type IDs 2 and
    /// 3 are expected back as Sample and NegCtrl.
    /// </summary>
    private static readonly Plate Plate96 = new("P1", 0, false, 1, new Sample("S1", 14, 2, Datapoints), new Sample("NC", 1, 3, Datapoints));

    /// <summary>
    /// Eleven texts in the order WriteOaf documents. The matrix is "Serum" and the customer name
    /// "Ann", and the customer email is deliberately invalid.
    /// </summary>
    private static readonly string[] Texts = ["Serum", "internal", "", "Ann", "not-an-email", "", "", "", "", "", ""];

    private string Write(string name, Action<BinaryWriter> write)
    {
        var path = Path.Combine(_dir, name);
        // Disposing the writer when Write returns flushes and closes the file before the saver
        // reads it.
        using var w = new BinaryWriter(File.Create(path));
        write(w);
        return path;
    }

    [Theory]
    [InlineData(4)]
    [InlineData(9)]
    [InlineData(18)]
    public void OafFileMigratesToASavedProject(int fileVersion)
    {
        // The right-side 48 plate reuses the name P1 and has one sample with no datapoints.
        var plate48 = new Plate("P1", 3, true, 5, new Sample("S9", 8, 2));
        // The slash in "Study/1" makes the migrated name Study_1, and an audit line records that
        // the name was migrated.
        var oaf = Write("old.OAF", w => WriteOaf(w, fileVersion, "Study/1", Texts, [Plate96, plate48]));
        var path = Path.Combine(_dir, "Study_1");

        var project = _saver.MigrateProject(oaf, path);

        // The invalid email is removed, so CustomerEmail is null, as the migration audit states.
        Assert.Equal(("Study_1", "Serum", ProductType.Focus, NormalizationMethod.PlateControlNormalized, new Name("Ann"), null),
            (project.Name.Value, project.SampleMatrix?.Value, project.ProductType, project.NormalizationMethod, project.ReportInformation.CustomerName, project.ReportInformation.CustomerEmail));
        var audits = project.History.AuditItems.ToList();
        // Three entries: the legacy one, a second whose reason starts with "***Audit:(*)", and the
        // migration entry.
        Assert.Equal(3, audits.Count);
        // The reason is cut from 1001 to 1000 characters and prefixed with "(*) ". Timestamp, user
        // and user ID come straight from the trailer.
        Assert.Equal(("(*) " + new string('r', 1000), "olduser", "S-1-5-21", new DateTime(2020, 3, 4)), (audits[0].Reason, audits[0].Username, audits[0].UserId, audits[0].Timestamp));
        Assert.StartsWith("***Audit:(*)", audits[1].Reason);
        Assert.Equal(AuditAction.Migration, audits[2].AuditAction);
        Assert.Contains("* Project Name was migrated", audits[2].Reason);
        Assert.Contains("* Customer Information Email was not valid and was removed", audits[2].Reason);

        // Plate names are made unique; wells follow the plate position rule, a right-side 48 plate in columns 7-12.
        Assert.Equal(["P1", "P1_2"], project.PlateLayouts.Select(l => l.PlateId.Value));
        // The expected wells fit a row-by-row count. Position 14 on a 12-column plate is B2 and
        // position 1 is A1. Position 8 on a 6-column right plate is B2, shifted by six columns to
        // B8.
        Assert.Equal([("S1", "B2", SampleType.Sample), ("NC", "A1", SampleType.NegCtrl), ("S9", "B8", SampleType.Sample)],
            project.PlateLayouts.SelectMany(l => l.Wells).Select(w => (w.SampleId.Value, w.WellIndex.WellId, w.SampleType)));
        Assert.Equal(new PanelVersion(2), project.SelectedPanels[new PanelId("PNL-FOC")]);

        // Loading back from disk proves the migration saved the project, not just returned it.
        var loaded = _saver.LoadProject(path);
        Assert.Equal("Study_1", loaded.Name.Value);
        // Each plate is loaded by its key together with the checksum stored for it in the project.
        var plates = loaded.PlateChecksums.Select(c => _saver.LoadPlate(path, c.Key, c.Value)).ToList();
        var plate = plates.Single(p => p.PlateInformation.PlateId.Value == "P1");
        // The 96-well plate has no split, while the right-side 48 plate migrates as a Right split.
        Assert.Equal(("PNL-FOC", PlateSplitType.None, PlateSplitType.Right), (plate.PlateInformation.PanelId.Value, plate.PlateInformation.PlateSplitType,
            plates.Single(p => p.PlateInformation.PlateId.Value == "P1_2").PlateInformation.PlateSplitType));
        // Datapoints are matched to the panel's assays by id or short name and kept in assay order; an unknown assay is dropped.
        Assert.Equal([(0, "OID00", 10.25, QualityResult.Fail), (1, "OID01", 11.5, QualityResult.Pass), (2, "OID02", 13, QualityResult.Pass), (5, "OID05", 14, QualityResult.Pass)],
            plate.Samples[0].DataPoints.Select(d => (d.AssayIndex, d.LorlemexId.Value, d.CtRaw, d.QualityResult)));
    }

    [Fact]
    public void NpxFileMigratesWithItsCurvesRawDataAndManifest()
    {
        var guid = Guid.NewGuid();
        var reportGenerated = new DateTime(2022, 2, 3, 4, 5, 6, DateTimeKind.Utc);
        var npx = Write("old.npx", w =>
        {
            // An .npx is an OAF part followed directly by the auxiliary part in the same file.
            WriteOaf(w, 18, "Study", Texts, [Plate96]);
            WriteAux(w, reportGenerated, Plate96, new AuxPlate(guid, "M1", "LOT7"));
        });
        var path = Path.Combine(_dir, "Study");

        var project = _saver.MigrateProject(npx, path);

        // The report time comes from the head of the auxiliary part.
        Assert.Equal(reportGenerated, project.ReportInformation.AnalysisReportGenerated);
        // The aux plate's Guid becomes the run unit ID under which the plate is stored.
        var runUnitId = new RunUnitId(guid);
        var layout = Assert.Single(project.PlateLayouts);
        Assert.Equal(["Age"], layout.CustomAnnotations);
        // Age is the manifest column written by WriteAux, and its one value, 42, belongs to S1.
        Assert.Equal("42", layout.Wells.Single(w => w.SampleId.Value == "S1").SampleAnnotations["Age"]);

        var plate = _saver.LoadPlate(path, runUnitId, _saver.LoadProject(path).PlateChecksums[runUnitId]);
        // DateTime equality ignores Kind, so the UTC run time written into the file compares equal
        // to this unspecified-kind value.
        Assert.Equal(("CHIP1", "LOT7", true, "Reviewer", new DateTime(2021, 6, 7, 8, 9, 10)),
            (plate.RunMetadata.ChipBarcode, plate.PlateInformation.PanelLotId, plate.PlateQcInformation.QcReviewComplete, plate.PlateQcInformation.QcReviewCompletedBy, plate.RunMetadata.RunDate));

        // Every assay slot of the product (24 for Focus) gets a curve; slots the panel does not use are zeros.
        var curves = _saver.LoadPlateAmpCurves(path, runUnitId, plate.Checksums.AmplificationCurves, project.Id.ToString());
        // S1 sits at B2 because of its position 14.
        var s1 = curves.Samples.Single(s => s.WellIndex == new WellIndex("B2")).Datapoints;
        Assert.Equal(24, s1.Count);
        // Slot 0 holds OID00's curve, slot 1 A2's, slot 2 x's, slots 3 and 4 zeros and slot 5
        // A3's. The curve of "unknown" does not appear.
        Assert.Equal([[0.5f, 1.5f], [1.5f, 2.5f], [3f, 3.5f], [0f, 0f], [0f, 0f], [5f, 5.5f]], s1.Take(6).Select(d => d.CurveValues));
        var raw = _saver.LoadPlateRawProbeFam(path, runUnitId, plate.Checksums.RawProbeFam, project.Id.ToString());
        // Raw values follow the same slot order as the curves, with zeros in the unused slots 3
        // and 4.
        Assert.Equal([[10, 11], [20, 21], [30, 31], [0, 0], [0, 0], [50, 51]], raw.Samples[0].Datapoints.Take(6).Select(d => d.Values));
    }

    [Fact]
    public void NpxFileWithMoreAuxiliaryPlatesThanPlatesIsRejected()
    {
        var npx = Write("old.npx", w =>
        {
            WriteOaf(w, 18, "Study", Texts, [Plate96]);
            // Two aux plates follow an OAF part holding only one plate.
            WriteAux(w, default, Plate96, new AuxPlate(Guid.NewGuid(), "M1", ""), new AuxPlate(Guid.NewGuid(), "M1", ""));
        });
        Assert.Throws<SignatureException>(() => _saver.MigrateProject(npx, Path.Combine(_dir, "Study")));
    }
}
