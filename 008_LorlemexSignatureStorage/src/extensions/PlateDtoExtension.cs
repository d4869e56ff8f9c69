using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.Constants;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Storage.Dto;

namespace Lorlemex.Signature.Storage.extensions;

public static class PlateDtoExtension
{
    /// <summary>
    /// Sets HasAllDatapoints by comparing the plate's total datapoint count with the expected full
    /// count for the product type, then checks that samples have equal counts.
    /// </summary>
    public static void SetDataStatus(this Plate plate, Panel panel)
    {
        var numberOfDatapoints = plate.Samples.Sum(s => s.DataPoints.Count);
        // Target96 is full at 9216 datapoints, the other listed types at 2304; any other product
        // type is Unknown, even when datapoints exist.
        plate.HasAllDatapoints = panel.ProductType switch
        {
            ProductType.Focus => numberOfDatapoints == Constants.NumberOfAllDatapointsForT48FlexOrFocus ? DataStatus.All : DataStatus.Partial,
            ProductType.Flex => numberOfDatapoints == Constants.NumberOfAllDatapointsForT48FlexOrFocus ? DataStatus.All : DataStatus.Partial,
            ProductType.Target48 => numberOfDatapoints == Constants.NumberOfAllDatapointsForT48FlexOrFocus ? DataStatus.All : DataStatus.Partial,
            ProductType.Target96 => numberOfDatapoints == Constants.NumberOfAllDatapointsForT96 ? DataStatus.All : DataStatus.Partial,
            _ => DataStatus.Unknown
        };

        // The equal-count check runs only on plates that are not All and have samples; an All
        // plate is not checked.
        if (!plate.HasAllDatapoints.Equals(DataStatus.All) && plate.Samples.Count > 0)
        {
            var assaysCount = plate.Samples[0].DataPoints.Count();
            foreach (var s in plate.Samples)
            {
                if (s.DataPoints.Count != assaysCount)
                {
                    // Throws on the first sample whose count differs from the first sample's
                    // count.
                    throw new SignatureException(
                        $"Sample '{s.SampleId}' has different count of datapoints {s.DataPoints.Count}, first sample have {assaysCount}.");
                }
            }
        }
    }
}
