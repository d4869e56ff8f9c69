/*
 * The four styles a button can take, from Primary to Urgent.
 */
namespace Lorlemex.Signature.Desktop.Models;

public enum ButtonStyle
{
    Primary,
    Secondary,
    Tertiary,
    Urgent,
}
