using System;
using System.Windows;
using TORTELIO.Middleware.Constants;
using TORTELIO.Middleware.UserControls;
using TORTELIO.Middleware.ViewModels;
using Serilog;

namespace TORTELIO.Middleware.Helpers;

/// <summary>
/// This is the logging helper class.  It writes to both a log control
/// and log file.
/// </summary>
public static class LogHelper
{
    /// <summary>
    /// Writes log items to an application collection and an optional log file.
    /// </summary>
    /// <param name="message">The log message</param>
    /// <param name="level">The severify of the message: Info, Debug, Warn, Error, etc</param>
    /// <param name="writeToFile">Will write the log to the log file if set to true</param>
    public static void Write(string message, LogLevel level = LogLevel.Info, bool writeToFile = true)
    {
        // Only add logs to the observable collection if there's an active UI.
        if (Application.Current != null)
        {
            // Invoke blocks the calling thread until the UI thread has added the entry, because
            // the ObservableCollection must only be changed on the dispatcher's thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Timestamps use local time, so entries can repeat or jump when the clock changes.
                AppState.Logs.Add(new LogViewModel()
                {
                    DateTime = DateTime.Now,
                    Level = level,
                    Message = message,
                });
            });
        }

        // It's possible not to write to the file if this gets called
        // before the app is finished loading.
        if (writeToFile)
            WriteToFile(message, level);
    }

    /// <summary>
    /// Writes a log item to a configured log file location
    /// </summary>
    /// <param name="message">Message to write</param>
    /// <param name="level">Log severity level</param>
    private static void WriteToFile(string message, LogLevel level = LogLevel.Info)
    {
        // Maps each LogLevel onto the matching Serilog level, with Trace going to Verbose. Info
        // and any unlisted value fall to Information.
        switch(level)
        {
            case LogLevel.Warn:
                // A null message is replaced by an empty string so Serilog never receives a null
                // template.
                Log.Warning(message ?? "");
                break;

            case LogLevel.Error:
                Log.Error(message ?? "");
                break;

            case LogLevel.Trace:
                Log.Verbose(message ?? "");
                break;

            case LogLevel.Debug:
                Log.Debug(message ?? "");
                break;

            case LogLevel.Fatal:
                Log.Fatal(message ?? "");
                break;

            default:
                Log.Information(message);
                break;
        }
    }
}
