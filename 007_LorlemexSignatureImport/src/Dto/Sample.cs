using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import.Dto
{
    /// <summary>
    /// One sample of a run unit: its plate well, the chip inlet it was loaded into, and one Ct value
    /// and quality call per assay, both listed in the same assay order.
    /// </summary>
    public class Sample
    {
        public WellIndex WellIndex { get; init; }
        public string Annotation { get; init; } = "";
        public IfcInlet? IfcInlet { get; init; }
        public IfcInlet? IfcInletChipOrder { get; init; }
        public Dictionary<AssayIndex, double?> CtValues { get; } = new Dictionary<AssayIndex, double?>();
        public Dictionary<AssayIndex, QualityResult> QualityResults { get; } = new Dictionary<AssayIndex, QualityResult>();
    }
}
