using System;
using System.Collections.Generic;
using System.IO;

namespace Lorlemex.Signature.Desktop.Common;

public static class FileExtensions
{
    /// <summary>
    /// Extensions are matched with the default case-sensitive comparer, so ".NPX" does not count.
    /// </summary>
    private static readonly HashSet<string> MigrationExtensions = [ ".npx", ".oaf" ];

    /// <summary>
    /// Checks that a singular file path has a migration extension (.npx, or .oaf)
    /// </summary>
    /// <param name="filePath">the path to examine</param>
    /// <returns>true if the path has a migration extension</returns>
    public static bool HasMigrationExtension(this string filePath)
    {
        // Path.GetExtension keeps the leading dot, which is why the set entries include it.
        return MigrationExtensions.Contains(Path.GetExtension(filePath));
    }

    /// <summary>
    /// A project is valid if the folder meets the following criteria:
    /// -contains a project.osp file
    /// -contains a checksum.txt file
    /// -contains a raw_probe_fam directory
    /// -contains a plates directory
    /// -contains an amplification_curves directory
    /// </summary>
    /// <param name="filePath">the path of a file inside the folder to examine</param>
    public static bool IsValidProjectFolder(this string filePath)
    {
        // Get the folder containing our potential project
        var directory =
            Path.GetDirectoryName(filePath) ?? throw new ArgumentException($"Could not get directory of {filePath}.");

        // All five entries must be present; the checks stop at the first one that is missing.
        return Directory.Exists(directory)
               && File.Exists(Path.Combine(directory, "project.osp"))
               && File.Exists(Path.Combine(directory, "checksum.txt"))
               && Directory.Exists(Path.Combine(directory, "raw_probe_fam"))
               && Directory.Exists(Path.Combine(directory, "plates"))
               && Directory.Exists(Path.Combine(directory, "amplification_curves"));
    }

    /// <summary>
    /// Builds the project folder from the given project file path.
    /// Expects the project file to meet the criteria in <see cref="IsValidProjectFolder"/>
    /// </summary>
    /// <param name="projectFile">the path to the "project.osp" file to get the project folder from</param>
    /// <returns>The project folder path</returns>
    /// <exception cref="ArgumentException">thrown if the project folder is invalid</exception>
    public static string GetProjectFolder(this string projectFile)
    {
        // Any file inside a valid folder passes, not just project.osp, because only its directory
        // is examined.
        if (!IsValidProjectFolder(projectFile))
        {
            throw new ArgumentException("Invalid Project!");
        }
        
        // Not null here, since IsValidProjectFolder would already have thrown for a path without a
        // directory.
        return Path.GetDirectoryName(projectFile)!;
    }
}
