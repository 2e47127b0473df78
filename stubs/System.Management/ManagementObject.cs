// Stand-in for Windows' WMI (System.Management): one instance read by ManagementObjectSearcher.
namespace System.Management;

/// <summary>
/// A WMI instance with its property values
/// </summary>
public class ManagementObject
{
    private readonly Dictionary<string, string?> _properties;

    public ManagementObject(Dictionary<string, string?> properties)
    {
        _properties = properties;
    }

    /// <summary>
    /// The property's value, or null where it is unknown or could not be read.
    /// </summary>
    public object? this[string propertyName] => _properties.GetValueOrDefault(propertyName);
}
