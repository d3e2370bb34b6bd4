/*
 * Drives the serial line and Ethernet editors against a freshly opened test project. Each test
 * casts the controller's view model, edits it, applies, and reads the entity back. The values
 * checked are serial baud and parity, the Modbus serial slave address, the Ethernet IP address and
 * mask, and the Modbus TCP timeout after reopening. The tests also cover the Modbus server and
 * EtherNet/IP sizes with the I/O objects they create, and a device added to the Modbus TCP I/O
 * scanner.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using System.Linq;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class CommunicationTests
    {
        [Fact]
        public void SerialLineTakesItsSettingsOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var line = plc.SerialLineConfiguration;
                // The controller edits the project's own serial line entity, so the asserts can
                // read line directly; its view model is reached through SerialLineConfiguration.
                var controller = new SerialLineController(plc.Cpu, line, 1) { AttachedView = new RecordingView() };
                var viewModel = (SerialLineViewModel)controller.SerialLineConfiguration;

                viewModel.Baud = Baud.Rs_9600;
                viewModel.Parity = Parity.None;
                // Apply must be allowed with 9600 baud and no parity before it runs.
                Assert.True((bool)Hw.Run(controller, "ApplyCommandCanExecute"));
                Hw.Run(controller, "ApplyCommandExecute");

                // The new values reach the entity only through apply.
                Assert.Equal(Baud.Rs_9600, line.Baud);
                Assert.Equal(Parity.None, line.Parity);
            }
        }

        [Fact]
        public void ModbusSerialProtocolSavesTheSlaveAddress()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var line = plc.SerialLineConfiguration;
                // Passing Protocol.Modbus yields a SerialLineProtocolModbusViewModel, which the
                // cast on the next line requires.
                var controller = new SerialLineController(false, plc, plc.Cpu, line, 1, Protocol.Modbus) { AttachedView = new RecordingView() };
                var viewModel = (SerialLineProtocolModbusViewModel)controller.SerialLineConfiguration;

                viewModel.Addressing = Addressing.Slave;
                // The slave id is entered as text and must be stored as the integer 12.
                viewModel.SlaveId = "12";
                Hw.Run(controller, "ApplyCommandExecute");

                Assert.Equal(Addressing.Slave, line.ModbusEntity.Addressing);
                Assert.Equal(12, line.ModbusEntity.SlaveId);
            }
        }

        [Fact]
        public void EthernetTakesItsAddressOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var ethernet = TestProject.Open().HardwareConfiguration.Plc.Cpu.EthernetConfiguration;
                var controller = new EthernetController(ethernet);
                var viewModel = (EthernetViewModel)controller.ViewModel;

                viewModel.IpAddress = "10.0.0.5";
                viewModel.GatewayAddress = "10.0.0.1";
                Assert.True(controller.ApplyCommandCanExecute());
                controller.ApplyCommandExecute();

                Assert.Equal("10.0.0.5", ethernet.IpAddress);
                Assert.Equal("255.0.0.0", ethernet.SubnetMask);
            }
        }

        [Fact]
        public void ModbusTimeoutIsKeptWhenTheEditorIsOpenedAgain()
        {
            using (Hw.SuspendValidation())
            {
                var modbus = TestProject.Open().HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave;
                var controller = new EthernetController(modbus) { AttachedView = new RecordingView() };
                var viewModel = (ModbusViewModel)controller.ViewModel;

                viewModel.UseTimeout = true;
                viewModel.Timeout = 10;
                controller.ApplyCommandExecute();
                // A second controller over the same entity builds a new view model, so its values
                // can only come from what apply stored in modbus.
                var reopened = (ModbusViewModel)new EthernetController(modbus) { AttachedView = new RecordingView() }.ViewModel;

                Assert.Equal(10, modbus.Timeout);
                Assert.True(reopened.UseTimeout);
                Assert.Equal(10, reopened.Timeout);
            }
        }
    
        [Fact]
        public void ModbusServerTakesItsRegistersAndSizesTheirObjectsOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var cpu = TestProject.Open().HardwareConfiguration.Plc.Cpu;
                var controller = new EthernetController(cpu.EthernetConfiguration.ModbusTcpSlave);
                var viewModel = (ModbusViewModel)controller.ViewModel;

                viewModel.ModbusMappingEnabled = true;
                // UnitId is entered as text "7" and stored as the integer 7.
                viewModel.UnitId = "7";
                // The sizes become object counts on the CPU: 12 holding registers, and 8 input
                // registers addressed from index 0, so the last one is %QWM7.
                viewModel.HoldingRegister = 12;
                viewModel.InputRegister = 8;
                Assert.True(controller.ApplyCommandCanExecute());
                controller.ApplyCommandExecute();

                var modbus = cpu.EthernetConfiguration.ModbusTcpSlave;
                Assert.True(modbus.ModbusServerEnabled);
                Assert.Equal(7, modbus.UnitId);
                Assert.Equal(12, modbus.HoldingRegister);
                Assert.Equal(12, cpu.HoldingRegisters.Count);
                Assert.Equal("%QWM7", cpu.InputRegisters.Last().Address);
            }
        }

        [Fact]
        public void EthernetIpTakesItsAssembliesAndSizesTheirObjectsOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var cpu = TestProject.Open().HardwareConfiguration.Plc.Cpu;
                var controller = new EthernetController(cpu.EthernetConfiguration.EthernetIpEntity);
                var viewModel = (EthernetIpViewModel)controller.ViewModel;

                viewModel.EthernetIpEnabled = true;
                // The input size of 4 gives four input assembly objects; the output size of 6
                // gives indexes 0 to 5, so the last output address is %QWE5.
                viewModel.InputAssemblySize = 4;
                viewModel.OutputAssemblySize = 6;
                Assert.True(controller.ApplyCommandCanExecute());
                controller.ApplyCommandExecute();

                var ethernetIp = cpu.EthernetConfiguration.EthernetIpEntity;
                Assert.True(ethernetIp.EthernetIpEnabled);
                Assert.Equal(4, ethernetIp.InputAssemblySize);
                Assert.Equal(4, cpu.InputAssemblys.Count);
                Assert.Equal("%QWE5", cpu.OutputAssemblys.Last().Address);
            }
        }

        [Fact]
        public void ModbusTcpIoScannerAddsAGenericDeviceOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var cpu = TestProject.Open().HardwareConfiguration.Plc.Cpu;
                var controller = new EthernetController(cpu.EthernetConfiguration.ModbusTcpSlave) { AttachedView = new RecordingView() };
                var viewModel = (ModbusViewModel)controller.ViewModel;

                // The scanner is switched on and the device is added to the view model first; the
                // entity's device list is read only after apply.
                viewModel.IsTcpIoScanner = true;
                viewModel.NewDeviceType = RemoteServerDeviceType.GenericDevice;
                viewModel.RemoteAddress = "10.0.0.20";
                Assert.True(viewModel.AddDeviceCommand.CanExecute(null));
                viewModel.AddDeviceCommand.Execute(null);
                controller.ApplyCommandExecute();

                // Single also checks that exactly one device reached the entity.
                var device = cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Single();
                Assert.Equal(23, device.DeviceTypeId);
                Assert.Equal("Generic device", device.DeviceTypeName);
            }
        }
    }
}
