/*
 * Selects run QC results, assay QC results, or both together.
 */
namespace Lorlemex.Signature.Desktop.Extensions;

public enum QcResultType
{
    RunQc,
    AssayQc,
    Both,
}
