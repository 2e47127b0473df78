namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Interface for CPUID detection
/// </summary>
public interface ICpuIdDetector
{
    /// <summary>
    /// Reports whether the CPU signals a hypervisor.
    /// </summary>
    bool IsHypervisorPresent();
    string GetHypervisorVendor();
}
