using System.Reflection;

namespace Lorlemex.Signature.Common;

public static class AppInfo
{
    /// <summary>The version of the program that runs (the entry assembly, else this library).</summary>
    public static string SoftwareVersion { get; } =
        ((Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version ?? new Version(0, 0, 0)).ToString(3);
}
