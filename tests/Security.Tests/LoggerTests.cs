using Solvonex.Core.Utils;

namespace Solvonex.Core.Tests;

[Collection("Serial")]
public class LoggerTests
{
    [Fact]
    public void WritesOnlyEntriesAtOrAboveMinimumLevel()
    {
        var originalOut = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Logger.MinimumLevel = LogLevel.Warning;
            Logger.Debug("debug line", "Source");
            Logger.Info("info line", "Source");
            Assert.Equal("", output.ToString());

            Logger.Warning("warning line", "Source");
            Logger.Error("error line", new InvalidOperationException("boom"), "Other");
            var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.Contains("[Warning] [Source] warning line", lines[0]);
            Assert.Contains("[Error] [Other] error line", lines[1]);
            Assert.Contains("boom", lines[1]);
        }
        finally
        {
            Logger.MinimumLevel = LogLevel.Info;
            Console.SetOut(originalOut);
        }
    }
}
