using System.Diagnostics.CodeAnalysis;

namespace Lorlemex.Signature.Common;

/// <summary>The name of a project; it is also the name of the project's folder, so it holds no character a file name can't.</summary>
public readonly record struct ProjectName : IValidatable
{
    public const int MaxLength = 100;

    public string Value { get; }

    public ProjectName(string value) => Value = ValidatedText.Checked<ProjectName>(value);

    public static bool IsInvalid(string value, [NotNullWhen(true)] out string? reason)
    {
        if (ValidatedText.IsInvalid(value, MaxLength, false, false, "Project name", out reason)) return true;
        if (value.IndexOfAny(InvalidCharacters) >= 0)
            reason = $"Project name cannot contain any of the characters {string.Join(" ", InvalidCharacters.Where(c => !char.IsControl(c)))}";
        else if (value != value.Trim() || value.EndsWith('.'))
            reason = "Project name cannot start or end with a space or end with a period.";
        return reason != null;
    }

    /// <summary>Replaces what a project name may not hold with '_', trims and shortens it; an empty result becomes "Project".</summary>
    public static string MakeSafeProjectName(string name)
    {
        var safe = new string((name ?? string.Empty).Select(c => InvalidCharacters.Contains(c) || char.IsControl(c) ? '_' : c).ToArray());
        safe = safe.Length > MaxLength ? safe[..MaxLength] : safe;
        safe = safe.Trim().TrimEnd('.').Trim();
        return safe.Length == 0 ? "Project" : safe;
    }

    private static readonly char[] InvalidCharacters = Path.GetInvalidFileNameChars()
        .Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).Distinct().ToArray();

    public override string ToString() => Value;
}
