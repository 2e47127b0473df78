using Solvonex.Core.Security.VmDetection.Detectors;

namespace Solvonex.Core.Tests;

public class CpuIdDetectorTests
{
    [Fact]
    public void AgreesWithKernelHypervisorFlag()
    {
        var detector = new CpuIdDetector();
        var kernelFlag = File.ReadLines("/proc/cpuinfo")
            .Any(line => line.StartsWith("flags") && line.Split(' ').Contains("hypervisor"));

        Assert.Equal(kernelFlag, detector.IsHypervisorPresent());
        Assert.Equal(kernelFlag, detector.GetHypervisorVendor() != "");
    }
}
