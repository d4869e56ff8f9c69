/*
 * Defines the shared PDF colors that Fonts uses. Four are custom RGB values, and white and black
 * reuse MigraDoc's built-in constants, named with their full namespace because this class has the
 * same name.
 */
using MigraDocCore.DocumentObjectModel;

namespace Lorlemex.Signature.Export;

public static class Colors
{
    public static readonly Color DiscoveryBlue = new(0, 85, 158);

    public static readonly Color FocusBlue = new(162, 217, 245);

    public static readonly Color TargetGreen = new(7, 113, 131);

    public static readonly Color TextGray = new(103, 112, 123);

    public static readonly Color TextWhite = MigraDocCore.DocumentObjectModel.Colors.White;

    public static readonly Color TextBlack = MigraDocCore.DocumentObjectModel.Colors.Black;
}
