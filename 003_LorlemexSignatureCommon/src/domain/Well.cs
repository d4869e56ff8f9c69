namespace Lorlemex.Signature.Common;

/// <summary>One well of a plate layout.</summary>
public class Well
{
    public SampleId SampleId { get; set; }
    public SampleType SampleType { get; init; }
    public WellIndex WellIndex { get; init; }
    public Dictionary<string, string> SampleAnnotations { get; init; } = new();
}
