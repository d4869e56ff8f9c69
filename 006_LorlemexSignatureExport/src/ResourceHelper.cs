/*
 * Reads embedded assembly resources into byte arrays. The properties keep no cache, so each read
 * loads the resource again and returns a new array.
 */
using System;
using System.Reflection;

namespace Lorlemex.Signature.Export;

public static class ResourceHelper
{
    public static byte[] SwedishGothicRegular => LoadData("Resources.SwedishGothic-Regular.ttf");

    public static byte[] SwedishGothicThin => LoadData("Resources.SwedishGothic-Thin.ttf");

    public static byte[] TargetLogo => LoadData("Resources.coa_target.png");

    public static byte[] FocusLogo => LoadData("Resources.coa_focus.png");

    public static byte[] LorlemexLogo => LoadData("Resources.coa_logo.png");

    private static byte[] LoadData(string name)
    {
        var assembly = typeof(ResourceHelper).Assembly;
        // Manifest names carry the assembly name as a prefix, so for an assembly named X the logo
        // is looked up as "X.Resources.coa_logo.png". A missing resource throws ArgumentException.
        using var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + name);
        if (stream is null)
        {
            throw new ArgumentException("No resource with name " + name);
        }
        var length = (int)stream.Length;
        var bytes = new byte[length];
        stream.Read(bytes, 0, length);
        return bytes;
    }
}
