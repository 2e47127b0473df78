namespace Solvonex.Core.Utils;

/// <summary>
/// Writes log lines to the console
/// </summary>
public static class Logger
{
    /// <summary>
    /// Entries below this level are dropped.
    /// </summary>
    public static LogLevel MinimumLevel { get; set; } = LogLevel.Info;

    public static void Debug(string message, string source) => Write(LogLevel.Debug, message, source);

    public static void Info(string message, string source) => Write(LogLevel.Info, message, source);

    public static void Warning(string message, string source) => Write(LogLevel.Warning, message, source);

    public static void Error(string message, Exception exception, string source) =>
        Write(LogLevel.Error, $"{message}: {exception.Message}", source);

    private static void Write(LogLevel level, string message, string source)
    {
        if (level < MinimumLevel)
            return;

        Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] [{source}] {message}");
    }
}
