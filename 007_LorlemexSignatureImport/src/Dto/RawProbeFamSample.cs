/*
 * Holds raw probe readings for one well as an integer series per assay, keyed by assay index.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import.Dto
{
    public class RawProbeFamSample
    {
        public Dictionary<AssayIndex, RawProbeFamAssay> Assays { get; } = new Dictionary<AssayIndex, RawProbeFamAssay>();
    }
    public class RawProbeFamAssay
    {
        public List<int> Values { get; } = new List<int>();
    }
}
