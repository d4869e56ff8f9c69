namespace Lorlemex.Signature.Common;

/// <summary>
/// Ordered from best to worst: Pass 0, Flag 1, Fail 2. Weak (a usable weak signal) and Critical
/// (a failed readout) come after them.
/// </summary>
public enum QualityResult
{
    Pass,
    Flag,
    Fail,
    Weak,
    Critical
}
