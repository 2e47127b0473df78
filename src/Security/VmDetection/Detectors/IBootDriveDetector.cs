namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Interface for boot drive detection
/// </summary>
public interface IBootDriveDetector
{
    /// <summary>
    /// Reports whether the system boots from a USB drive.
    /// </summary>
    bool IsBootDriveUsb();
    BootDriveInfo GetBootDriveInfo();
}
