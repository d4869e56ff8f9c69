/*
 * Stores who accepted the user agreement, for which app version and when in UTC, and decides
 * whether that acceptance still holds.
 */
namespace Lorlemex.Signature.Settings;

using System;

using Lorlemex.Signature.Common;

public class LicensingSettings
{
    public string AcceptedLoginName { get; set; }
    public string AcceptedAppVersion { get; set; }
    public bool Accepted { get; set; }

    public DateTime AcceptedDateTime { get; set; }

    /// <summary>
    /// Resets to not accepted with an empty version, so IsUserAccepted stays false until
    /// AcceptAgreement runs.
    /// </summary>
    internal void SetDefaults()
    {
        this.AcceptedLoginName = User.CurrentUser.Name;
        this.AcceptedAppVersion = "";
        this.AcceptedDateTime = DateTime.UtcNow;
        this.Accepted = false;
    }

    /// <summary>
    /// All three must match: an acceptance recorded for version A no longer counts once
    /// settings.CurrentVersion reports B, or when another login name runs the app.
    /// </summary>
    public bool IsUserAccepted(AppSettings settings) => this.Accepted && settings.CurrentVersion == this.AcceptedAppVersion && User.CurrentUser.Name == this.AcceptedLoginName;

    public void AcceptAgreement(AppSettings settings)
    {
        this.Accepted = true;
        this.AcceptedDateTime = DateTime.UtcNow;
        this.AcceptedAppVersion = settings.CurrentVersion;
        this.AcceptedLoginName = User.CurrentUser.Name;
    }

}
