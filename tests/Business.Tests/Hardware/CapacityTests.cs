/*
 * Opens a new project for the TM221C16R reference and checks how many memory bits, words and
 * constant words it has, and that double-word and constant-float entries carry the address of
 * their index.
 */
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class CapacityTests
    {
        [Fact]
        public void NewProjectHasTheMemoryObjectsOfItsController()
        {
            var software = TestProject.Open("TM221C16R").SoftwareConfiguration;

            Assert.Equal(512, software.MemoryBits.Count);
            Assert.Equal(500, software.MemoryWords.Count);
            Assert.Equal("%MD498", software.MemoryDoubleWords[498].Address);
            Assert.Equal(256, software.ConstantWords.Count);
            Assert.Equal("%KF254", software.ConstantMemoryFloats[254].Address);
        }
    }
}
