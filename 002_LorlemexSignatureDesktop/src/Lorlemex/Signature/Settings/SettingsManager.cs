/*
 * Loads and saves the application settings as a JSON file, stored Base64-encoded, under a given
 * directory. The constructor builds the file path and loads the settings once. Callers then change
 * the single CurrentSettings instance and call SaveSettings, which overwrites the file with it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json; 
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Settings;

public class SettingsManager
{
    private readonly string _filePath;
    private const string _settingsFileName = "appSettings.json";
    
    public AppSettings CurrentSettings { get; }

    public SettingsManager(string appDataDirectory)
    {
        if (appDataDirectory == null)
        {
            throw new SignatureException("AppData directory cannot be null.");
        }
        
        if (!Directory.Exists(appDataDirectory))
        {
            // The directory is created up front so that SaveSettings can later write the file
            // without checking for it first.
            Directory.CreateDirectory(appDataDirectory);
        }
        _filePath = Path.Combine(appDataDirectory, _settingsFileName);

        CurrentSettings = LoadSettings();
    }

    private AppSettings LoadSettings()
    {
        // Any failure in reading, decoding or deserializing is swallowed, so a missing or corrupt
        // file produces default settings instead of an exception.
        try
        {
            if (File.Exists(_filePath))
            {
                var content = File.ReadAllText(_filePath);
                var decryptedContent = Decrypt(content);
                return JsonSerializer.Deserialize<AppSettings>(decryptedContent);
            }
        }
        catch (Exception)
        {
        }

        // Fallback to default settings
        var defaultSettings = new AppSettings();
        defaultSettings.Licensing.SetDefaults();
        return defaultSettings;
    }
    
    public void SaveSettings()
    {
        var json = JsonSerializer.Serialize(CurrentSettings, new JsonSerializerOptions { WriteIndented = true });
        var encryptedContent = Encrypt(json);
        File.WriteAllText(_filePath, encryptedContent);
    }

    private static string Encrypt(string plainText)
    {
        // Base64 of the UTF-8 bytes; Decrypt reverses it exactly, so a file written here reads
        // back through LoadSettings.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
    }

    private static string Decrypt(string encryptedText)
    {
        var bytes = Convert.FromBase64String(encryptedText);
        return Encoding.UTF8.GetString(bytes);
    }
}
