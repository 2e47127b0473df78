using Solvonex.Core.Utils;
using System.Management;

namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Detects VMs by querying WMI (Windows Management Instrumentation)
/// </summary>
public class WmiDetector : IWmiDetector
{
    /// <summary>
    /// VM-related keywords to search for in WMI values
    /// </summary>
    private static readonly string[] VM_KEYWORDS = new[]
    {
        "virtual", "vmware", "vbox", "virtualbox", "qemu", 
        "kvm", "xen", "parallels", "innotek", "microsoft corporation"
    };
    
    /// <summary>
    /// Each query catches its own errors, so one failing WMI class does not stop the others.
    /// IsVirtual is true as soon as any field matched a keyword.
    /// </summary>
    public WmiHardwareInfo CheckForVirtualization()
    {
        var info = new WmiHardwareInfo();
        
        try
        {
            CheckComputerSystem(info);
            CheckBios(info);
            CheckBaseBoard(info);
            
            // Derived only from the keyword hits; this class sets no other flag.
            info.IsVirtual = info.DetectedVendors.Any();
            
            Logger.Debug(
                $"WMI detection: IsVirtual={info.IsVirtual}, " +
                $"Manufacturer={info.Manufacturer}, Model={info.Model}, " +
                $"BIOS={info.BiosVendor}, Detected={string.Join(", ", info.DetectedVendors)}",
                "WmiDetector");
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to check WMI for virtualization", ex, "WmiDetector");
        }
        
        return info;
    }
    
    private void CheckComputerSystem(WmiHardwareInfo info)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
            foreach (ManagementObject obj in searcher.Get())
            {
                info.Manufacturer = obj["Manufacturer"]?.ToString() ?? "";
                info.Model = obj["Model"]?.ToString() ?? "";
                
                CheckForVmKeywords(info.Manufacturer, "Manufacturer", info.DetectedVendors);
                CheckForVmKeywords(info.Model, "Model", info.DetectedVendors);
                
                // Only the first instance is read. Later instances would overwrite Manufacturer
                // and Model anyway.
                break; // Usually only one instance
            }
        }
        catch (Exception ex)
        {
            Logger.Warning($"Failed to query Win32_ComputerSystem: {ex.Message}", "WmiDetector");
        }
    }
    
    private void CheckBios(WmiHardwareInfo info)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
            foreach (ManagementObject obj in searcher.Get())
            {
                info.BiosVendor = obj["Manufacturer"]?.ToString() ?? "";
                info.BiosVersion = obj["Version"]?.ToString() ?? "";
                // SerialNumber is stored as well as checked, so it shows in the result even
                // without a keyword hit.
                info.SerialNumber = obj["SerialNumber"]?.ToString() ?? "";
                
                CheckForVmKeywords(info.BiosVendor, "BIOS Vendor", info.DetectedVendors);
                CheckForVmKeywords(info.BiosVersion, "BIOS Version", info.DetectedVendors);
                CheckForVmKeywords(info.SerialNumber, "Serial", info.DetectedVendors);
                
                break;
            }
        }
        catch (Exception ex)
        {
            Logger.Warning($"Failed to query Win32_BIOS: {ex.Message}", "WmiDetector");
        }
    }
    
    private void CheckBaseBoard(WmiHardwareInfo info)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            foreach (ManagementObject obj in searcher.Get())
            {
                var product = obj["Product"]?.ToString() ?? "";
                var manufacturer = obj["Manufacturer"]?.ToString() ?? "";
                
                CheckForVmKeywords(product, "BaseBoard Product", info.DetectedVendors);
                CheckForVmKeywords(manufacturer, "BaseBoard Manufacturer", info.DetectedVendors);
                
                break;
            }
        }
        catch (Exception ex)
        {
            Logger.Warning($"Failed to query Win32_BaseBoard: {ex.Message}", "WmiDetector");
        }
    }
    
    /// <summary>
    /// Case-insensitive substring match. Each field=value pair is recorded at most once, so a value
    /// holding several keywords, such as "VMware Virtual Platform", adds a single entry.
    /// </summary>
    private void CheckForVmKeywords(string value, string fieldName, List<string> detected)
    {
        // Null, empty and whitespace values are ignored, so blank WMI fields never count as a hit.
        if (string.IsNullOrWhiteSpace(value))
            return;
        
        var lowerValue = value.ToLower();
        
        foreach (var keyword in VM_KEYWORDS)
        {
            if (lowerValue.Contains(keyword))
            {
                var detection = $"{fieldName}={value}";
                if (!detected.Contains(detection))
                {
                    detected.Add(detection);
                    Logger.Debug(
                        $"VM keyword '{keyword}' found in {fieldName}: {value}",
                        "WmiDetector");
                }
            }
        }
    }
}
