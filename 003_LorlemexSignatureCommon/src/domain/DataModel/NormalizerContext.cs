/*
 * Holds an assay's normalizers and finds one by type.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class NormalizerContext
{
    public List<Normalizer> Normalizers { get; } = [];

    public Normalizer Get(NormalizerType type = NormalizerType.A)
    {
        // First throws InvalidOperationException when no normalizer of that type exists.
        return Normalizers.First(n => n.Type == type);
    }
}
