using Solvonex.Core.Security.VmDetection.Detectors;
using System.Diagnostics;

namespace Solvonex.Core.Tests;

[Collection("Serial")]
public class ProcessDetectorTests
{
    [Fact]
    public void FindsRunningVmToolWithoutExeSuffix()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var executable = Path.Combine(folder, "vboxservice");
        File.Copy("/bin/sleep", executable);
        using var process = Process.Start(executable, "30");
        try
        {
            Assert.Contains("vboxservice", new ProcessDetector().FindVmProcesses());
        }
        finally
        {
            process.Kill();
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void FindsListedDriversInDriversFolder()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "drivers"));
        File.WriteAllText(Path.Combine(folder, "drivers", "VBoxGuest.sys"), "");
        File.WriteAllText(Path.Combine(folder, "drivers", "other.sys"), "");
        var originalDirectory = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        try
        {
            Assert.Equal(new[] { "vboxguest" }, new ProcessDetector().FindVmDrivers());
        }
        finally
        {
            Directory.SetCurrentDirectory(originalDirectory);
            Directory.Delete(folder, true);
        }
    }
}
