/*
 * Checks that the memory management view model, once online, starts on Backup, keeps an SD card
 * location it is given and has firmware enabled.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.MemoryManagement;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.MemoryManagement;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class MemoryManagementTests
    {
        [Fact]
        public void BackupToTheSdCardKeepsTheChosenLocation()
        {
            Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            // IsOnline is set in the initializer, so it holds before any assertion runs.
            var memory = new MemoryManagementViewModel { IsOnline = true };
            try
            {
                Assert.Equal(MemoryActionTypeEnum.Backup, memory.ActionType);

                memory.LocationFileType = LocationFileTypeEnum.SDcard;

                Assert.Equal(LocationFileTypeEnum.SDcard, memory.LocationFileType);
                Assert.True(memory.EnableFirmware);
            }
            finally
            {
                // Disposal sits in finally so it runs even when an assertion fails.
                memory.Dispose();
            }
        }
    }
}
