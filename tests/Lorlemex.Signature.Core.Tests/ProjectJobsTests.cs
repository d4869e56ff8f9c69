using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.Core.Calculations;
using Lorlemex.Signature.Core.Export;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Export;
using Lorlemex.Signature.Import;
using Lorlemex.Signature.Storage.Tests;
using Lorlemex.Signature.Tests.Helpers;
using Microsoft.Extensions.Logging.Abstractions;
using PanelService = Lorlemex.Signature.Core.Services.PanelService;

namespace Lorlemex.Signature.Core.Tests;

/// <summary>
/// The library jobs as the desktop joins them: a panel imported into the repository, a project with
/// a run and a manifest, normalization, save and load, exports and migration.
/// </summary>
public class ProjectJobsTests
{
    private static readonly LorlemexId A1 = new("OID05001"), A7 = new("OID05007");

    /// <summary>
    /// Every Ct is 20 + a/100 and the Extension Control's 15, so the calibrators' dCt is 5 + a/100.
    /// Sample S01 is 2 cycles lower on every assay: NPX = 1 - (3 - 5) = 3. S02's Extension Control
    /// failed in the instrument, and assay A7 failed on two of the three calibrators.
    /// </summary>
    private static double Ct(int s, int a) => a == 47 ? 15 : 20 + a / 100.0 - (s == 1 && a <= 45 ? 2 : 0);

    private static string Call(int s, int a) => (s == 2 && a == 47) || (a == 7 && s is 24 or 30) ? "Fail" : "Pass";

    internal static PanelService ImportedPanels()
    {
        var folder = Path.GetDirectoryName(PanelFiles.WriteTemp("panel.xml", Target48Files.PanelXml([1, 2])))!;
        IPanelDtoRepository repository = new PanelDtoRepository(false);
        repository.ImportPanelData(AcceptedFileTypes.GetAcceptedFiles(folder), NullLogger.Instance);
        return new PanelService(repository);
    }

    internal static Project CreateNormalizedProject(PanelService panelService, params string[] runNames)
    {
        var project = (Project)ProjectFactory.CreateProject("", panelService, ProductType.Target48, new ProjectName("Study"));
        var panelId = new PanelId(Target48Files.PanelId);
        project.UpdateSelectedPanel(panelId, new PanelVersion(1));
        var plateIds = project.ImportSampleManifest(Target48Files.WriteTemp("manifest.csv", Target48Files.ManifestCsv())).ToList();
        var transaction = Guid.NewGuid();
        foreach (var runName in runNames.DefaultIfEmpty("RUN1"))
        {
            var run = new RunImport().Import(Target48Files.WriteTemp("run.csv", Target48Files.RunCsv(Ct, Call, runName)), ProductType.Target48, CustomMappingAction.None);
            project.CreatePlates(run, [project.GetSelectedPanel(panelId)], plateIds, transaction);
        }
        project.CommitPlates(transaction);
        Normalizations.NormalizeProject(project);
        return project;
    }

    private static DataPoint Dp(Plate plate, string sampleId, LorlemexId assay) =>
        plate.Samples.Single(s => s.SampleId.Value == sampleId).DataPointForAssay(assay);

    [Fact]
    public void RunAndManifestGiveNpxAndQc()
    {
        var plate = CreateNormalizedProject(ImportedPanels()).Plates.Single();

        Assert.Equal((new PlateId(Target48Files.PlateId), PlateSplitType.Left, 48), (plate.PlateId, plate.PlateSplitType, plate.Samples.Count));
        Assert.Equal(3, Dp(plate, "S01", A1).NpxValue, 6);
        Assert.Equal(1, Dp(plate, "S03", A1).NpxValue, 6);
        var failedSample = plate.Samples.Single(s => s.SampleId.Value == "S02");
        Assert.True(failedSample.Failed && failedSample.SampleQcFail.HasFlag(SampleQcFail.QcSampleExtNa));
        Assert.True(double.IsNaN(Dp(plate, "S02", A1).NpxValue));
        Assert.True(plate.QcResult.AssayQcFail[A7].HasFlag(AssayQcFail.QcAssayValidRepPcA));
        Assert.True(double.IsNaN(Dp(plate, "S01", A7).NpxValue));
        Assert.Equal(AssayQcFail.Pass, plate.QcResult.AssayQcFail[A1]);
    }

    [Fact]
    public void RunsCreatedUnderOneTransactionAreCommittedTogether()
    {
        var project = CreateNormalizedProject(ImportedPanels(), "RUN1", "RUN2");

        Assert.Equal(["RUN1", "RUN2"], project.Plates.Select(p => p.RunName));
    }

    [Fact]
    public void SavedProjectLoadsBackWithManualQcAndHistory()
    {
        var panelService = ImportedPanels();
        var project = CreateNormalizedProject(panelService);
        var plate = project.Plates.Single();
        var state = plate.GetManualQcState()!;
        state.FailSample(plate.Samples.Single(s => s.SampleId.Value == "S03").WellIndex, "pipetting error");
        plate.UpdateManualQcState(state);
        project.Comment = new Notes("checked");
        var folder = Path.Combine(Directory.CreateTempSubdirectory("projects").FullName, "Study");

        project.Save(folder);
        var loaded = (Project)ProjectFactory.LoadProject(folder, panelService);
        Normalizations.NormalizeProject(loaded);

        Assert.False(loaded.IsModified);
        var loadedPlate = loaded.Plates.Single();
        Assert.Equal(3, Dp(loadedPlate, "S01", A1).NpxValue, 6);
        Assert.True(loadedPlate.Samples.Single(s => s.SampleId.Value == "S03").SampleQcFail.HasFlag(SampleQcFail.QcSampleManualFail));
        Assert.Equal(project.GetAuditItems().Select(a => (a.AuditAction, a.AuditReason)), loaded.GetAuditItems().Select(a => (a.AuditAction, a.AuditReason)));
        Assert.Contains(loaded.GetAuditItems(), a => a.AuditAction == AuditAction.InternalNotesChanged);
        Assert.Equal(project.PlateLayouts.Single().Wells.Select(w => (w.WellIndex, w.SampleId, w.SampleType)),
            loadedPlate.Samples.Select(s => (s.WellIndex, s.SampleId, s.Type)));

        loaded.Comment = new Notes("changed");
        Assert.True(loaded.IsModified);
        Assert.Throws<SignatureException>(() => ExportUtils.ExportFromDesktop(loaded, Path.GetTempFileName(), CsvFormat.StandardRelQ, "1.0"));
    }

    [Fact]
    public void ExportsWriteCsvFormatsAndThePdfReport()
    {
        var panelService = ImportedPanels();
        var project = CreateNormalizedProject(panelService);
        project.Save(Path.Combine(Directory.CreateTempSubdirectory("projects").FullName, "Study"));

        foreach (var format in new[] { CsvFormat.StandardRelQ, CsvFormat.ExtendedRelQ, CsvFormat.Internal })
        {
            var path = Path.GetTempFileName();
            ExportUtils.ExportFromDesktop(project, path, format, "1.0");
            project.Save();
            var lines = File.ReadAllLines(path);
            Assert.Contains("SampleID", lines[0].Split(';'));
            Assert.Contains(lines, l => l.Contains(";S01;"));
        }

        var pdf = Path.Combine(Directory.CreateTempSubdirectory("report").FullName, "report.pdf");
        ExportUtils.ExportAnalysisReportFromDesktop(project, pdf, "1.0", Path.GetTempPath());
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
        Assert.Contains(project.GetAuditItems(), a => a.AuditAction == AuditAction.ExportAnalysisReport);
    }

    [Fact]
    public void LegacyOafProjectMigratesIntoANewFolder()
    {
        var panelService = ImportedPanels();
        var samples = new[] { ("S01", 1, 2), ("NC1", 6, 3) }.Select(x => new LegacyFiles.Sample(x.Item1, x.Item2, x.Item3,
            Enumerable.Range(1, 48).Select(a => new LegacyFiles.Datapoint(a > 45 ? Target48Files.AssayName(a) : $"A{a}", 20 + a / 100f, true, [], [])).ToArray())).ToArray();
        var oaf = Path.Combine(Directory.CreateTempSubdirectory("legacy").FullName, "old.oaf");
        using (var w = new BinaryWriter(File.Create(oaf)))
            LegacyFiles.WriteOaf(w, 18, "Old study", Enumerable.Repeat("", 11).ToArray(), [new LegacyFiles.Plate("P1", 3, false, 6, samples)], "T48TST", 1, 2);
        var folder = Path.Combine(Directory.CreateTempSubdirectory("projects").FullName, "Old study");

        var project = (Project)ProjectFactory.MigrateProject(oaf, folder, panelService);
        Normalizations.NormalizeProject(project);

        Assert.True(File.Exists(Path.Combine(folder, "project.osp")));
        Assert.Equal((ProductType.Target48, "Old study"), (project.ProductType, project.Name.Value));
        var plate = project.Plates.Single();
        Assert.Equal(["A1", "A6"], plate.Samples.Select(s => s.WellIndex.WellId));
        Assert.Equal(20.01, Dp(plate, "S01", A1).CtRaw, 5);
        Assert.Contains(project.GetAuditItems(), a => a.AuditAction == AuditAction.Migration);
    }
}
