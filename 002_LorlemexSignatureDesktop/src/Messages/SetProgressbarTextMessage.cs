/*
 * Carries text for the progress bar; the text can be replaced after creation.
 */
namespace Lorlemex.Signature.Desktop.Messages;

public class SetProgressbarTextMessage
{
    public SetProgressbarTextMessage(string displayText) => DisplayText = displayText;

    public string DisplayText { get; set; }
}
