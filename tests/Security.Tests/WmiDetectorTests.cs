using Solvonex.Core.Security.VmDetection.Detectors;

namespace Solvonex.Core.Tests;

[Collection("Serial")]
public class WmiDetectorTests
{
    private static WmiHardwareInfo CheckWithDmiValues(Dictionary<string, string> values)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        foreach (var (file, value) in values)
            File.WriteAllText(Path.Combine(folder, file), value + "\n");
        Environment.SetEnvironmentVariable("DMI_ID_PATH", folder);
        try
        {
            return new WmiDetector().CheckForVirtualization();
        }
        finally
        {
            Environment.SetEnvironmentVariable("DMI_ID_PATH", null);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void FindsVmwareGuestButNotPhysicalMachine()
    {
        var guest = CheckWithDmiValues(new()
        {
            ["sys_vendor"] = "VMware, Inc.",
            ["product_name"] = "VMware Virtual Platform",
            ["bios_vendor"] = "Phoenix Technologies LTD",
            ["board_vendor"] = "Intel Corporation",
        });
        var physical = CheckWithDmiValues(new()
        {
            ["sys_vendor"] = "Dell Inc.",
            ["product_name"] = "OptiPlex 7090",
            ["product_serial"] = "ABC1234",
        });

        Assert.True(guest.IsVirtual);
        Assert.Equal(new[] { "Manufacturer=VMware, Inc.", "Model=VMware Virtual Platform" }, guest.DetectedVendors);
        Assert.False(physical.IsVirtual);
        Assert.Equal(("Dell Inc.", "OptiPlex 7090", "ABC1234"), (physical.Manufacturer, physical.Model, physical.SerialNumber));
    }
}
