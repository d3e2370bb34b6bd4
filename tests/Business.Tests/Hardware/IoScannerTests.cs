using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class IoScannerTests
    {
        private static SerialLineController ScanSerialLine(PlcEntity plc)
        {
            var line = plc.SerialLineConfiguration;
            var settings = new SerialLineController(plc.Cpu, line, 1) { AttachedView = new RecordingView() };
            ((SerialLineViewModel)settings.SerialLineConfiguration).Protocol = Protocol.IoScanner;
            Hw.Run(settings, "ApplyCommandExecute");
            return new SerialLineController(false, plc, plc.Cpu, line, 1, Protocol.IoScanner) { AttachedView = new RecordingView() };
        }

        [Fact]
        public void SerialIoScannerAddsAGenericDeviceOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var controller = ScanSerialLine(plc);
                var scanner = (SerialLineProtocolIoScannerViewModel)controller.SerialLineConfiguration;

                scanner.NewDeviceType = IoScannerDeviceType.OtherDeviceType;
                scanner.SelectedOtherDevice = "Generic Device";
                Assert.True(scanner.AddDeviceCommand.CanExecute(null));
                scanner.AddDeviceCommand.Execute(null);
                Hw.Run(controller, "ApplyCommandExecute");

                Assert.Equal(Protocol.IoScanner, plc.SerialLineConfiguration.Protocol);
                var device = plc.SerialLineConfiguration.IoScannerEntity.Devices.Single();
                Assert.Equal("Generic Device", device.DeviceTypeName);
            }
        }
    }
}
