/*
 * What a selection holds, with None standing for no selection.
 */
namespace Lorlemex.Signature.Desktop.Infrastructure;

public enum SelectionType
{
    None,
    Panel,
    RunUnit,
    Rows,
    NormalizedNpx,
}
