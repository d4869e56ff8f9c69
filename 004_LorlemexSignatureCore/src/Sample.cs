/*
 * Keeps one sample's data points together with its type, id, well position, inlet values and QC
 * warn/fail flags, and answers lookups over those points. The list given to the constructor is
 * stored as is rather than copied, so the caller and the sample share it until Dispose clears it
 * and drops the reference.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core;

public class Sample : IDisposable
{
    private List<DataPoint> _dataPoints;

    public Sample(List<DataPoint> dataPoints)
    {
        _dataPoints = dataPoints;
    }

    public SampleType Type { get; set; }
    public SampleId SampleId { get; set; }
    public SampleQcWarn SampleQcWarn { get; set; }
    public SampleQcFail SampleQcFail { get; set; }

    /// <summary>
    /// Failed and Warned use the enums' underlying order, so any value ordered above Pass counts;
    /// IsValid instead needs both flags to equal Pass exactly.
    /// </summary>
    public bool Failed => SampleQcFail > SampleQcFail.Pass;
    public bool Warned => SampleQcWarn > SampleQcWarn.Pass;
    public bool IsValid => SampleQcWarn == SampleQcWarn.Pass && SampleQcFail == SampleQcFail.Pass;

    public WellIndex WellIndex { get; init; }
    public IfcInlet? IfcInlet { get; init; }
    public IfcInlet? IfcInletChipOrder { get; init; }
    /// <summary>
    /// With true the stored list itself is returned, so edits to it change the sample; otherwise a
    /// new list holds only points whose assay is Category0 or Category1.
    /// </summary>
    public List<DataPoint> GetAllDataPoints(bool includeExcluded = false)
    {
        if (includeExcluded)
        {
            return _dataPoints;
        }

        return _dataPoints
            .Where(dp =>
                dp.Assay.Category is AssayCategory.Category0 or AssayCategory.Category1)
            .ToList();
    }
    /// <summary>
    /// Single throws unless exactly one point matches, and it searches every stored point, whatever
    /// its assay category.
    /// </summary>
    public DataPoint DataPointForAssay(LorlemexId lorlemexId)
    {
        return _dataPoints.Single(dp => dp.Assay.LorlemexId == lorlemexId);
    }
    
    public void Dispose()
    {
        _dataPoints.Clear();
        _dataPoints = null!;
    }
}
