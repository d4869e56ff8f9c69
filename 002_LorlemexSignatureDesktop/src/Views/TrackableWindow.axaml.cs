using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Controls;
using Lorlemex.Signature.Desktop.Infrastructure;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;
namespace Lorlemex.Signature.Desktop.Views
{
    /// <summary>
    /// Window that holds back closing while the project has unsaved changes, and closes itself
    /// again once the user allows it or a save succeeds.
    /// </summary>
    public abstract class TrackableWindow : BaseWindow
    {
        // flag: tells the window NOT to treat as cancel the next closing event loop
        private bool _processed = false;

        private readonly ProjectManager _projectManager;
        private readonly IConfirmationService _confirmationService;

        protected TrackableWindow(ProjectManager projectManager, IConfirmationService confirmationService)
        {

            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _confirmationService = confirmationService;
            Closing += OnClosing;
        }

        /// <summary>
        /// Checks whether the current project has unsaved changes.
        /// </summary>
        private async Task<bool> HasUnsavedChangesAsync()
        {
            return await _projectManager.IsProjectModifiedAsync();
        }

        /// <summary>
        /// Event args are only read before the first await, so closing is always cancelled first
        /// and a later Close call finishes the job.
        /// </summary>
        private async void OnClosing(object? sender, CancelEventArgs e)
        {
            // Set only just before this handler calls Close itself, so that second closing passes
            // straight through.
            if (_processed)
            {
                // skipt this round and just close
                return;
            }
            // Cancel every window closing block after
            e.Cancel = true;

            // Cancel is already set above, since setting it after this await would be too late to
            // stop the close.
            var hasUnsaveChanges = await HasUnsavedChangesAsync();

            var mainWindow = (TrackableWindow)TopLevel.GetTopLevel(this);
            if (!hasUnsaveChanges)
            {
                _processed = true;
                mainWindow.Close();
                return;
            }
            try
            {
                var dialog = BuildDialogHelper.ForApplicationExitSaveAndClose();
                var userResponse = await _confirmationService.RequestConfirmationAsync(dialog);

                // Any result not listed counts as cancel and keeps the window open.
                var b = userResponse switch
                {
                    ConfirmationResult.Cancel => false,
                    ConfirmationResult.ExitWithoutSave => true,
                    ConfirmationResult.SaveAndClose => await _projectManager.SaveProjectAsync(),
                    _ => false
                };
                // Stays false on cancel or on a failed save, so the next close asks again.
                _processed = b; // Set the flag to allow the next closing event to go through
                if (userResponse == ConfirmationResult.SaveAndClose)
                {
                    System.Threading.Thread.Sleep(1000); // give a little time to finish saving
                }
                if (_processed)
                {
                    // Posted, so the dialog has finished closing first; an unfinished dialog would
                    // cancel the application shutdown that closing the main window starts.
                    Avalonia.Threading.Dispatcher.UIThread.Post(mainWindow.Close);
                }
                // else early cancelled = do nothing
            }
            catch
            {
                e.Cancel = true;
            }
        }
    }
}
