/*
 * One log entry's time, severity and text; its setters raise no change notification.
 */
using System;
using TORTELIO.Middleware.Constants;
using TORTELIO.Middleware.Helpers;

namespace TORTELIO.Middleware.ViewModels;

public class LogViewModel : PropertyChangedBase
{
    public DateTime DateTime { get; set; }
    public LogLevel Level { get; set; }
    public string Message { get; set; } = null!;
}
