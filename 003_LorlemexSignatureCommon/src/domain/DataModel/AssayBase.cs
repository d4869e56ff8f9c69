namespace Lorlemex.Signature.Common.domain.DataModel;

/// <summary>
/// Identity, NPX position and category; Panel.UndefinedAssays keeps assays in only this form.
/// </summary>
public class AssayBase
{
    public required LorlemexId LorlemexId { get; init; }
    /// <summary>
    /// The zero-based index of the assay in NPX file.
    /// </summary>
    public required short Index { get; init; }
    public required AssayCategory Category { get; init; }
}
