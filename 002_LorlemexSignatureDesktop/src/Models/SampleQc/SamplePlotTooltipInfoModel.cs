/*
 * Immutable tooltip data for one plotted sample, located by run unit and well index. It holds the
 * sample's identity, two control values and its QC status as display strings, and says whether to
 * show a status link.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models.SampleQc;

public class SamplePlotTooltipInfoModel
{
    public RunUnitId RunUnitId { get; init; }
    
    public WellIndex WellIndex { get; init; }
    
    public string SampleId { get; init; }
    public string SampleType { get; init; }
    
    public string IncCtrlValue { get; init; }
    public string DetCtrlValue { get; init; }
    
    public string SampleQcStatus { get; init; }

    public bool ShowSampleQcStatusLink { get; init; }
}
