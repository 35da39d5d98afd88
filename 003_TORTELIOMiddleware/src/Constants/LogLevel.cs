/*
 * Log severities from least to most severe; LogHelper maps each to Serilog.
 */
namespace TORTELIO.Middleware.Constants;

public enum LogLevel
{
    Trace,
    Debug,
    Info,
    Warn,
    Error,
    Fatal
}
