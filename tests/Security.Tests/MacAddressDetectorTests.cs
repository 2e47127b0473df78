using Solvonex.Core.Security.VmDetection.Detectors;
using System.Text.RegularExpressions;

namespace Solvonex.Core.Tests;

public class MacAddressDetectorTests
{
    [Fact]
    public void ListsAdaptersInColonFormAndReturnsOneOfThem()
    {
        var detector = new MacAddressDetector();

        var adapters = detector.GetAllNetworkAdapters();
        var result = detector.CheckMacAddressForVm();

        Assert.All(adapters, a => Assert.Matches(new Regex("^[0-9A-F]{2}(:[0-9A-F]{2})+$"), a.MacAddress));
        var candidates = adapters.Where(a => a.IsVmMac || a.IsPhysical).ToList();
        if (candidates.Count == 0)
            Assert.Equal("", result.MacAddress);
        else
            Assert.Contains(result.MacAddress, candidates.Select(a => a.MacAddress));
    }
}
