/*
 * Supplies fonts for MigraDoc and PdfSharpCore PDF output. FontResolver maps family names to the
 * two embedded font files. Fonts defines shared, named Font presets by family, size and color.
 */
using System;
using MigraDocCore.DocumentObjectModel;

namespace Lorlemex.Signature.Export;

/// <summary>
/// Serves the two embedded Swedish Gothic faces to PdfSharpCore and passes every other family on to
/// the platform resolver, falling back to the regular face where the platform has none (e.g. on Linux,
/// or the family name inside an embedded font file, which PdfSharpCore resolves again).
/// </summary>
public class FontResolver : PdfSharpCore.Fonts.IFontResolver
{
    public string DefaultFontName => "Swedish Gothic";

    /// <summary>
    /// Returns the bytes for the two face keys that ResolveTypeface hands out; any other key throws
    /// ArgumentException. A new embedded face therefore needs a case in both methods.
    /// </summary>
    public byte[] GetFont(string faceFileName)
    {
        return faceFileName switch
        {
            "SwedishGothic-Regular" => ResourceHelper.SwedishGothicRegular,
            "SwedishGothic-Thin" => ResourceHelper.SwedishGothicThin,
            _ => throw new ArgumentException($"Invalid typeface name '{faceFileName}'"),
        };
    }

    /// <summary>
    /// For the two embedded families the bold and italic flags are ignored, so a bold request gets
    /// the same regular or thin file. Other families go to the platform resolver, and the regular
    /// face is used when that returns null.
    /// </summary>
    public PdfSharpCore.Fonts.FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
    {
        return familyName switch
        {
            "Swedish Gothic" => new PdfSharpCore.Fonts.FontResolverInfo("SwedishGothic-Regular"),
            "Swedish Gothic Thin" => new PdfSharpCore.Fonts.FontResolverInfo("SwedishGothic-Thin"),
            _ => PdfSharpCore.Fonts.PlatformFontResolver.ResolveTypeface(familyName, isBold, isItalic)
                 ?? new PdfSharpCore.Fonts.FontResolverInfo("SwedishGothic-Regular"),
        };
    }
}

/// <summary>
/// The presets are shared static instances; Styles clones Body before giving it to a style rather
/// than attaching the shared object.
/// </summary>
public static class Fonts
{
    public static readonly Font Title1 = new()
    {
        Name = "Swedish Gothic Thin",
        Size = Unit.FromPoint(42),
        Color = Colors.TextWhite,
    };

    public static readonly Font Title2 = new()
    {
        Name = "Swedish Gothic Thin",
        Size = Unit.FromPoint(31),
        Color = Colors.TextBlack,
    };

    public static readonly Font Title3 = new()
    {
        Name = "Swedish Gothic Thin",
        Size = Unit.FromPoint(12),
        Color = Colors.TextGray,
    };

    public static readonly Font TitleFooter = new()
    {
        Name = "Swedish Gothic Thin",
        Size = Unit.FromPoint(16),
        Color = Colors.TargetGreen,
    };

    /// <summary>
    /// Table header and body share face and size and differ only in color: black against gray.
    /// </summary>
    public static readonly Font TableHeader = new()
    {
        Name = "Swedish Gothic",
        Size = Unit.FromPoint(9),
        Color = Colors.TextBlack,
    };

    public static readonly Font TableBody = new()
    {
        Name = "Swedish Gothic",
        Size = Unit.FromPoint(9),
        Color = Colors.TextGray,
    };

    public static readonly Font Heading1 = new()
    {
        Name = "Swedish Gothic",
        Size = Unit.FromPoint(16),
        Color = Colors.DiscoveryBlue,
    };

    public static readonly Font Heading2 = new()
    {
        Name = "Swedish Gothic",
        Size = Unit.FromPoint(14),
        Color = Colors.DiscoveryBlue,
    };

    public static readonly Font Body = new()
    {
        Name = "Swedish Gothic",
        Size = Unit.FromPoint(12),
        Color = Colors.TextGray,
    };

    public static readonly Font Link = new()
    {
        Name = "Swedish Gothic",
        Size = Unit.FromPoint(12),
        Color = Colors.DiscoveryBlue,
    };
}
