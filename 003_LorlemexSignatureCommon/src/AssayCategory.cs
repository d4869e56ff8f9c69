/*
 * Enumerates assay categories, with -1 marking an undefined category.
 */
namespace Lorlemex.Signature.Common;

public enum AssayCategory
{
    Undefined = -1,
    Category0 = 0,
    Category1 = 1,
    Category2 = 2,
    Category3 = 3
}
