namespace _torveRen.Common.Log;

/// <summary>
/// Writes the library's log lines to the host's console: messages to standard output, errors and
/// exceptions to standard error.
/// </summary>
public static class Logger
{
    public enum LogLevel
    {
        INFO,
        WARNING,
        ERROR,
        Error
    }

    public enum Application
    {
        ALIVE,
        DAL,
        WEB_APP,
        API
    }

    public static void CaptureMessage(string message, LogLevel level = LogLevel.INFO, Application application = Application.DAL)
    {
        Write(level, application, message);
    }

    public static void CaptureException(Exception exception, LogLevel level, Application application)
    {
        Write(level, application, exception?.ToString());
    }

    private static void Write(LogLevel level, Application application, string text)
    {
        var line = $"{DateTime.UtcNow:O} [{level.ToString().ToUpperInvariant()}] [{application}] {text}";
        if (level == LogLevel.ERROR || level == LogLevel.Error)
            Console.Error.WriteLine(line);
        else
            Console.WriteLine(line);
    }
}
