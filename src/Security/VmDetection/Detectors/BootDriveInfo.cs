namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// The drive the system boots from
/// </summary>
public class BootDriveInfo
{
    public string DriveName { get; set; } = "";
    public DriveType DriveType { get; set; }
    public bool IsUsb { get; set; }
}
