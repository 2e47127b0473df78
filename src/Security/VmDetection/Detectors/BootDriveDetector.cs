using Solvonex.Core.Utils;

namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Detects whether the system boots from a USB drive
/// </summary>
public class BootDriveDetector : IBootDriveDetector
{
    public bool IsBootDriveUsb()
    {
        return GetBootDriveInfo().IsUsb;
    }

    /// <summary>
    /// Reads the drive that holds the system folder, or the root "/" where there is none. On failure
    /// the error is logged and the info is returned as far as it got.
    /// </summary>
    public BootDriveInfo GetBootDriveInfo()
    {
        var info = new BootDriveInfo();

        try
        {
            var root = Path.GetPathRoot(Environment.SystemDirectory);
            info.DriveName = string.IsNullOrEmpty(root) ? "/" : root;

            var drive = new DriveInfo(info.DriveName);
            info.DriveType = drive.DriveType;
            info.IsUsb = drive.DriveType == DriveType.Removable;

            Logger.Debug($"Boot drive: {info.DriveName}, Type: {info.DriveType}, IsUsb: {info.IsUsb}", "BootDriveDetector");
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to read boot drive", ex, "BootDriveDetector");
        }

        return info;
    }
}
