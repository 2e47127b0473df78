namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// A network adapter's MAC address and whether it belongs to a known VM vendor
/// </summary>
public class MacAddressInfo
{
    public string MacAddress { get; set; } = "";
    public string AdapterName { get; set; } = "";

    /// <summary>
    /// The VM vendor of the MAC prefix, or null where no prefix matched.
    /// </summary>
    public string? Vendor { get; set; }
    public bool IsPhysical { get; set; }
    public bool IsVmMac { get; set; }
}
