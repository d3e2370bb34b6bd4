using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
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
            devices.ConnectionViewModel.DevicesViewModel.RemoteLookup = "192.168.001.020";

            Assert.True(devices.RemoteIpAddressesController.AddRemoteIpCommandCanExecute());
            devices.RemoteIpAddressesController.AddRemoteIpCommandExecute();

            var selected = Assert.IsType<NetworkCpuViewModel>(devices.SelectedDevice);
            Assert.Equal("192.168.1.20", selected.IpAddress);
            Assert.Contains(selected, devices.FilteredEthernetDevices);
            Assert.Contains("192.168.1.20", project.GlobalProperties.RemoteIpAddresses.IpAddresses);
        }

        [Fact]
        public void ModemConfiguredInTheSerialLineDialogIsListedSelectedAndKeptInTheProject()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            ConnectionDevicesController devices = Commissioning.Devices(out CommissioningView view);
            view.SerialLineEdit = modem =>
            {
                modem.ModemPort = "COM3";
                modem.PhoneNumber = "0612345678";
            };

            Assert.True(devices.ModemDevicesController.AddModemCommandCanExecute());
            devices.ModemDevicesController.AddModemCommandExecute();

            var selected = Assert.IsType<ModemCpuViewModel>(devices.SelectedDevice);
            Assert.Contains(selected, devices.ConnectionViewModel.DevicesViewModel.LocalDevices);
            Assert.Equal("0612345678", project.GlobalProperties.ModemConfigurations.ModemConfigurationEntities.First().PhoneNumber);
        }
    }
}
