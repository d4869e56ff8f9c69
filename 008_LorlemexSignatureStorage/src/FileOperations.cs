using System.Security.Cryptography;
using System.Text;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Storage;

/// <summary>
/// Where the files of a project folder live, and the hash text stored for them. A project folder
/// holds project.osp, checksum.txt and the folders plates, amplification_curves and raw_probe_fam,
/// each with one "&lt;RunUnitId&gt;.pb" file per plate. Curve and raw files of a plate not yet saved
/// wait in a temp folder per project id.
/// </summary>
public static class FileOperations
{
    private const string DataFileExtension = ".pb";

    /// <summary>
    /// Mixed into the project hash only, so that checksum.txt is not a plain SHA-256 of project.osp.
    /// </summary>
    private const string ProjectHashSalt = "Lorlemex.Signature.Project";

    public static string ProjectFile(string projectPath) => Path.Combine(projectPath, "project.osp");

    public static string HashFile(string projectPath) => Path.Combine(projectPath, "checksum.txt");

    public static string PlatesPath(string projectPath) => Path.Combine(projectPath, "plates");

    public static string PlatePath(string projectPath, RunUnitId runUnitId) =>
        Path.Combine(PlatesPath(projectPath), runUnitId + DataFileExtension);

    public static string AmpCurvesPath(string projectPath) => Path.Combine(projectPath, "amplification_curves");

    public static string RawProbeFamPath(string projectPath) => Path.Combine(projectPath, "raw_probe_fam");

    public static string GetAmpCurvePermanentStoragePath(string projectPath, RunUnitId runUnitId) =>
        Path.Combine(AmpCurvesPath(projectPath), runUnitId + DataFileExtension);

    public static string GetRawProbeFamPermanentStoragePath(string projectPath, RunUnitId runUnitId) =>
        Path.Combine(RawProbeFamPath(projectPath), runUnitId + DataFileExtension);

    public static string GetAmpCurveTempPath(RunUnitId runUnitId, string projectId) =>
        Path.Combine(TempPath(projectId), "amplification_curves", runUnitId + DataFileExtension);

    public static string GetRawProbeFamTempPath(RunUnitId runUnitId, string projectId) =>
        Path.Combine(TempPath(projectId), "raw_probe_fam", runUnitId + DataFileExtension);

    /// <summary>
    /// The temp file while one waits there (the plate is not saved yet), else the file in the
    /// project folder.
    /// </summary>
    public static string GetAmpCurveCurrentPath(string projectPath, RunUnitId runUnitId, string projectId)
    {
        var tempPath = GetAmpCurveTempPath(runUnitId, projectId);
        return File.Exists(tempPath) ? tempPath : GetAmpCurvePermanentStoragePath(projectPath, runUnitId);
    }

    public static string GetRawProbeFamCurrentPath(string projectPath, RunUnitId runUnitId, string projectId)
    {
        var tempPath = GetRawProbeFamTempPath(runUnitId, projectId);
        return File.Exists(tempPath) ? tempPath : GetRawProbeFamPermanentStoragePath(projectPath, runUnitId);
    }

    /// <summary>
    /// The same text as <see cref="ToHashString"/> gives for a hasher that wrote this file.
    /// </summary>
    public static string ComputeSha256Hash(string filePath)
    {
        using var file = File.OpenRead(filePath);
        return Convert.ToBase64String(SHA256.HashData(file));
    }

    /// <summary>
    /// The same text as <see cref="ToSaltedHashString"/> gives for a hasher that wrote this file.
    /// </summary>
    public static string ComputeSaltedSha256Hash(string filePath)
    {
        using var file = File.OpenRead(filePath);
        return Salted(SHA256.HashData(file));
    }

    /// <summary>
    /// Base64 of the hash; the hasher must be finished (its stream closed).
    /// </summary>
    public static string ToHashString(this SHA256 hasher) => Convert.ToBase64String(hasher.Hash!);

    public static string ToSaltedHashString(this SHA256 hasher) => Salted(hasher.Hash!);

    /// <summary>
    /// Base64 of SHA-256(UTF-8 salt followed by the file hash).
    /// </summary>
    private static string Salted(byte[] hash) =>
        Convert.ToBase64String(SHA256.HashData([.. Encoding.UTF8.GetBytes(ProjectHashSalt), .. hash]));

    private static string TempPath(string projectId) => Path.Combine(Path.GetTempPath(), "NPX-Signature", projectId);
}
