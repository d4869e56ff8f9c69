/*
 * Pairs a DisplayType with its display name, resolved once in the constructor, so a list can show
 * the name and keep the value.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Common;

public class DisplayTypeOption
{
    public DisplayTypeOption(DisplayType displayType)
    {
        DisplayType = displayType;
        Name = displayType.GetDisplayName();
    }
    
    public DisplayType DisplayType { get; }
    
    public string Name { get; }
}
