namespace Lorlemex.Signature.Core.Domain;

/// <summary>
/// The amplification curve of one data point: one fluorescence value per cycle.
/// </summary>
public class AmplificationCurve(List<float> curveValues)
{
    public List<float> Values { get; } = curveValues;
}
