/*
 * Describes a plate template by name and product type, listing sample wells by row and column with
 * a sample type and quality-control index.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class PlateSampleTemplate
{
    public Guid Guid { get; set; }
    public string Name { get; set; }
    public ProductType ProductType { get; set; }
    public int WellPlate { get; set; }
    public List<SampleWellTemplate> SampleWells { get; set; } = [];
    public bool SystemTemplate { get; set; }

    public class SampleWellTemplate
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public string SampleType { get; set; }
        public int QualityControlIndex { get; set; }
    }
}
