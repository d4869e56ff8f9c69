namespace Lorlemex.Signature.Storage.extensions;

public static class StringExtensions
{
    /// <summary>
    /// Returns defaultValue only when value is null; an empty string is returned unchanged.
    /// </summary>
    public static string OrDefault(this string value, string defaultValue = "")
    {
        return value ?? defaultValue;
    }
}
