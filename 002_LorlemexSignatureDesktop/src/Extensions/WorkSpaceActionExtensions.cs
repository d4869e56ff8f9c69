/*
 * Turns a WorkSpaceAction into the past-tense word that starts workspace messages. Fail, Reset and
 * Cancel are mapped, and any other value throws ArgumentException.
 */
using System;
using Lorlemex.Signature.Desktop.Common;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class WorkSpaceActionExtensions 
{
    public static string ToDisplayName(this WorkSpaceAction action)
    {
        return action switch
        {
            WorkSpaceAction.Fail => "Failed",
            WorkSpaceAction.Reset => "Cleared",
            WorkSpaceAction.Cancel => "Cancelled",
            _ => throw new ArgumentException($"WorkSpaceAction \"{action}\" not recognized")
        };
    }
}
