using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests
{
    /// <summary>
    /// The tests share the program's single context and service locator: they run one after the other.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }
}
