using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Core.Calculations;

/// <summary>
/// The medians the normalization takes from a group of samples, for one assay.
/// </summary>
public interface IMedians
{
    double NpxPcNorm(LorlemexId lorlemexId, IEnumerable<Sample> samples);
    double ExtNorm(LorlemexId lorlemexId, IEnumerable<Sample> samples);
}
