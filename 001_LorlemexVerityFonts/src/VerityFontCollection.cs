/*
 * Exposes the fonts embedded under this assembly's Assets folder as one Avalonia font collection.
 */
using System;
using Avalonia.Media.Fonts;

namespace Lorlemex.Verity.Fonts;

public sealed class VerityFontCollection : EmbeddedFontCollection
{
    /// <summary>
    /// The first URI keys the collection; the second locates the font files.
    /// </summary>
    public VerityFontCollection() : base(new Uri("fonts:VerityFonts"), new Uri($"avares://Lorlemex.Verity.Fonts/Assets"))
    {
    }
}
