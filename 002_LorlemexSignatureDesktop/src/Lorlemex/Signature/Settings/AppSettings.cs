/*
 * Holds the persisted application settings: a recorded software version string and a nested
 * licensing settings object.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Settings;
public class AppSettings
{
    // Keep track of the current version
    public string CurrentVersion{ get; set; }

    public void SetAppDefaults()
    {
      CurrentVersion = AppInfo.SoftwareVersion;
    }

    public LicensingSettings Licensing { get; init; } = new();
}
