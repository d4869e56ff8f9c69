/*
 * Plain settable record of one panel's name, plate run count, customer sample count and
 * QC-reviewed flag.
 */
namespace Lorlemex.Signature.Desktop.Models;

public class ProjectOverviewPanelInformation
{
    public string PanelName { get; set; }
    public int PlateRuns { get; set; }
    public int CustomersSamples { get; set; }
    public bool QCReviewed { get; set; }
}
