namespace Solvonex.Core.Security.VmDetection.Models;

/// <summary>
/// Severity levels for detection results
/// </summary>
public enum DetectionSeverity
{
    /// <summary>
    /// Critical - Immediate shutdown required
    /// </summary>
    Critical,

    /// <summary>
    /// High - Strong indicator of compromise
    /// </summary>
    High,

    /// <summary>
    /// Medium - Moderate indicator
    /// </summary>
    Medium,

    /// <summary>
    /// Low - Weak indicator or informational
    /// </summary>
    Low
}
