namespace Lorlemex.Signature.Storage.Legacy;

/// <summary>
/// One assay result of a legacy sample; read by OAFDatapointExtensions.ReadDatapoint.
/// </summary>
internal class OAFDatapoint
{
    public string AssayName { get; set; } = "";
    public double CtValue { get; set; }
    public bool Failed { get; set; }
    public string FailedReason { get; set; } = "";
    public QualityResult QualityResult { get; set; }
}
