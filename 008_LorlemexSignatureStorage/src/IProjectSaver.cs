/*
 * Declares the storage contract for projects and their per-run-unit data. It covers loading,
 * saving and migrating a project, and loading, saving and deleting unused plates, amplification
 * curves and RawProbeFam data. Each per-plate save returns a string, and each per-plate load takes
 * a checksum along with the run unit id.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage;

public interface IProjectSaver
{
    Project LoadProject(string projectPath);
    Project MigrateProject(string oldProjectPath, string projectPath);
    void SaveProject(Project project, string projectPath);
    Plate LoadPlate(string projectPath, RunUnitId runUnitId, string checksum);
    string SavePlate(Plate plate, string projectPath);
    void DeleteUnusedPlates(IEnumerable<RunUnitId> runUnitIds, string projectPath);
    AmpCurvePlate LoadPlateAmpCurves(string projectPath, RunUnitId runUnitId, string checksum, string projectId);
    string SavePlateAmpCurves(AmpCurvePlate ampCurvePlate, string projectId);
    void DeleteUnusedAmpCurves(IEnumerable<RunUnitId> runUnitIds, string projectPath);
    RawProbeFamPlate LoadPlateRawProbeFam(string projectPath, RunUnitId runUnitId, string checksum, string projectId);
    string SavePlateRawProbeFam(RawProbeFamPlate rawProbeFamPlate, string projectId);
    void DeleteUnusedRawProbeFam(IEnumerable<RunUnitId> runUnitIds, string projectPath);
}
