using Solvonex.Core.Security.VmDetection.Detectors;

namespace Solvonex.Core.Tests;

public class BootDriveDetectorTests
{
    [Fact]
    public void ReportsRootDrive()
    {
        var detector = new BootDriveDetector();

        var info = detector.GetBootDriveInfo();

        Assert.Equal("/", info.DriveName);
        Assert.Equal(new DriveInfo("/").DriveType, info.DriveType);
        Assert.Equal(info.IsUsb, detector.IsBootDriveUsb());
    }
}
