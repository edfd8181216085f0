namespace BRIROZA.Services;

/// <summary>
/// Appends timestamped lines to the log file BRIROZA.log beside the program.
/// </summary>
public static class AppLog
{
    private static readonly string LogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BRIROZA.log");
    private static readonly object FileLock = new();

    /// <summary>
    /// Marks the start of the application in the log.
    /// </summary>
    public static void Initialize()
    {
        Write("Application started.");
    }

    public static void Write(string message)
    {
        lock (FileLock)
        {
            File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");
        }
    }

    public static void Write(Exception exception, string message)
    {
        Write($"{message}: {exception}");
    }
}
