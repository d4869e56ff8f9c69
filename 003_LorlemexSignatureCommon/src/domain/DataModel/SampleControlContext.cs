/*
 * Holds an assay's sample controls and a Missing flag, and finds a control by type.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class SampleControlContext
{
    public List<SampleControl> SampleControls { get; } = [];
    public bool Missing { get; set; }

    public SampleControl Get(SampleControlType type = SampleControlType.SampleControl1)
    {
        // Throws InvalidOperationException when no control of that type exists.
        return SampleControls.First(s => s.Type == type);
    }
}
