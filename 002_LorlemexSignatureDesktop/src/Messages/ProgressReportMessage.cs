/*
 * Carries a progress value as a whole number, set when the message is created.
 */
namespace Lorlemex.Signature.Desktop.Messages;

public class ProgressReportMessage
{
    public int Progress { get; init; }
}
