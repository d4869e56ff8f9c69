/*
 * Keeps app-wide view settings: one shared WorkspaceViewState instance, and a startup flag stored
 * in AppContext that reads as false unless a boolean true was stored.
 */
using System;

namespace Lorlemex.Signature.Desktop.Common;

public static class AppState
{
    private const string OpenProjectPickerOnStartKey = "OpenProjectPickerOnStart";
    private static WorkspaceViewState s_workspaceViewState = new WorkspaceViewState();
    
    public static WorkspaceViewState WorkspaceViewState => s_workspaceViewState;
    
    public static bool OpenProjectPickerOnStart
    {
        get => AppContext.GetData(OpenProjectPickerOnStartKey) is true;
        set => AppContext.SetData(OpenProjectPickerOnStartKey, value);
    }
}
