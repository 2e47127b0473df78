namespace Solvonex.Core.Security.VmDetection.Models;

/// <summary>
/// Types of VM detection methods
/// </summary>
public enum DetectionType
{
    /// <summary>
    /// CPUID hypervisor detection
    /// </summary>
    CpuIdHypervisor,

    /// <summary>
    /// Boot drive USB detection
    /// </summary>
    BootDriveUsb,

    /// <summary>
    /// MAC address VM detection
    /// </summary>
    MacAddressVm,

    /// <summary>
    /// WMI hardware detection
    /// </summary>
    WmiVmDetected,

    /// <summary>
    /// VM process detection
    /// </summary>
    VmProcessDetected,

    /// <summary>
    /// VM driver detection
    /// </summary>
    VmDriverDetected
}
