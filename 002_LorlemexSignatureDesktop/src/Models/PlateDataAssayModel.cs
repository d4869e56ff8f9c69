/*
 * Holds an assay's display name, its index and whether it is an internal control; all three stay
 * settable after construction.
 */
using System;

namespace Lorlemex.Signature.Desktop.Models;

public class PlateDataAssayModel
{
    public string DisplayName { get; set; }
    public int Index { get; set; }
    public bool InternalControl { get; set; }

    public PlateDataAssayModel(string displayName, int index, bool internalControl)
    {
        DisplayName = displayName;
        Index = index;
        InternalControl = internalControl;
    }
}
