namespace Lorlemex.Signature.Core.Domain;

/// <summary>
/// The raw probe (FAM) signal values of one data point.
/// </summary>
public class RawProbeFam(List<int> values)
{
    public List<int> Values { get; } = values;
}
