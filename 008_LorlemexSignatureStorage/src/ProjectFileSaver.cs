/*
 * Stores a project and its per-plate data as Protobuf files under a project directory, and guards
 * each file with a SHA-256 checksum. The project file gets a salted hash written to a separate
 * hash file, and loading recomputes that hash before parsing. Plates, amplification curves and raw
 * probe data are hashed while they are written through a CryptoStream. Those hash strings go back
 * to the caller, who must pass them in again on load. Curve and raw data saves go to a temp path
 * keyed by project id, and the Move methods then copy them into project storage. Migration turns
 * legacy .oaf or .npx files into plate files, layouts and a saved project.
 */
using Google.Protobuf;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.Storage.Dto;
using Lorlemex.Signature.Storage.extensions;
using Lorlemex.Signature.Storage.Legacy;
using System.Security.Cryptography;
using DataModel = Lorlemex.Signature.Common.domain.DataModel;

namespace Lorlemex.Signature.Storage;

public class ProjectFileSaver : IProjectSaver
{
    /// <summary>
    /// Used only by migration, to turn a panel short name and version into a panel id and panel.
    /// </summary>
    private readonly IPanelService _panelService;

    public ProjectFileSaver(IPanelService panelService)
    {
        _panelService = panelService;
    }

    public Project LoadProject(string projectPath)
    {
        // The checksum is checked before the file is opened, so a tampered or partly written file
        // fails with SignatureException before parsing starts.
        VerifyProjectChecksum(projectPath);

        using var projectFile = File.Open(FileOperations.ProjectFile(projectPath), FileMode.Open);
        // Only exceptions from parsing are wrapped. Failures while verifying or opening the file
        // propagate unchanged because they happen outside the try. In Google.Protobuf,
        // InvalidProtocolBufferException derives from IOException, so malformed content is wrapped
        // here too.
        try
        {
            var project = Proto.Project.Parser.ParseFrom(projectFile);
            return ProjectConverters.Into(project);
        }
        catch (IOException e)
        {
            throw new SignatureException($"Failed to read project with path {projectPath} from storage", e);
        }
    }

    public Project MigrateProject(string oldProjectPath, string projectPath)
    {
        try
        {
            // The extension match ignores case, so "Run.OAF" and "run.oaf" both migrate. Any other
            // extension, or none, falls through to the unexpected-format exception, which is
            // outside the try and is not rewrapped.
            if (Path.GetExtension(oldProjectPath)
                .Equals(".oaf", StringComparison.CurrentCultureIgnoreCase))
            {
                return MigrateOAFFile(oldProjectPath, projectPath);
            }

            if (Path.GetExtension(oldProjectPath)
                .Equals(".npx", StringComparison.CurrentCultureIgnoreCase))
            {
                return MigrateNPXFile(oldProjectPath, projectPath);
            }
        }
        catch (IOException e)
        {
            throw new SignatureException(e.Message, e);
        }

        throw new SignatureException("Unexpected file format when migrating project " + projectPath);
    }

    public string GenerateProjectChecksum(Project projectDto, List<Plate> plateDtos)
    {
        // The checksum covers the serialized project followed by each plate in list order, so
        // reordering plates changes it. An empty list hashes the project bytes alone. This hash is
        // unsalted, unlike the one SaveProject writes to the hash file.
        using var hasher = SHA256.Create();

        var projectBytes = ProjectConverters.Into(projectDto).ToByteArray();
        hasher.TransformBlock(projectBytes, 0, projectBytes.Length, null, 0);

        foreach (var plateDto in plateDtos)
        {
            var plateBytes = PlateConverters.Into(plateDto).ToByteArray();
            hasher.TransformBlock(plateBytes, 0, plateBytes.Length, null, 0);
        }

        // The Hash property is only filled in after the final block, so this empty call is what
        // completes the computation.
        hasher.TransformFinalBlock([], 0, 0);

        return Convert.ToBase64String(hasher.Hash!);
    }

    public void SaveProject(Project project, string projectPath)
    {
        EnsureProjectPathExists(projectPath);

        var projectProto = ProjectConverters.Into(project);

        var hasher = SHA256.Create();
        using (var projectFile = File.Open(FileOperations.ProjectFile(projectPath), FileMode.Create))
        using (var cryptoStream = new CryptoStream(projectFile, hasher, CryptoStreamMode.Write, true))
        {
            projectProto.WriteTo(cryptoStream);
        }

        // The project file is fully written before the hash file. If the second write never
        // happens, the old hash stays and LoadProject rejects the new file. The string must match
        // what FileOperations.ComputeSaltedSha256Hash produces for the same file.
        var saltedHash = hasher.ToSaltedHashString();
        File.WriteAllText(FileOperations.HashFile(projectPath), saltedHash);
    }

    public Plate LoadPlate(string projectPath, RunUnitId runUnitId, string checksum)
    {
        // The caller supplies the expected checksum, for example the value that migration stores
        // in project.PlateChecksums. It is compared with an unsalted hash of the plate file.
        VerifyPlateChecksum(projectPath, runUnitId, checksum);

        using var plateFile = File.Open(FileOperations.PlatePath(projectPath, runUnitId), FileMode.Open);
        try
        {
            var plate = Proto.Plate.Parser.ParseFrom(plateFile);
            return PlateConverters.Into(plate);
        }
        catch (IOException e)
        {
            throw new SignatureException($"Failed to read plate with path {FileOperations.PlatePath(projectPath, runUnitId)} from storage ", e);
        }
    }

    public string SavePlate(Plate plate, string projectPath)
    {
        EnsurePlatesPathExists(projectPath);

        var plateProto = PlateConverters.Into(plate);

        SHA256 hasher = SHA256.Create();
        // Each plate file is named from the plate's RunUnitId. The returned hash covers exactly
        // the bytes written, so it is the value LoadPlate expects later.
        using (var plateFile = File.Open(FileOperations.PlatePath(projectPath, plate.Id), FileMode.Create))
        using (var cryptoStream = new CryptoStream(plateFile, hasher, CryptoStreamMode.Write, true))
        {
            plateProto.WriteTo(cryptoStream);
        }

        var checksum = hasher.ToHashString();
        return checksum;
    }

    public void DeleteUnusedPlates(IEnumerable<RunUnitId> runUnitIds, string projectPath)
    {
        EnsurePlatesPathExists(projectPath);

        // File names without their extension are matched against RunUnitId.ToString() with
        // ordinal, case-sensitive comparison. Every other file in the plates folder is deleted, so
        // an empty runUnitIds sequence empties the folder.
        var runUnitIdsList = runUnitIds.Select(p => p.ToString()).ToList();
        foreach (var plateFilePath in Directory.GetFiles(FileOperations.PlatesPath(projectPath)))
        {
            if (runUnitIdsList.Contains(Path.GetFileNameWithoutExtension(plateFilePath)))
                continue;

            File.Delete(plateFilePath);
        }
    }

    public AmpCurvePlate LoadPlateAmpCurves(string projectPath,
        RunUnitId runUnitId, string checksum, string projectId)
    {
        // The checksum is verified against the same path that is opened next. A missing file fails
        // in ComputeSha256Hash before any parsing.
        VerifyAmpCurveChecksum(projectPath, runUnitId, checksum, projectId);
        using var plateFile = File.Open(FileOperations.GetAmpCurveCurrentPath(projectPath, runUnitId, projectId), FileMode.Open);
        try
        {
            return Proto.AmplificationCurve.Plate.Parser.ParseFrom(plateFile).Into();
        }
        catch (IOException e)
        {
            throw new SignatureException(
                $"Failed to read amplification curves with path {FileOperations.GetAmpCurveCurrentPath(projectPath, runUnitId, projectId)} from storage ", e);
        }
    }

    public string SavePlateAmpCurves(AmpCurvePlate ampCurvePlate, string projectId)
    {
        // The directory must exist before File.Open with FileMode.Create, which creates the file
        // but not its folder.
        Directory.CreateDirectory(Path.GetDirectoryName(FileOperations.GetAmpCurveTempPath(ampCurvePlate.Id, projectId))!);
        var plateProto = ampCurvePlate.Into();
        var hasher = SHA256.Create();
        using (var plateFile = File.Open(FileOperations.GetAmpCurveTempPath(
            ampCurvePlate.Id,
            projectId), FileMode.Create))
        using (var cryptoStream = new CryptoStream(plateFile, hasher, CryptoStreamMode.Write, true))
        {
            plateProto.WriteTo(cryptoStream);
        }
        // File.Move in MoveAmpCurvesFromTemp does not change file content, so this checksum stays
        // valid after the file moves into project storage.
        var checksum = hasher.ToHashString();
        return checksum;
    }

    public void DeleteUnusedAmpCurves(IEnumerable<RunUnitId> runUnitIds, string projectPath)
    {
        EnsureAmpCurvesPathExists(projectPath);

        var runUnitIdsList = runUnitIds.Select(p => p.ToString()).ToList();
        // Same pruning rule as DeleteUnusedPlates, applied to the amplification curve folder.
        foreach (var plateFilePath in Directory.GetFiles(FileOperations.AmpCurvesPath(projectPath)))
        {
            if (runUnitIdsList.Contains(Path.GetFileNameWithoutExtension(plateFilePath)))
                continue;

            File.Delete(plateFilePath);
        }
    }

    public RawProbeFamPlate LoadPlateRawProbeFam(string projectPath,
        RunUnitId runUnitId, string checksum, string projectId)
    {
        // As with amplification curves, verification and parsing use the same computed path.
        VerifyRawProbeFamChecksum(projectPath, runUnitId, checksum, projectId);
        using var plateFile = File.Open(FileOperations.GetRawProbeFamCurrentPath(projectPath, runUnitId, projectId), FileMode.Open);
        try
        {
            return Proto.RawProbeFam.Plate.Parser.ParseFrom(plateFile).Into();
        }
        catch (IOException e)
        {
            throw new SignatureException(
                $"Failed to read raw data with path {FileOperations.GetRawProbeFamCurrentPath(projectPath, runUnitId, projectId)} from storage ", e);
        }
    }

    public string SavePlateRawProbeFam(RawProbeFamPlate rawProbeFamPlate, string projectId)
    {
        // Written to the temp location keyed by plate id and project id. MoveRawProbeFamFromTemp
        // later places it in the project.
        Directory.CreateDirectory(Path.GetDirectoryName(FileOperations.GetRawProbeFamTempPath(rawProbeFamPlate.Id, projectId))!);
        var plateProto = rawProbeFamPlate.Into();
        var hasher = SHA256.Create();
        using (var plateFile = File.Open(FileOperations.GetRawProbeFamTempPath(
            rawProbeFamPlate.Id, projectId), FileMode.Create))
        using (var cryptoStream = new CryptoStream(plateFile, hasher, CryptoStreamMode.Write, true))
        {
            plateProto.WriteTo(cryptoStream);
        }
        var checksum = hasher.ToHashString();
        return checksum;
    }

    public void MoveAmpCurvesFromTemp(Plate plate, string projectPath, string projectId)
    {
        var ampCurveTempPath = FileOperations.GetAmpCurveTempPath(
            plate.Id, projectId);
        var ampCurveStoragePath = FileOperations.GetAmpCurvePermanentStoragePath(
            projectPath, plate.Id);
        // When nothing was saved to temp for this plate, the method does nothing. Otherwise
        // overwrite: true replaces any existing permanent file.
        if (File.Exists(ampCurveTempPath))
        {
            File.Move(ampCurveTempPath, ampCurveStoragePath, true);
        }
    }

    public void MoveRawProbeFamFromTemp(Plate plate, string projectPath, string projectId)
    {
        var rawProbeFamTempPath = FileOperations.GetRawProbeFamTempPath(
            plate.Id, projectId);
        var rawProbeFamStoragePath = FileOperations.GetRawProbeFamPermanentStoragePath(
            projectPath, plate.Id);
        // Same temp-to-permanent rule as for amplification curves: skipped when absent,
        // overwritten when present.
        if (File.Exists(rawProbeFamTempPath))
        {
            File.Move(rawProbeFamTempPath, rawProbeFamStoragePath,true);
        }
    }

    public void DeleteUnusedRawProbeFam(IEnumerable<RunUnitId> runUnitIds, string projectPath)
    {
        EnsureRawProbeFamPathExists(projectPath);

        var runUnitIdsList = runUnitIds.Select(p => p.ToString()).ToList();
        // Same pruning rule as DeleteUnusedPlates, applied to the raw probe folder.
        foreach (var plateFilePath in Directory.GetFiles(FileOperations.RawProbeFamPath(projectPath)))
        {
            if (runUnitIdsList.Contains(Path.GetFileNameWithoutExtension(plateFilePath)))
                continue;

            File.Delete(plateFilePath);
        }
    }

    /* Migrations */

    private PlateId MigratePlateId(string? plateName, HashSet<PlateId> existingPlateIds)
    {
        // A null, empty or whitespace name becomes "UnknownPlate" before conversion, so every
        // plate gets some id.
        var plateId = (string.IsNullOrWhiteSpace(plateName) ? "UnknownPlate" : plateName).MigratePlateId();
        var newPlateId = plateId;

        // Ensure this plate has a unique id
        var idSuffix = 2;
        // HashSet.Add returns false for an id already taken, and it records the id that finally
        // succeeds. If three plates convert to X, they get X, X_2 and X_3. If X_2 was already used
        // by another plate, the loop moves on to X_3.
        while (!existingPlateIds.Add(newPlateId))
        {
            newPlateId = new PlateId($"{plateId.Value}_{idSuffix}");
            idSuffix++;
        }

        return newPlateId;
    }

    private Project MigrateOAFFile(string oldProjectPath, string projectPath)
    {
        // With no auxiliary data, each plate gets a fresh RunUnitId. No curve or raw data is
        // written, and layouts carry empty annotations.
        var oaf = new OAFFile(oldProjectPath);
        var project = oaf.Into();

        var existingPlateIds = new HashSet<PlateId>();

        foreach (var oafPlate in oaf.Plates)
        {
            var panelVersion = new PanelVersion(oafPlate.PanelVersion);
            var panelId = _panelService.GetPanelId(new PanelShortName(oafPlate.PanelShortName ?? ""), panelVersion);
            var runUnitId = RunUnitId.New();
            var plateId = MigratePlateId(oafPlate.Name!, existingPlateIds);

            var (plateChecksum, plateDto) = MigratePlate(oafPlate, null, runUnitId, plateId, projectPath);
            project.PlateChecksums.Add(runUnitId, plateChecksum);

            var plateManifestDto = MigrateManifest(oafPlate, null, null, plateDto);
            project.PlateLayouts.Add(plateManifestDto);

            // The indexer overwrites, so when several plates share a panel id, the version of the
            // last plate wins.
            project.SelectedPanels[panelId] = panelVersion;
        }

        // Plate files are already written inside the loop. These folders are created even when
        // empty, and the project file is saved last.
        EnsureAmpCurvesPathExists(projectPath);
        EnsureRawProbeFamPathExists(projectPath);
        SaveProject(project, projectPath);

        return project;
    }

    private Project MigrateNPXFile(string oldProjectPath, string projectPath)
    {
        var npx = new NpxFile(oldProjectPath);
        var project = npx.OAFFile.Into();
        // Only the .npx path carries the report generation time from the auxiliary file.
        project.ReportInformation.AnalysisReportGenerated = npx.AuxiliaryFile.ReportGenerationTimeUTC;

        var existingPlateIds = new HashSet<PlateId>();

        // An auxiliary file without plates is migrated exactly like a plain OAF file.
        if (npx.AuxiliaryFile.Plates.Count == 0)
        {
            foreach (var oafPlate in npx.OAFFile.Plates)
            {
                var panelVersion = new PanelVersion(oafPlate.PanelVersion);
                var panelId = _panelService.GetPanelId(new PanelShortName(oafPlate.PanelShortName ?? ""), panelVersion);
                var runUnitId = RunUnitId.New();
                var plateId = MigratePlateId(oafPlate.Name!, existingPlateIds);

                var (plateChecksum, plateDto) = MigratePlate(oafPlate, null, runUnitId, plateId, projectPath);
                project.PlateChecksums.Add(runUnitId, plateChecksum);

                var plateManifestDto = MigrateManifest(oafPlate, null, null, plateDto);
                project.PlateLayouts.Add(plateManifestDto);

                project.SelectedPanels[panelId] = panelVersion;
            }
        }
        else
        {
            // Zip pairs plates by position and stops at the shorter sequence, so a count mismatch
            // would silently drop plates. It is rejected instead.
            if (npx.OAFFile.Plates.Count != npx.AuxiliaryFile.Plates.Count)
            {
                throw new SignatureException("Cannot migrate project where npx file has an inconsistent plate count with itself");
            }

            foreach (var (oafPlate, auxPlate) in npx.OAFFile.Plates.Zip(npx.AuxiliaryFile.Plates))
            {
                var panelVersion = new PanelVersion(oafPlate.PanelVersion);
                var panelId = _panelService.GetPanelId(new PanelShortName(oafPlate.PanelShortName ?? ""), panelVersion);
                // Reuses the auxiliary GUID as the run unit id when one is present. A null entry
                // or GUID gets a new one.
                var runUnitId = new RunUnitId(auxPlate?.GUID ?? Guid.NewGuid());
                var plateId = MigratePlateId(oafPlate.Name!, existingPlateIds);

                var (plateChecksum, plateDto) = MigratePlate(oafPlate, auxPlate, runUnitId, plateId, projectPath);
                project.PlateChecksums.Add(runUnitId, plateChecksum);

                var plateManifestDto = MigrateManifest(oafPlate, auxPlate, npx.AuxiliaryFile, plateDto);
                project.PlateLayouts.Add(plateManifestDto);

                project.SelectedPanels[panelId] = panelVersion;
            }
        }

        EnsureAmpCurvesPathExists(projectPath);
        EnsureRawProbeFamPathExists(projectPath);
        SaveProject(project, projectPath);

        return project;
    }

    private static PlateLayout MigrateManifest(OAFPlate oafPlate, AuxPlate? auxPlate, AuxiliaryFile? auxiliaryFile, Plate plate)
    {
        AuxSamplePlateManifest? samplePlateManifest = null;
        if (auxPlate is not null && auxiliaryFile is not null)
        {
            // Annotations come from the manifest whose PlateID matches the aux plate's manifest
            // name. With no match, all annotation lists stay empty.
            samplePlateManifest = auxiliaryFile.SamplePlateManifests
                .FirstOrDefault(manifest => manifest.PlateID == auxPlate.SamplePlateManifestName);
        }

        var manifest = new PlateLayout
        {
            PlateId = plate.PlateInformation.PlateId,
            CustomAnnotations = samplePlateManifest?.CustomAnnotations ?? []
        };

        foreach (var (sampleId, sample) in oafPlate.Samples)
        {
            // Letters indexed by row - 1. Only rows 1 to 8 are valid, and any other row throws
            // ArgumentOutOfRangeException.
            List<string> column = ["A", "B", "C", "D", "E", "F", "G", "H"];

            var sampleManifestDefinition = samplePlateManifest?.SampleDefinitions.FirstOrDefault(x =>
                x.SampleID == sampleId);

            // PlatePosition is one-based and runs across 12 columns. Position 14 gives col 2, row
            // 2, which is B2.
            var col = (sample.PlatePosition - 1) % 12 + 1;
            var row = (sample.PlatePosition - 1) / 12 + 1;
            // For 48-well plates the row is doubled. Columns 1–6 use the odd row above it, and
            // columns 7–12 keep the even row and shift left by 6. Position 3 gives A3, position 8
            // gives B2, and position 48 gives H6. A right-side target adds 6, so those become A9,
            // B8 and H12.
            if (oafPlate.PlateType == PlateType.WellPlate48)
            {
                row *= 2;
                if ((col - 1) % 12 < 6)
                {
                    row--;
                }
                else
                {
                    col -= 6;
                }
                if (oafPlate.IsRightSideTarget48)
                {
                    col += 6;
                }
            }
            var wellIndex = new WellIndex(($"{column[row - 1]}{col}"));

            manifest.Wells.Add(new Well
            {
                SampleId = plate.Samples.Single(x => x.WellIndex == wellIndex).SampleId,
                SampleType = sample.SampleTypeId.SampleTypeIdToSampleType(),
                WellIndex = wellIndex,
                SampleAnnotations = sampleManifestDefinition?.CustomAnnotations ?? []
            });
        }

        return manifest;
    }

    private (string, Plate) MigratePlate(OAFPlate oafPlate, AuxPlate? auxPlate, RunUnitId runUnitId, PlateId plateId, string projectPath)
    {
        EnsurePlatesPathExists(projectPath);

        var panelVersion = new PanelVersion(oafPlate.PanelVersion);
        var panelId = _panelService.GetPanelId(new PanelShortName(oafPlate.PanelShortName ?? ""), panelVersion);
        // The panel is resolved here as well as in the caller, because conversion and curve fixing
        // need the full panel.
        var panel = _panelService.GetPanel(panelId, panelVersion);

        var plate = oafPlate.Into(panel, plateId);
        auxPlate?.Update(plate);

        // Set after auxPlate.Update so the plate ends up with these ids, whatever the conversion
        // or update assigned.
        plate.Id = runUnitId;
        plate.PlateInformation.PlateId = plateId;

        // Curve and raw data are stored under plate.Id, so they must be written after the id is
        // set. They must also come before the plate is serialized, so their checksums are part of
        // the plate file and its hash.
        if (auxPlate != null)
        {
            plate.Checksums.AmplificationCurves = MigrateAmplificationCurves(panel, plate, auxPlate, projectPath);
            plate.Checksums.RawProbeFam = MigrateRawProbeFam(panel, plate, auxPlate, projectPath);
            // QC review state only exists in auxiliary data. Without it the converted values are
            // kept.
            plate.PlateQcInformation.QcReviewComplete = auxPlate.QCReviewComplete;
            plate.PlateQcInformation.QcReviewCompletedBy = auxPlate.QCReviewCompletedBy ?? "";
        }

        var plateProto = PlateConverters.Into(plate);
        var hasher = SHA256.Create();
        using (var plateFile = File.Open(FileOperations.PlatePath(projectPath, runUnitId), FileMode.Create))
        using (var cryptoStream = new CryptoStream(plateFile, hasher, CryptoStreamMode.Write, true))
        {
            plateProto.WriteTo(cryptoStream);
        }

        // The caller stores this hash in project.PlateChecksums under the same run unit id.
        return (hasher.ToHashString(), plate);
    }

    private static string MigrateAmplificationCurves(DataModel.Panel panel, Plate plate, AuxPlate auxPlate, string projectPath)
    {
        EnsureAmpCurvesPathExists(projectPath);

        var ampCurvePlate = auxPlate.IntoAmpCurvePlate(plate);
        // The returned plate replaces the original, so the written file and its checksum reflect
        // the corrected curves.
        ampCurvePlate = ampCurvePlate.FixIncorrectAmpCurves(panel, plate.Id);

        var plateProto = ampCurvePlate.Into();
        var hasher = SHA256.Create();
        // Migration writes straight to permanent storage and skips the temp step that
        // SavePlateAmpCurves uses.
        using (var plateFile = File.Open(FileOperations.GetAmpCurvePermanentStoragePath(projectPath, plate.Id), FileMode.Create))
        using (var cryptoStream = new CryptoStream(plateFile, hasher, CryptoStreamMode.Write, true))
        {
            plateProto.WriteTo(cryptoStream);
        }

        var checksum = hasher.ToHashString();
        return checksum;
    }

    private static string MigrateRawProbeFam(DataModel.Panel panel, Plate plate, AuxPlate auxPlate, string projectPath)
    {
        EnsureRawProbeFamPathExists(projectPath);

        var rawProbeFam = auxPlate.IntoRawProbeFamPlate(plate);
        // As with curves, the checksum covers the corrected data that is actually written.
        rawProbeFam = rawProbeFam.FixIncorrectRawProbeFam(panel, plate.Id);

        var proto = rawProbeFam.Into();
        var hasher = SHA256.Create();
        using (var file = File.Open(FileOperations.GetRawProbeFamPermanentStoragePath(projectPath, plate.Id), FileMode.Create))
        using (var cryptoStream = new CryptoStream(file, hasher, CryptoStreamMode.Write, true))
        {
            proto.WriteTo(cryptoStream);
        }

        var checksum = hasher.ToHashString();
        return checksum;
    }

    /* Helpers */

    private static void EnsureProjectPathExists(string projectPath)
    {
        // CreateDirectory also creates missing parent folders and does nothing when the folder
        // exists.
        _ = Directory.CreateDirectory(projectPath);
    }

    private static void EnsurePlatesPathExists(string projectPath)
    {
        _ = Directory.CreateDirectory(FileOperations.PlatesPath(projectPath));
    }

    private static void EnsureAmpCurvesPathExists(string projectPath)
    {
        _ = Directory.CreateDirectory(FileOperations.AmpCurvesPath(projectPath));
    }

    private static void EnsureRawProbeFamPathExists(string projectPath)
    {
        _ = Directory.CreateDirectory(FileOperations.RawProbeFamPath(projectPath));
    }

    private static void VerifyProjectChecksum(string projectPath)
    {
        // The hash file must exist; if it is missing, ReadAllText throws. The comparison is an
        // exact, ordinal string match.
        var expectedChecksum = File.ReadAllText(FileOperations.HashFile(projectPath));
        var actualChecksum = FileOperations.ComputeSaltedSha256Hash(FileOperations.ProjectFile(projectPath));
        if (expectedChecksum != actualChecksum)
        {
            throw new SignatureException($"Project file is corrupt and can not be loaded. Expected checksum {expectedChecksum} != actual checksum {actualChecksum}");
        }
    }

    private static void VerifyPlateChecksum(string projectPath, RunUnitId runUnitId, string checksum)
    {
        // Plate files use an unsalted hash, matching what SavePlate and MigratePlate return.
        var actualChecksum = FileOperations.ComputeSha256Hash(FileOperations.PlatePath(projectPath, runUnitId));
        if (checksum != actualChecksum)
        {
            throw new SignatureException($"Plate file is corrupt and can not be loaded. Expected checksum {checksum} != actual checksum {actualChecksum}");
        }
    }

    private static void VerifyAmpCurveChecksum(string projectPath, RunUnitId runUnitId, string checksum, string projectId)
    {
        var actualChecksum = FileOperations.ComputeSha256Hash(FileOperations.GetAmpCurveCurrentPath(projectPath, runUnitId, projectId));
        if (checksum != actualChecksum)
        {
            throw new SignatureException($"Amplification curve file is corrupt and can not be loaded. Expected checksum {checksum} != actual checksum {actualChecksum}");
        }
    }

    private static void VerifyRawProbeFamChecksum(string projectPath, RunUnitId runUnitId, string checksum, string projectId)
    {
        var actualChecksum = FileOperations.ComputeSha256Hash(FileOperations.GetRawProbeFamCurrentPath(projectPath, runUnitId, projectId));
        if (checksum != actualChecksum)
        {
            throw new SignatureException($"Raw data file is corrupt and can not be loaded. Expected checksum {checksum} != actual checksum {actualChecksum}");
        }
    }
}
