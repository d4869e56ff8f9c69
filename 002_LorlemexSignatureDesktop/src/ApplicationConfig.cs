/*
 * Computes the per-user folders the program uses, under the roaming and the local application data
 * folders, each followed by the Lorlemex and NPX-Signature subfolders, and creates all of them
 * whenever an instance is constructed.
 */
using System;
using System.IO;

namespace Lorlemex.Signature.Desktop;

public class ApplicationConfig
{
    private const string Company = "Lorlemex";
    private const string Software = "NPX-Signature";
    private string UserAppData { get; }

    public string UserLocalAppData { get; }
    public string LocalDatafilesFolder { get; }
    public string LogFolder { get; }

    public ApplicationConfig()
    {
        UserAppData = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Company,
            Software);

        UserLocalAppData = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Company,
            Software);

        LocalDatafilesFolder = Path.Combine(UserLocalAppData, "Datafiles");
        LogFolder = Path.Combine(UserLocalAppData, "logs");
        // Publishes the data folder path as AppDomain data under the key LocalDatafilesFolder, so
        // code without this object can read it through AppDomain.GetData.
        AppDomain.CurrentDomain.SetData("LocalDatafilesFolder", LocalDatafilesFolder);

        EnsureDirectories();
    }

    /// <summary>
    /// Directory.CreateDirectory creates missing parents and does nothing for existing folders, so
    /// repeated construction does not fail.
    /// </summary>
    private void EnsureDirectories()
    {
        Directory.CreateDirectory(UserAppData);
        Directory.CreateDirectory(UserLocalAppData);
        Directory.CreateDirectory(LocalDatafilesFolder);
        Directory.CreateDirectory(LogFolder);
    }
}
