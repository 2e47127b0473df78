using Solvonex.Core.Utils;
using System.Diagnostics;

namespace Solvonex.Core.Security.VmDetection.Detectors;

/// <summary>
/// Detects VM-specific processes and drivers
/// </summary>
public class ProcessDetector : IProcessDetector
{
    /// <summary>
    /// Known VM-related process names
    /// </summary>
    private static readonly HashSet<string> VM_PROCESSES = new(StringComparer.OrdinalIgnoreCase)
    {
        // VMware
        "vmtoolsd.exe",
        "vmwaretray.exe",
        "vmwareuser.exe",
        "vmacthlp.exe",
        "vmware.exe",
        "vmount2.exe",
        "vmusrvc.exe",
        "vmsrvc.exe",
        
        // VirtualBox
        "vboxservice.exe",
        "vboxtray.exe",
        "vboxcontrol.exe",
        
        // Parallels
        "prl_tools.exe",
        "prl_cc.exe",
        
        // Xen
        "xenservice.exe",
    };
    
    /// <summary>
    /// Known VM-related driver names
    /// </summary>
    private static readonly HashSet<string> VM_DRIVERS = new(StringComparer.OrdinalIgnoreCase)
    {
        // VMware
        "vmmouse",
        "vmhgfs",
        "vmci",
        "vmxnet",
        "vmx_svga",
        "vmusbmouse",
        
        // VirtualBox
        "vboxguest",
        "vboxmouse",
        "vboxsf",
        "vboxvideo",
        
        // Parallels
        "prl_fs",
        "prl_tg",
        
        // Xen
        "xenevtchn",
        "xenvbd",
    };
    
    /// <summary>
    /// Returns names without the ".exe" suffix, one entry per matching process, so duplicates
    /// appear when several instances run.
    /// </summary>
    public List<string> FindVmProcesses()
    {
        var detectedProcesses = new List<string>();
        
        try
        {
            var runningProcesses = Process.GetProcesses();
            
            foreach (var process in runningProcesses)
            {
                // Reading a process can throw if it exits mid-scan or access is denied; this skips
                // that process and keeps scanning the rest.
                try
                {
                    // ProcessName carries no extension, so ".exe" is appended to match the entries
                    // in VM_PROCESSES.
                    var processName = process.ProcessName + ".exe";
                    
                    if (VM_PROCESSES.Contains(processName))
                    {
                        detectedProcesses.Add(process.ProcessName);
                        Logger.Debug($"VM process detected: {process.ProcessName}", "ProcessDetector");
                    }
                }
                catch
                {
                    // Access denied or process already exited
                    continue;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to enumerate processes", ex, "ProcessDetector");
        }
        
        return detectedProcesses;
    }
    
    /// <summary>
    /// Scans only the top level of the system drivers folder for .sys files whose base name is
    /// listed. It returns an empty list if the folder is missing or unreadable.
    /// </summary>
    public List<string> FindVmDrivers()
    {
        var detectedDrivers = new List<string>();
        
        try
        {
            var systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            var driversPath = Path.Combine(systemDir, "drivers");
            
            if (Directory.Exists(driversPath))
            {
                var driverFiles = Directory.GetFiles(driversPath, "*.sys", SearchOption.TopDirectoryOnly);
                
                foreach (var driverFile in driverFiles)
                {
                    var driverName = Path.GetFileNameWithoutExtension(driverFile).ToLower();
                    
                    if (VM_DRIVERS.Contains(driverName))
                    {
                        detectedDrivers.Add(driverName);
                        Logger.Debug($"VM driver detected: {driverName}.sys", "ProcessDetector");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Failed to scan drivers", ex, "ProcessDetector");
        }
        
        return detectedDrivers;
    }
}
