/*
 * Wraps a Guid as a project identifier; New makes a fresh random one.
 */
namespace Lorlemex.Signature.Common;

public readonly record struct ProjectId(Guid Value)
{
    public static ProjectId New() => new(Guid.NewGuid());

    public override string ToString() => Value.ToString();
}
