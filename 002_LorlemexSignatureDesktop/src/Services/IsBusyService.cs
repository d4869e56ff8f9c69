using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorlemex.Signature.Desktop.Enums;
using Lorlemex.Signature.Desktop.Messages;

namespace Lorlemex.Signature.Desktop.Services;

/// <summary>
/// Service to manage the application's busy state and progress reporting.
/// </summary>
public class IsBusyService : ObservableRecipient
{
    /// <summary>
    /// Wether some operation is running or not
    /// </summary>
    public bool IsBusy { get; private set; } = false;

    /// <summary>
    /// Set the application to busy state.
    /// </summary>
    /// <param name="indeterminate">The progress bar indeterminate or less than 100%</param>
    public void SetBusy(bool indeterminate)
    {
        // True selects the progress bar with no percentage. False selects the bar that
        // ReportProgress updates.
        Messenger.Send(new ToggleOverlayMessage(indeterminate ? OverlayView.ProgressBarIndeterminate : OverlayView.ProgressBar));
        IsBusy = true;
    }

    /// <summary>
    /// Unset the application busy state.
    /// </summary>
    public void UnsetBusy()
    {
        // This clears the overlay no matter how many SetBusy calls came before it; there is no
        // nesting count.
        Messenger.Send(new ToggleOverlayMessage(OverlayView.None));
        IsBusy = false;
    }

    /// <summary>
    /// Report progress as a percentage.
    /// </summary>
    public void ReportProgress(int progress)
    {
        Messenger.Send(new ProgressReportMessage
        {
            Progress = progress
        });
    }

    public void SetProgressbarText(string text)
    {
        Messenger.Send(new SetProgressbarTextMessage(text));
    }

    public void SetBusyForProcessing(string processingText = "Processing, please wait...")
    {
        // Always indeterminate, so callers get the text but no percentage.
        SetBusy(true);
        SetProgressbarText(processingText);
    }
}
