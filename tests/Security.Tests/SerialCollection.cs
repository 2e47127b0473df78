namespace Solvonex.Core.Tests;

/// <summary>
/// Tests that change the console output, the working folder or the environment run alone
/// </summary>
[CollectionDefinition("Serial", DisableParallelization = true)]
public class SerialCollection
{
}
