namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Interface for process and driver detection
/// </summary>
public interface IProcessDetector
{
    /// <summary>
    /// Both return the matched names, or empty lists.
    /// </summary>
    List<string> FindVmProcesses();
    List<string> FindVmDrivers();
}
