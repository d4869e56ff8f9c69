using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Common;

/// <summary>The sample manifest of one plate: which sample stands in which well.</summary>
public class PlateLayout
{
    public PlateId PlateId { get; set; }
    public List<string> CustomAnnotations { get; init; } = new();
    public List<Well> Wells { get; init; } = new();

    /// <summary>Throws when a well holds a sample type that the product does not use.</summary>
    public void Validate(ProductType productType)
    {
        var allowed = new[] { SampleType.NotUsed, SampleType.Sample, SampleType.NegCtrl }
            .Concat(productType.AllValidSampleControls()).Concat(productType.AllValidPlateControls()).ToHashSet();
        foreach (var well in Wells.Where(w => !allowed.Contains(w.SampleType)))
            throw new SignatureException(
                $"Sample type {well.SampleType.ToTypeName()} in well {well.WellIndex} of plate {PlateId} is not valid for {productType.GetDisplayText()}.");
    }

    /// <summary>One message for each control type that has fewer replicates on the plate than QC needs.</summary>
    public List<string> GetWarnings(ProductType productType)
    {
        var warnings = new List<string>();
        void Check(IEnumerable<SampleType> types, int minimum)
        {
            foreach (var type in types)
            {
                var count = Wells.Count(w => w.SampleType == type);
                if (count < minimum)
                    warnings.Add($"{type.ToTypeName()}: {count} replicates, at least {minimum} are needed for QC.");
            }
        }
        Check(new[] { SampleType.NegCtrl }, QcLimits.MinimumNumberOfNegativeControlReplicates);
        Check(productType.AllValidSampleControls(), QcLimits.MinimumNumberOfSampleControlReplicates);
        Check(productType.AllValidPlateControls(), QcLimits.MinimumNumberOfPlateControlReplicates);
        return warnings;
    }
}
