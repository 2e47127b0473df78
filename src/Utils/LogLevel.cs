namespace Solvonex.Core.Utils;

/// <summary>
/// Log severity levels
/// </summary>
public enum LogLevel
{
    /// <summary>
    /// Levels are ordered from least to most severe.
    /// </summary>
    Debug,
    Info,
    Warning,
    Error,
    Critical
}
