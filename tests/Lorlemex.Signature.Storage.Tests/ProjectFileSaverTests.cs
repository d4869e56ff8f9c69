/*
 * Round-trip and integrity tests for the project storage layer: a project, one plate and the
 * plate's amplification-curve and raw probe data are saved into a temp folder, loaded back and
 * compared field by field. Curve and raw data are saved first into a temp area keyed by the
 * project id, and the checksums returned go into the plate. The plate's checksum goes into the
 * project before the project is saved, so each load call is given the checksum recorded one level
 * up. Tampering tests then alter the checksum file, the project file and a plate file, and a
 * reflection test checks the generated message types.
 */
using System.Reflection;
using System.Security.Cryptography;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Storage;
using Dto = Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage.Tests;

public class ProjectFileSaverTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own _dir, and Dispose
    /// removes it recursively afterwards.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("storage-tests").FullName;
    private readonly ProjectFileSaver _saver = new(null!);

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Fills every plate section with distinct values, so the round-trip test can tell a dropped or
    /// swapped field from a default.
    /// </summary>
    private static Dto.Plate NewPlate(RunUnitId id)
    {
        var plate = new Dto.Plate
        {
            Id = id,
            PlateInformation = new Dto.PlateInformation
            {
                PanelId = new PanelId("PNL1"), PlateId = new PlateId("Plate 1"), PanelLotId = "LOT1",
                RerunOf = new RerunOf("Plate 0"), PlateSplitType = PlateSplitType.Right, FluidigmFile = "run.csv"
            },
            PlateQcInformation = new Dto.PlateQcInformation { UserExcluded = true, UserExcludedReason = "spill", QcReviewComplete = true, QcReviewCompletedBy = "Rev" },
            RunMetadata = new Dto.RunMetadata { RunDate = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), ChipBarcode = "1681", RunName = "R1", InstrumentName = "BX", User = "op" },
            ManualQcState = new ManualQcState(),
            IfcType = IfcType.Ifc96x96_136x,
            HasAllDatapoints = DataStatus.Partial,
            Samples =
            [
                new Dto.Sample
                {
                    SampleId = new SampleId("S1"), SampleType = SampleType.Sample, WellIndex = new WellIndex("B3"), IfcInlet = new IfcInlet(5),
                    DataPoints =
                    [
                        new Dto.Datapoint { AssayIndex = 3, LorlemexId = new LorlemexId("OID00003"), CtRaw = 12.345, QualityResult = QualityResult.Flag },
                        new Dto.Datapoint { AssayIndex = 4, LorlemexId = new LorlemexId("OID0000000"), CtRaw = 999, QualityResult = QualityResult.Fail }
                    ]
                }
            ]
        };
        // Manual QC marks are added through ManualQcState's methods after construction, and the
        // round-trip test reads them back through Assays, IsSampleWarned and
        // GetDataPointFailedReason.
        plate.ManualQcState.FailAssay(new LorlemexId("OID00003"), "assay");
        plate.ManualQcState.WarnSample(new WellIndex("B3"), "sample");
        plate.ManualQcState.FailDataPoint(new WellIndex("B3"), new LorlemexId("OID00003"), "datapoint");
        return plate;
    }

    /// <summary>
    /// Builds a project whose report, history, layout and panel selection are all set; Reviewer is
    /// left unset so the load can be checked to give null.
    /// </summary>
    private static Dto.Project NewProject(ProjectId id)
    {
        var project = new Dto.Project
        {
            Id = id, Name = new ProjectName("Study"), Version = 3, SampleMatrix = new SampleMatrix("Plasma"),
            ProductType = ProductType.Target96, NormalizationMethod = NormalizationMethod.IntensityNormalized,
            ReportInformation = new Dto.ReportInformation
            {
                CustomerName = new Name("Ann"), CustomerEmail = new Email("ann@lab.org"), Comment = new Notes("line 1\nline 2"),
                AnalysisReportGenerated = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc)
            },
            History = new Dto.History
            {
                AuditItems =
                [
                    new Dto.AuditItem
                    {
                        Timestamp = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), UserId = "u1", Username = "Ann", Reason = "created",
                        SoftwareVersion = "1.0", AuditAction = AuditAction.CreateProject, PanelDataArchiveFileNames = ["panels.zip"]
                    }
                ]
            }
        };
        // Plate layouts and selected panels are added after the initializer, through the
        // collections the project already holds.
        project.PlateLayouts.Add(new PlateLayout
        {
            PlateId = new PlateId("Plate 1"), CustomAnnotations = ["Age"],
            Wells = [new Well { SampleId = new SampleId("S1"), SampleType = SampleType.Sample, WellIndex = new WellIndex("B3"), SampleAnnotations = { ["Age"] = "42" } }]
        });
        project.SelectedPanels[new PanelId("PNL1")] = new PanelVersion(2);
        return project;
    }

    /// <summary>
    /// Saves in the order the checksums require (side data, then plate, then project), prunes and
    /// moves files, then checks the folder contents and every loaded field.
    /// </summary>
    [Fact]
    public void SavedProjectWithPlateCurvesAndRawDataLoadsBackEqual()
    {
        var path = Path.Combine(_dir, "Study");
        var projectId = ProjectId.New();
        var runUnitId = RunUnitId.New();
        var plate = NewPlate(runUnitId);
        var project = NewProject(projectId);

        // Curves and raw data wait in temp until the plate is saved, and load from there meanwhile.
        var curves = new Dto.AmpCurvePlate { Id = runUnitId, Samples = [new() { WellIndex = new WellIndex("B3"), Datapoints = [new() { AssayIndex = new AssayIndex(3), CurveValues = [0.1f, -2.5f, 1e-7f] }] }] };
        var raw = new Dto.RawProbeFamPlate { Id = runUnitId, Samples = [new() { WellIndex = new WellIndex("B3"), Datapoints = [new() { AssayIndex = new AssayIndex(3), Values = [7, -1, 123456] }] }] };
        // Each save call returns the checksum of what it wrote; storing it in plate.Checksums lets
        // it be written with the plate and passed back to the matching load.
        plate.Checksums.AmplificationCurves = _saver.SavePlateAmpCurves(curves, projectId.ToString());
        plate.Checksums.RawProbeFam = _saver.SavePlateRawProbeFam(raw, projectId.ToString());
        Assert.Equal([0.1f, -2.5f, 1e-7f], _saver.LoadPlateAmpCurves(path, runUnitId, plate.Checksums.AmplificationCurves, projectId.ToString()).Samples[0].Datapoints[0].CurveValues);

        // SavePlate's checksum must be in PlateChecksums before SaveProject runs, since LoadPlate
        // is later given the checksum read back from the project.
        project.PlateChecksums[runUnitId] = _saver.SavePlate(plate, path);
        _saver.SaveProject(project, path);
        // This file belongs to no listed plate; the file list checked below shows that
        // DeleteUnusedPlates removes it and keeps only the plate whose id is passed.
        File.WriteAllText(Path.Combine(path, "plates", "stale.pb"), "");
        _saver.DeleteUnusedPlates([runUnitId], path);
        _saver.DeleteUnusedAmpCurves([runUnitId], path);
        _saver.DeleteUnusedRawProbeFam([runUnitId], path);
        // Moving happens after the plate is saved; afterwards the curves and raw data sit under
        // amplification_curves and raw_probe_fam in the project folder.
        _saver.MoveAmpCurvesFromTemp(plate, path, projectId.ToString());
        _saver.MoveRawProbeFamFromTemp(plate, path, projectId.ToString());

        // Paths are made relative and use forward slashes so the expected list holds on any
        // platform, and Order sorts them to match it.
        var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(path, f).Replace('\\', '/')).Order();
        Assert.Equal(new[] { $"amplification_curves/{runUnitId}.pb", "checksum.txt", $"plates/{runUnitId}.pb", "project.osp", $"raw_probe_fam/{runUnitId}.pb" }, files);
        // project.osp parses directly as a Proto.Project message, so the project file is the
        // serialized protobuf itself.
        Assert.Equal("Study", Proto.Project.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(path, "project.osp"))).Name);

        var loaded = _saver.LoadProject(path);
        Assert.Equal((projectId, 3, "Study", "Plasma", ProductType.Target96, NormalizationMethod.IntensityNormalized),
            (loaded.Id, loaded.Version, loaded.Name.Value, loaded.SampleMatrix?.Value, loaded.ProductType, loaded.NormalizationMethod));
        // DateTime equality compares ticks only, so the expected value of unspecified kind matches
        // whatever Kind the loaded value has; Reviewer was never set and must load as null.
        Assert.Equal((new Name("Ann"), new Email("ann@lab.org"), new Notes("line 1\nline 2"), null, new DateTime(2024, 1, 2, 3, 4, 5)),
            (loaded.ReportInformation.CustomerName, loaded.ReportInformation.CustomerEmail, loaded.ReportInformation.Comment, loaded.ReportInformation.Reviewer, loaded.ReportInformation.AnalysisReportGenerated));
        var audit = Assert.Single(loaded.History.AuditItems);
        Assert.Equal(("u1", "Ann", "created", "1.0", AuditAction.CreateProject, "panels.zip", new DateTime(2024, 1, 1)),
            (audit.UserId, audit.Username, audit.Reason, audit.SoftwareVersion, audit.AuditAction, audit.PanelDataArchiveFileNames.Single(), audit.Timestamp));
        var layout = Assert.Single(loaded.PlateLayouts);
        var well = Assert.Single(layout.Wells);
        Assert.Equal(("Plate 1", "Age", "S1", SampleType.Sample, new WellIndex("B3"), "42"),
            (layout.PlateId.Value, layout.CustomAnnotations.Single(), well.SampleId.Value, well.SampleType, well.WellIndex, well.SampleAnnotations["Age"]));
        Assert.Equal(new PanelVersion(2), loaded.SelectedPanels[new PanelId("PNL1")]);

        var loadedPlate = _saver.LoadPlate(path, runUnitId, loaded.PlateChecksums[runUnitId]);
        var info = loadedPlate.PlateInformation;
        Assert.Equal((runUnitId, "PNL1", "Plate 1", "LOT1", "Plate 0", PlateSplitType.Right, "run.csv", IfcType.Ifc96x96_136x, DataStatus.Partial),
            (loadedPlate.Id, info.PanelId.Value, info.PlateId.Value, info.PanelLotId, info.RerunOf.Value, info.PlateSplitType, info.FluidigmFile, loadedPlate.IfcType, loadedPlate.HasAllDatapoints));
        var qc = loadedPlate.PlateQcInformation;
        Assert.Equal((true, "spill", true, "Rev"), (qc.UserExcluded, qc.UserExcludedReason, qc.QcReviewComplete, qc.QcReviewCompletedBy));
        Assert.Equal((new DateTime(2024, 5, 6, 7, 8, 9), "1681", "BX", "op"), (loadedPlate.RunMetadata.RunDate, loadedPlate.RunMetadata.ChipBarcode, loadedPlate.RunMetadata.InstrumentName, loadedPlate.RunMetadata.User));
        var sample = Assert.Single(loadedPlate.Samples);
        // IfcInletChipOrder was not set in NewPlate, so it must load as null rather than as a
        // default.
        Assert.Equal(("S1", new WellIndex("B3"), new IfcInlet(5), null), (sample.SampleId.Value, sample.WellIndex, sample.IfcInlet, sample.IfcInletChipOrder));
        // The second data point, with CtRaw 999 and a Fail result, must come back unchanged beside
        // the flagged one.
        Assert.Equal(new[] { (3, "OID00003", 12.345, QualityResult.Flag), (4, "OID0000000", 999, QualityResult.Fail) },
            sample.DataPoints.Select(d => (d.AssayIndex, d.LorlemexId.Value, d.CtRaw, d.QualityResult)));
        var manual = loadedPlate.ManualQcState;
        Assert.Equal((ManualQcFlag.Fail, "assay"), (manual.Assays[new LorlemexId("OID00003")].Flag, manual.Assays[new LorlemexId("OID00003")].Reason));
        Assert.True(manual.IsSampleWarned(new WellIndex("B3")));
        Assert.Equal("datapoint", manual.GetDataPointFailedReason(new WellIndex("B3"), new LorlemexId("OID00003")));

        // This load reads from the project folder after the move, using the checksum that came
        // back inside the loaded plate.
        var loadedCurves = _saver.LoadPlateAmpCurves(path, runUnitId, loadedPlate.Checksums.AmplificationCurves, projectId.ToString());
        Assert.Equal([0.1f, -2.5f, 1e-7f], loadedCurves.Samples.Single().Datapoints.Single().CurveValues);
        var loadedRaw = _saver.LoadPlateRawProbeFam(path, runUnitId, loadedPlate.Checksums.RawProbeFam, projectId.ToString());
        Assert.Equal((new WellIndex("B3"), 3), (loadedRaw.Samples[0].WellIndex, loadedRaw.Samples[0].Datapoints[0].AssayIndex.Value));
        Assert.Equal([7, -1, 123456], loadedRaw.Samples[0].Datapoints[0].Values);
        // The temp area keyed by the project id lies outside _dir, so Dispose would not remove it.
        Directory.Delete(Path.Combine(Path.GetTempPath(), "NPX-Signature", projectId.ToString()), true);
    }

    /// <summary>
    /// Each of three edits must make loading throw a SignatureException whose message contains
    /// "corrupt".
    /// </summary>
    [Fact]
    public void TamperedProjectOrPlateFileIsNotLoaded()
    {
        var path = Path.Combine(_dir, "Study");
        var runUnitId = RunUnitId.New();
        var project = NewProject(ProjectId.New());
        project.PlateChecksums[runUnitId] = _saver.SavePlate(NewPlate(runUnitId), path);
        _saver.SaveProject(project, path);
        var projectFile = Path.Combine(path, "project.osp");

        // The stored hash is salted: a plain SHA-256 of the file does not pass.
        var saltedHash = File.ReadAllText(Path.Combine(path, "checksum.txt"));
        // A well-formed Base64 SHA-256 of the unchanged file is still refused.
        File.WriteAllText(Path.Combine(path, "checksum.txt"), Convert.ToBase64String(SHA256.HashData(File.ReadAllBytes(projectFile))));
        Assert.Contains("corrupt", Assert.Throws<SignatureException>(() => _saver.LoadProject(path)).Message);

        // With the salted hash restored, flipping the lowest bit of the last byte shows that the
        // hash covers the whole file content.
        File.WriteAllText(Path.Combine(path, "checksum.txt"), saltedHash);
        var bytes = File.ReadAllBytes(projectFile);
        bytes[^1] ^= 1;
        File.WriteAllBytes(projectFile, bytes);
        Assert.Contains("corrupt", Assert.Throws<SignatureException>(() => _saver.LoadProject(path)).Message);

        var plateFile = Path.Combine(path, "plates", $"{runUnitId}.pb");
        // Appending one character to the plate file is enough for LoadPlate to refuse it against
        // the checksum that SavePlate returned.
        File.AppendAllText(plateFile, "x");
        Assert.Contains("corrupt", Assert.Throws<SignatureException>(() => _saver.LoadPlate(path, runUnitId, project.PlateChecksums[runUnitId])).Message);
    }

    [Fact]
    public void EveryMessageDescriptorResolvesToItsOwnMessage()
    {
        // Finds every type in the storage assembly that implements IMessage; the count of 22 is
        // fixed, so adding or removing a message type means changing this number.
        var messageTypes = typeof(ProjectFileSaver).Assembly.GetTypes().Where(t => typeof(IMessage).IsAssignableFrom(t)).ToList();
        Assert.Equal(22, messageTypes.Count);
        foreach (var type in messageTypes)
        {
            // Generated messages expose a public static Descriptor property; because of the
            // null-forgiving operators, a type without one fails with an exception rather than an
            // assertion.
            var descriptor = (MessageDescriptor)type.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static)!.GetValue(null)!;
            // The descriptor must point back to this CLR type and carry the same name.
            Assert.Equal((type, type.Name), (descriptor.ClrType, descriptor.Name));
            // The fields bind to the properties of this type (the JSON form reads every one of them).
            Assert.StartsWith("{", ((IMessage)Activator.CreateInstance(type)!).ToString());
        }
    }
}
