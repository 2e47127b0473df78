namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Hardware values read from WMI and the VM keywords found in them
/// </summary>
public class WmiHardwareInfo
{
    public string Manufacturer { get; set; } = "";
    public string Model { get; set; } = "";
    public string BiosVendor { get; set; } = "";
    public string BiosVersion { get; set; } = "";
    public string SerialNumber { get; set; } = "";

    /// <summary>
    /// Each matched value as "field=value".
    /// </summary>
    public List<string> DetectedVendors { get; set; } = new();
    public bool IsVirtual { get; set; }
}
