using Lorlemex.Signature.Common;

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

    /// <summary>
    /// The plate id for a legacy plate name; the name is kept as it is.
    /// </summary>
    public static PlateId MigratePlateId(this string plateName)
    {
        return new PlateId(plateName);
    }
}
