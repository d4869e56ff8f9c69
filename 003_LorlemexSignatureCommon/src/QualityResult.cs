namespace Lorlemex.Signature.Common;

/// <summary>
/// Ordered from best to worst: Pass 0, Flag 1, Fail 2.
/// </summary>
public enum QualityResult
{
    Pass,
    Flag,
    Fail
}
