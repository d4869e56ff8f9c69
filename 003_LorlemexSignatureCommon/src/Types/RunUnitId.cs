namespace Lorlemex.Signature.Common;

/// <summary>The identifier of a run unit (one plate of a run).</summary>
public readonly record struct RunUnitId(Guid Value)
{
    public static RunUnitId New() => new(Guid.NewGuid());

    public override string ToString() => Value.ToString();
}
