namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Interface for WMI hardware detection
/// </summary>
public interface IWmiDetector
{
    /// <summary>
    /// Aggregates manufacturer, BIOS and board keyword matches.
    /// </summary>
    WmiHardwareInfo CheckForVirtualization();
}
