/*
 * Overlay view model for a progress bar whose determinate or indeterminate mode is fixed at
 * construction. It takes progress values and label text from received messages and copies them
 * into observable properties, ignoring null messages.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Messages;

namespace Lorlemex.Signature.Desktop.ViewModels;

public partial class ProgressBarViewModel : OverlayViewModelBase, IOverlayView, IRecipient<ProgressReportMessage>,
    IRecipient<SetProgressbarTextMessage>
{
    [ObservableProperty] private bool _isIndeterminate;
    [ObservableProperty] private int _progress;
    /// <summary>
    /// Starts as an empty string so the label binding has text before the first
    /// SetProgressbarTextMessage.
    /// </summary>
    [ObservableProperty] private string _displayText = "";

    public ProgressBarViewModel(bool isIndeterminate)
    {
        IsIndeterminate = isIndeterminate;
    }

    public void Receive(ProgressReportMessage message)
    {
        if (message is null) return;

        Progress = message.Progress;
    }

    public void Receive(SetProgressbarTextMessage message)
    {
        if (message is null) return;

        DisplayText = message.DisplayText;
    }
}
