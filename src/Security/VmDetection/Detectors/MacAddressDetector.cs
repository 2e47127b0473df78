using Solvonex.Core.Utils;
using System.Net.NetworkInformation;

namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Detects VMs by examining network adapter MAC addresses
/// </summary>
public class MacAddressDetector : IMacAddressDetector
{
    /// <summary>
    /// Known VM MAC address prefixes (OUI - Organizationally Unique Identifier)
    /// </summary>
    private static readonly Dictionary<string, string> VM_MAC_PREFIXES = new()
    {
        // VMware
        ["00:05:69"] = "VMware",
        ["00:0C:29"] = "VMware",
        ["00:1C:14"] = "VMware",
        ["00:50:56"] = "VMware",
        
        // VirtualBox
        ["08:00:27"] = "VirtualBox",
        ["0A:00:27"] = "VirtualBox",
        
        // Hyper-V
        ["00:15:5D"] = "Hyper-V",
        
        // Xen
        ["00:16:3E"] = "Xen",
        
        // KVM/QEMU
        ["52:54:00"] = "KVM/QEMU",
        ["54:52:00"] = "QEMU",
        
        // Parallels
        ["00:1C:42"] = "Parallels",
        
        // Virtual PC, and Hyper-V on the same prefix
        ["00:03:FF"] = "Virtual PC/Hyper-V",
    };
    
    /// <summary>
    /// Prefers any adapter flagged as a VM over physical ones, so a single virtual adapter decides
    /// the result. With no match it returns an empty MacAddressInfo rather than null.
    /// </summary>
    public MacAddressInfo CheckMacAddressForVm()
    {
        var adapters = GetAllNetworkAdapters();
        
        // Return first VM adapter found, or first physical adapter
        var vmAdapter = adapters.FirstOrDefault(a => a.IsVmMac);
        if (vmAdapter != null)
            return vmAdapter;
        
        // Only Ethernet and Wi-Fi adapters count as physical here; other types such as tunnels are
        // listed but never returned as the fallback.
        var physicalAdapter = adapters.FirstOrDefault(a => a.IsPhysical);
        return physicalAdapter ?? new MacAddressInfo();
    }
    
    /// <summary>
    /// Lists every adapter that is up and has a hardware address. On enumeration failure the error
    /// is logged and the adapters gathered so far are returned; it never throws.
    /// </summary>
    public List<MacAddressInfo> GetAllNetworkAdapters()
    {
        var adapters = new List<MacAddressInfo>();
        
        try
        {
            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            
            foreach (var ni in networkInterfaces)
            {
                // Skip loopback and disabled adapters
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                    ni.OperationalStatus != OperationalStatus.Up)
                    continue;
                
                var physicalAddress = ni.GetPhysicalAddress();
                // Some interface types report an empty hardware address, and these have nothing to
                // compare.
                if (physicalAddress == null || physicalAddress.GetAddressBytes().Length == 0)
                    continue;
                
                var macString = BitConverter.ToString(physicalAddress.GetAddressBytes()).Replace('-', ':');
                var macPrefix = macString.Length >= 8 ? macString.Substring(0, 8) : macString;
                
                var adapterInfo = new MacAddressInfo
                {
                    MacAddress = macString,
                    AdapterName = ni.Name,
                    IsPhysical = ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet || 
                                 ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                };
                
                // Check against known VM prefixes
                if (VM_MAC_PREFIXES.TryGetValue(macPrefix, out var vendor))
                {
                    adapterInfo.IsVmMac = true;
                    adapterInfo.Vendor = vendor;
                }
                
                // Non-VM adapters are kept too, so callers can choose a physical fallback.
                adapters.Add(adapterInfo);
                
                Logger.Debug(
                    $"Network adapter: {ni.Name}, MAC: {macString}, " +
                    $"Type: {ni.NetworkInterfaceType}, IsVM: {adapterInfo.IsVmMac}, " +
                    $"Vendor: {adapterInfo.Vendor ?? "N/A"}",
                    "MacAddressDetector");
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to enumerate network adapters", ex, "MacAddressDetector");
        }
        
        return adapters;
    }
}
