// Stand-in for Windows' WMI (System.Management) on machines without it. It answers
// "SELECT * FROM <class>" for Win32_ComputerSystem, Win32_BIOS and Win32_BaseBoard from the SMBIOS
// values under /sys/class/dmi/id, or the folder named by the environment variable DMI_ID_PATH.
namespace System.Management;

/// <summary>
/// Runs a WMI query against the machine's SMBIOS values
/// </summary>
public class ManagementObjectSearcher : IDisposable
{
    /// <summary>
    /// For each class answered, its WMI property names and the DMI files that hold their values
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> CLASS_FILES = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Win32_ComputerSystem"] = new() { ["Manufacturer"] = "sys_vendor", ["Model"] = "product_name" },
        ["Win32_BIOS"] = new() { ["Manufacturer"] = "bios_vendor", ["Version"] = "bios_version", ["SerialNumber"] = "product_serial" },
        ["Win32_BaseBoard"] = new() { ["Manufacturer"] = "board_vendor", ["Product"] = "board_name" },
    };

    private readonly string _className;

    public ManagementObjectSearcher(string queryString)
    {
        _className = queryString.Split(' ', StringSplitOptions.RemoveEmptyEntries).Last();
    }

    /// <summary>
    /// One instance of the queried class, or none where the DMI folder is missing.
    /// </summary>
    public IEnumerable<ManagementObject> Get()
    {
        var folder = Environment.GetEnvironmentVariable("DMI_ID_PATH") ?? "/sys/class/dmi/id";
        if (!Directory.Exists(folder))
            yield break;

        var properties = CLASS_FILES[_className].ToDictionary(p => p.Key, p => ReadValue(Path.Combine(folder, p.Value)));
        yield return new ManagementObject(properties);
    }

    private static string? ReadValue(string path)
    {
        try
        {
            return File.ReadAllText(path).Trim();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    public void Dispose()
    {
    }
}
