/*
 * Recognises panel data files by extension, case-insensitively through lower-casing, and lists a
 * folder's matching files, with all .xml matches before all .dat matches.
 */
namespace Lorlemex.Signature.DataImport;

public static class AcceptedFileTypes
{
    private const string Xml = ".xml";
    private const string Dat = ".dat";

    internal static bool IsXmlFileType(string filePath) => filePath.ToLowerInvariant().EndsWith(Xml);
    internal static bool IsDatEncryptedFileType(string filePath) => filePath.ToLowerInvariant().EndsWith(Dat);


    public static string[] GetAllAsPatterns() => [
        "*" + Xml,
        "*" + Dat
    ];


    public static string[] GetAcceptedFiles(string folderPath) => GetAllAsPatterns().SelectMany(pattern => Directory.GetFiles(folderPath, pattern)).ToArray();
}
