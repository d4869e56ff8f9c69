/*
 * Stores per-user settings in a Settings folder under the given user data path. These are a JSON
 * list of recently opened projects, capped at eight, and a date file that turns UseRnd on until
 * that date passes. Reading creates the folder if needed, and each change loads the whole list,
 * edits it and rewrites the file.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Common;

public static class UserUtil {
    private const string Settings = "Settings";
    private const string MostRecentProjectsFile = "mostRecentProjects.json";
    
    /// <summary>
    /// Enums are written as camelCase strings, and the true flag still accepts integer values when
    /// reading.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new() {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true) }
    };

    public static bool UseRnd(string userDataPath) {
        var cfile = Path.Combine(userDataPath, Settings, "rnd.cfg");
        if (!File.Exists(cfile)) return false;
        // The text is parsed with the current culture, and a time without a zone is taken as local
        // before comparing with UTC; a missing file or unparseable text gives false.
        return DateTime.TryParse(File.ReadAllText(cfile), out var dt) 
               && dt.ToUniversalTime() > DateTime.UtcNow;
    }

    public static List<Mru> GetUserMru(string userDataPath) {
        var settingsDir = Path.Combine(userDataPath, Settings);
        if (!Directory.Exists(settingsDir))
            Directory.CreateDirectory(settingsDir);
        
        var userMruPath = Path.Combine(settingsDir, MostRecentProjectsFile);

        var userMru = new List<Mru>();
        if (File.Exists(userMruPath))
            userMru = new List<Mru>(JsonSerializer.Deserialize<List<Mru>>(File.ReadAllText(userMruPath), Options));

        return userMru;
    }

    private static void SaveUserMru(string userDataPath, IList<Mru> mruList) {
        var settingsDir = Path.Combine(userDataPath, Settings);
        if (!Directory.Exists(settingsDir))
            Directory.CreateDirectory(settingsDir);
        
        var userMruPath = Path.Combine(settingsDir, MostRecentProjectsFile);
        File.WriteAllText(userMruPath, JsonSerializer.Serialize(mruList, Options));
    }

    public static void SaveUserMru(string userDataPath, Mru mru) {
        var savedMru = GetUserMru(userDataPath);
        
        // Add then save
        savedMru.Add(mru);
        // Sorting newest first makes each path group's first entry its latest, so reopening a
        // listed project moves it to the top instead of duplicating it.
        var mruList = savedMru.OrderByDescending(m => m.Opened).GroupBy(m => m.FilePath).Select(grp => grp.First())
            .Take(8).ToList();
        SaveUserMru(userDataPath, mruList);
    }

    public static void RemoveUserMru(string userDataPath, string projectPath) {
        var savedMru = GetUserMru(userDataPath);
        
        // Remove and save
        SaveUserMru(userDataPath, savedMru.Where(x => x.FilePath != projectPath).ToList());
    }
}
