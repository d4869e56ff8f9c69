namespace Lorlemex.Signature.Common;

/// <summary>
/// Extension methods for <see cref="String"/>.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Determines if a path is a relative path or absolute path
    /// </summary>
    public static bool IsPathRelative(this string path)
    {
        return !Path.IsPathRooted(path);
    }

    /// <summary>
    /// Transforms a relative path to an absolute one, compared to a root path, if the given path is realative
    /// </summary>
    public static string ResolveRelativePath(this string path, string? root)
    {
        // A null root leaves the path unchanged, and so does a rooted path.
        if (root != null && IsPathRelative(path))
            return Path.Join(root, path);

        return path;
    }

    public static string Truncate(this string value, int length)
    {
        // The result can be up to three characters longer than length because of the "..." suffix.
        // A negative length makes Substring throw.
        if (value.Length <= length) return value;
        else return value.Substring(0, length) + "...";
    }
}
