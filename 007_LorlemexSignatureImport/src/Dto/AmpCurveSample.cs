/*
 * Holds amplification curve readings for one well as a float series per assay, keyed by assay
 * index.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import.Dto
{
    public class AmpCurveSample
    {
        public Dictionary<AssayIndex, AmpCurveAssay> Assays { get; } = new Dictionary<AssayIndex, AmpCurveAssay>();
    }
    public class AmpCurveAssay
    {
        public List<float> Values { get; } = new List<float>();
    }
}
