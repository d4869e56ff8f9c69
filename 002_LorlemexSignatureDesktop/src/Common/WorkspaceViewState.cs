/*
 * Stores the workspace display type in AppContext so it persists for the process. Reads fall back
 * to NpxValue when the stored data is absent or invalid, and Reset writes that default back
 * explicitly.
 */
using System;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Common;

public class WorkspaceViewState
{
    private const string DisplayTypeStateKey = "WorkspaceDisplayTypeStateKey";

    public DisplayType DisplayType
    {
        get
        {
            var value = AppContext.GetData(DisplayTypeStateKey);

            // Rejects missing data, data of another type and out-of-range enum values, such as a
            // cast integer, so callers always get a defined member.
            if (value is DisplayType label && Enum.IsDefined(typeof(DisplayType), label))
            {
                return label;
            }

            return DisplayType.NpxValue;
        }
        set => AppContext.SetData(DisplayTypeStateKey, value);
    }
    
    public void Reset()
    {
        DisplayType = DisplayType.NpxValue;
    }
}
