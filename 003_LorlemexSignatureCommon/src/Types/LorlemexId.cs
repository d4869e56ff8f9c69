namespace Lorlemex.Signature.Common;

/// <summary>The identifier of an assay (e.g. "OID00001").</summary>
public readonly record struct LorlemexId(string Value)
{
    public override string ToString() => Value;
}
