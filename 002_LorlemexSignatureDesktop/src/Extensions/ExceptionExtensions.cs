using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Desktop.Models;
using Lorlemex.Signature.Desktop.Services;

namespace Lorlemex.Signature.Desktop.Extensions;

/// <summary>
/// Static holder for the logger and config used by every exception helper; Configure must run
/// before AddToLog or Handle, since both read these fields.
/// </summary>
public static class ExceptionExtensions
{
    private static ILogger s_logger;
    private static ApplicationConfig s_applicationConfig;
    
    public static void Configure(this ILogger logger, ApplicationConfig applicationConfig)
    {
        s_logger = logger;
        s_applicationConfig = applicationConfig;
        // Each call adds another handler, so calling Configure twice would show every unobserved
        // task exception twice.
        TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
    }
    
    private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        // An exception thrown on the UI thread also faults the dispatcher operation's task, so it
        // arrives here again after the dispatcher handler has handled it.
        if (e.Exception.InnerExceptions.All(inner => inner.Data.Contains(nameof(Handle))))
        {
            return;
        }

        // The event fires on the finalizer thread; posting to the UI thread lets Handle open a
        // dialog.
        Dispatcher.UIThread.Post(() =>
        {
            Handle(e.Exception);
        });
    }
    
    /// <summary>
    /// Write the <see cref="Exception"/> to the log file.
    /// </summary>
    /// <param name="ex">The exception that should be logged to the log file</param>
    public static void AddToLog(this Exception ex)
    {
        s_logger.LogError("{message}", ex);
    }

    /// <summary>
    /// Show a message box with the exception information. Also log it to the log
    /// file.
    /// </summary>
    /// <param name="exception">The exception to display</param>
    /// <returns>When done showing the message box.</returns>
    public static async Task Handle(this Exception exception)
    {
        // Log exception
        exception.AddToLog();
        exception.Data[nameof(Handle)] = true;

        // Unobserved task exceptions arrive wrapped, so the first inner exception is shown
        // instead; the full aggregate has already been logged above.
        if (exception is AggregateException ae)
        {
            exception = ae.InnerException ?? exception;
        }

        // Show error message to user
        if (exception is SignatureException signatureException)
        {
            await new ConfirmationService().RequestConfirmationAsync(
                BuildDialogHelper.ForSignatureException(signatureException)
            );
        }
        else
        {
            // Unhandled exception
            ConfirmationResult result = await new ConfirmationService().RequestConfirmationAsync(
                    BuildDialogHelper.ForException(exception)
            );
            
            try
            {
                if (result == ConfirmationResult.ViewErrorLog)
                {
                    // Uses today's date, so an error raised just after midnight opens the new
                    // day's file, which may not hold the earlier entries.
                    var logFile = Path.Combine(s_applicationConfig.LogFolder, $"log_{DateTime.Now:yyyyMMdd}.txt");

                    var viewErrorLog = new System.Diagnostics.Process
                    {
                        StartInfo = new System.Diagnostics.ProcessStartInfo(logFile)
                        {
                            UseShellExecute = true
                        }
                    };
                    
                    // UseShellExecute hands the text file to the system's default viewer.
                    viewErrorLog.Start();
                }
            }
            catch (Exception e)
            {
                // Not awaited; a failure to open the log is shown through a new dialog instead of
                // being thrown back to the caller.
                Handle(e);
            }
        }
    }
}
