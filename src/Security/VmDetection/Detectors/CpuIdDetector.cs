using Solvonex.Core.Utils;
using System.Runtime.Intrinsics.X86;
using System.Text;

namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Detects a hypervisor through the CPUID instruction
/// </summary>
public class CpuIdDetector : ICpuIdDetector
{
    /// <summary>
    /// CPUID leaf 1, bit 31 of ECX. False where the CPU has no CPUID, as on Arm.
    /// </summary>
    public bool IsHypervisorPresent()
    {
        if (!X86Base.IsSupported)
            return false;

        var present = X86Base.CpuId(1, 0).Ecx < 0;
        Logger.Debug($"CPUID hypervisor bit: {present}", "CpuIdDetector");
        return present;
    }

    /// <summary>
    /// The 12-character signature of leaf 0x40000000 (EBX, ECX, EDX), or "" with no hypervisor.
    /// </summary>
    public string GetHypervisorVendor()
    {
        if (!IsHypervisorPresent())
            return "";

        var (_, ebx, ecx, edx) = X86Base.CpuId(0x40000000, 0);
        var bytes = new[] { ebx, ecx, edx }.SelectMany(BitConverter.GetBytes).ToArray();
        var vendor = Encoding.ASCII.GetString(bytes).TrimEnd('\0');
        Logger.Debug($"Hypervisor vendor: {vendor}", "CpuIdDetector");
        return vendor;
    }
}
