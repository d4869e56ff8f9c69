/*
 * Fixes the page geometry in points and two bullet list formats for the PDF layout. With a page
 * width of 595 and a margin of 35 on each side, 525 remains for content.
 */
using MigraDocCore.DocumentObjectModel;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Export;

public static class Styles
{
    public static readonly double DocWidth = Unit.FromPoint(595);

    public static readonly double DocLeftMargin = Unit.FromPoint(35);

    public static readonly double DocRightMargin = Unit.FromPoint(35);

    public static readonly double DocTopMargin = Unit.FromPoint(60);

    public static readonly double ParagraphMargin = Unit.FromPoint(10);

    public static readonly double SubsectionMargin = Unit.FromPoint(30);

    public static readonly double DarkBlueRectHeight = Unit.FromPoint(242);

    public static readonly double LightBlueRectHeight = Unit.FromPoint(206);

    public static readonly double RuoWidth = Unit.FromPoint(550);

    public static readonly double RuoMarginTop = Unit.FromPoint(680);

    /// <summary>
    /// Defines the style "BulletList", based on "Normal". Text starts 1.0 cm in, and the negative
    /// first-line indent puts the bullet at 0.5 cm. The font is a clone, so the shared Body preset
    /// stays separate.
    /// </summary>
    public static readonly Style BulletPointStyle = new("BulletList", "Normal")
    {
        ParagraphFormat = new ParagraphFormat()
        {
            LeftIndent = "1.0cm",
            FirstLineIndent = "-0.5cm",
            ListInfo = new ListInfo
            {
                ListType = ListType.BulletList1,
            }
        },
        Font = Fonts.Body.Clone()
    };

    /// <summary>
    /// Uses the same hanging layout inside tables, with text at 0.8 cm and the bullet at 0.3 cm; no
    /// font is set.
    /// </summary>
    public static readonly ParagraphFormat BulletPointInTableStyle = new()
    {
        LeftIndent = "0.8cm",
        FirstLineIndent = "-0.5cm",
        ListInfo = new ListInfo
        {
            ListType = ListType.BulletList1,
        }
    };
}
