/*
 * Checks three ways the commissioning device list gains an entry: a remote IP typed by the user, a
 * controller reported by the Ethernet discovery archive, and a modem added through the serial line
 * dialog. Each test takes the shared device controller from Commissioning.Devices. It then checks
 * what the list selects and what is stored in the project's global properties.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Elau.Netmanage.Core;
using Elau.Netmanage.Core.Controller;
using Elau.Netmanage.Core.Controller.ControllerData;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class DeviceListTests
    {
        [Fact]
        public void RemoteIpTypedByTheUserIsListedSelectedAndKeptInTheProject()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            ConnectionDevicesController devices = Commissioning.Devices(out _);
            // The address is typed with zero-padded octets, while the expected entries have no
            // leading zeros, so it must be normalised before it is listed and stored.
            devices.ConnectionViewModel.DevicesViewModel.RemoteLookup = "192.168.001.020";

            Assert.True(devices.RemoteIpAddressesController.AddRemoteIpCommandCanExecute());
            devices.RemoteIpAddressesController.AddRemoteIpCommandExecute();

            // Adding selects the new entry; IsType also fails if the selection is a device of
            // another kind.
            var selected = Assert.IsType<NetworkCpuViewModel>(devices.SelectedDevice);
            Assert.Equal("192.168.1.20", selected.IpAddress);
            Assert.Contains(selected, devices.FilteredEthernetDevices);
            Assert.Contains("192.168.1.20", project.GlobalProperties.RemoteIpAddresses.IpAddresses);
        }

        [Fact]
        public void ControllerDiscoveredOnEthernetIsListedWithWhatItReports()
        {
            Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            ConnectionDevicesController devices = Commissioning.Devices(out _);
            var controller = new Controller("TM221-discovered", "192.0.2.77", LifeState.eOnline);
            controller[ControllerParameter.MAC_Address.ToString()] = "00:80:F4:01:02:03";
            controller[ControllerParameter.SubnetMask.ToString()] = "255.255.255.0";

            // The discovery entry is started and given the controller's data directly, so
            // GetEthernetDevice can find it without any network traffic.
            var discovery = new CoreEntry();
            discovery.StartListening();
            discovery.ControllersDataArchive.SetControllerData(new ControllerData(controller, "00:80:F4:01:02:03"));

            // The device is looked up by its IP. The MAC and subnet mask asserted are the
            // parameters set on the controller above, which shows the view model takes them from
            // the discovery data.
            NetworkCpuViewModel device = devices.GetEthernetDevice("192.0.2.77");
            Assert.NotNull(device);
            Assert.True(device.IsNetManage);
            Assert.Equal("00:80:F4:01:02:03", device.MacAddress);
            Assert.Equal("255.255.255.0", device.SubnetMask);
        }

        [Fact]
        public void ModemConfiguredInTheSerialLineDialogIsListedSelectedAndKeptInTheProject()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            ConnectionDevicesController devices = Commissioning.Devices(out CommissioningView view);
            // This callback runs inside CommissioningView's serial line dialog before OK, standing
            // in for the user's edits.
            view.SerialLineEdit = modem =>
            {
                modem.ModemPort = "COM3";
                modem.PhoneNumber = "0612345678";
            };

            Assert.True(devices.ModemDevicesController.AddModemCommandCanExecute());
            devices.ModemDevicesController.AddModemCommandExecute();

            var selected = Assert.IsType<ModemCpuViewModel>(devices.SelectedDevice);
            Assert.Contains(selected, devices.ConnectionViewModel.DevicesViewModel.LocalDevices);
            // The phone number set in the dialog must end up in the project's first modem
            // configuration.
            Assert.Equal("0612345678", project.GlobalProperties.ModemConfigurations.ModemConfigurationEntities.First().PhoneNumber);
        }
    }
}
