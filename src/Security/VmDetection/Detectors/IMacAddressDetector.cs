namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Interface for MAC address detection
/// </summary>
public interface IMacAddressDetector
{
    /// <summary>
    /// Returns a VM adapter first, else a physical one.
    /// </summary>
    MacAddressInfo CheckMacAddressForVm();
    List<MacAddressInfo> GetAllNetworkAdapters();
}
