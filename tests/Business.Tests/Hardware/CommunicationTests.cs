using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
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
                var controller = new SerialLineController(plc.Cpu, line, 1) { AttachedView = new RecordingView() };
                var viewModel = (SerialLineViewModel)controller.SerialLineConfiguration;

                viewModel.Baud = Baud.Rs_9600;
                viewModel.Parity = Parity.None;
                Assert.True((bool)Hw.Run(controller, "ApplyCommandCanExecute"));
                Hw.Run(controller, "ApplyCommandExecute");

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
                var controller = new SerialLineController(false, plc, plc.Cpu, line, 1, Protocol.Modbus) { AttachedView = new RecordingView() };
                var viewModel = (SerialLineProtocolModbusViewModel)controller.SerialLineConfiguration;

                viewModel.Addressing = Addressing.Slave;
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
        public void ModbusServerStaysOffOnAControllerWithoutModbusMapping()
        {
            using (Hw.SuspendValidation())
            {
                var cpu = TestProject.Open().HardwareConfiguration.Plc.Cpu;
                var controller = new EthernetController(cpu.EthernetConfiguration.ModbusTcpSlave);
                var viewModel = (ModbusViewModel)controller.ViewModel;

                viewModel.ModbusMappingEnabled = true;
                viewModel.UnitId = "7";
                Assert.True(controller.ApplyCommandCanExecute());
                controller.ApplyCommandExecute();

                Assert.False(cpu.TechnicalConfiguration.SupportEthModbusMapping);
                Assert.False(cpu.EthernetConfiguration.ModbusTcpSlave.ModbusServerEnabled);
                Assert.Null(cpu.EthernetConfiguration.ModbusTcpSlave.UnitId);
                Assert.False(viewModel.ModbusMappingEnabled);
            }
        }
    }
}
