/*
 * Checks that a status bar view model, created while offline, follows the simulated controller
 * going online and back offline. It compares the connection text and controller state with the
 * offline values it had at first, and records the property change events it raises.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class ConnectionStatusTests
    {
        [Fact]
        public void StatusBarFollowsTheSimulatedControllerOnlineAndOffline()
        {
            Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            var statusBar = new StatusBarViewModel();
            // Taken before connecting, as the offline baseline that the final asserts compare
            // against.
            string offline = statusBar.ConnectionStatusString;
            string online = null;
            var raised = new List<string>();
            statusBar.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            try
            {
                Commissioning.Connect();

                Assert.True(statusBar.IsConnected);
                online = statusBar.ConnectionStatusString;
                Assert.NotEqual(offline, online);
                Assert.NotEqual(PlcStates.Disconnected, statusBar.ControllerStatus);
                Assert.Contains("ConnectionStatusString", raised);
            }
            finally
            {
                // Disconnecting in finally means a failed assert never leaves the shared simulator
                // connected for the next test.
                Commissioning.Disconnect();
            }

            Assert.False(statusBar.IsConnected);
            Assert.Equal(offline, statusBar.ConnectionStatusString);
            Assert.Equal(PlcStates.Disconnected, statusBar.ControllerStatus);
        }
    }
}
