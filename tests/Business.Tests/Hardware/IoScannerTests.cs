/*
 * Tests the serial line IO scanner editor against the shared test project. The line is first
 * switched to the IO scanner protocol and applied. A second controller then edits the devices, and
 * the tests check the PlcEntity after that controller's apply command runs. Devices, channel
 * registers and the modules behind a bus coupler are all read back from the entities.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class IoScannerTests
    {
        /// <summary>
        /// The settings controller writes the IO scanner protocol into the line configuration
        /// first. Only after that is the returned controller built with Protocol.IoScanner, and its
        /// SerialLineConfiguration is the IO scanner view model that the tests cast to. Both
        /// controllers get a RecordingView, so any question is answered Yes without a window.
        /// </summary>
        private static SerialLineController ScanSerialLine(PlcEntity plc)
        {
            var line = plc.SerialLineConfiguration;
            var settings = new SerialLineController(plc.Cpu, line, 1) { AttachedView = new RecordingView() };
            ((SerialLineViewModel)settings.SerialLineConfiguration).Protocol = Protocol.IoScanner;
            Hw.Run(settings, "ApplyCommandExecute");
            return new SerialLineController(false, plc, plc.Cpu, line, 1, Protocol.IoScanner) { AttachedView = new RecordingView() };
        }

        /// <summary>
        /// The IO scanner of <paramref name="controller"/>, set to add generic devices.
        /// </summary>
        private static SerialLineProtocolIoScannerViewModel GenericDeviceScanner(SerialLineController controller)
        {
            var scanner = (SerialLineProtocolIoScannerViewModel)controller.SerialLineConfiguration;
            scanner.NewDeviceType = IoScannerDeviceType.OtherDeviceType;
            // A device added afterwards takes this text as its DeviceTypeName, as the first test
            // asserts on the entity.
            scanner.SelectedOtherDevice = "Generic Device";
            return scanner;
        }

        [Fact]
        public void SerialIoScannerAddsAGenericDeviceOnApply()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var controller = ScanSerialLine(plc);
                var scanner = GenericDeviceScanner(controller);

                // The device is checked on the IoScannerEntity after the controller's apply, when
                // the edited configuration has been written back.
                Assert.True(scanner.AddDeviceCommand.CanExecute(null));
                scanner.AddDeviceCommand.Execute(null);
                Hw.Run(controller, "ApplyCommandExecute");

                Assert.Equal(Protocol.IoScanner, plc.SerialLineConfiguration.Protocol);
                var device = plc.SerialLineConfiguration.IoScannerEntity.Devices.Single();
                Assert.Equal("Generic Device", device.DeviceTypeName);
            }
        }

        [Fact]
        public void DeletingOneOfTwoDevicesOfTheSameNameLetsTheOtherBeApplied()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var controller = ScanSerialLine(plc);
                var scanner = GenericDeviceScanner(controller);
                scanner.AddDeviceCommand.Execute(null);
                scanner.AddDeviceCommand.Execute(null);
                // Giving the second device the first device's name makes the scanner invalid.
                // Deleting the duplicate must make it valid again, so the apply can execute and
                // stores one device.
                scanner.Devices[1].DeviceName = scanner.Devices[0].DeviceName;
                Assert.False(scanner.IsValid);

                scanner.SelectedDevice = scanner.Devices[1];
                scanner.DeleteDeviceCommand.Execute(null);

                Assert.True((bool)Hw.Run(controller, "ApplyCommandCanExecute"));
                Hw.Run(controller, "ApplyCommandExecute");
                Assert.Single(plc.SerialLineConfiguration.IoScannerEntity.Devices);
            }
        }
    
        [Fact]
        public void DeviceChannelsAndInitRequestsAreSavedWithTheirAddresses()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var controller = ScanSerialLine(plc);
                var scanner = GenericDeviceScanner(controller);
                scanner.AddDeviceCommand.Execute(null);
                var device = scanner.Devices.Single();

                // A channel is added and its assistant applied, and one init request is added, all
                // before the controller's apply. The saved device then holds one of each, and the
                // line's input registers start with %IWN.
                Assert.True(device.ChannelsAssistantViewModel.AddChannelCommand.CanExecute(null));
                device.ChannelsAssistantViewModel.AddChannelCommand.Execute(null);
                device.ChannelsAssistantViewModel.ApplyChannelsAssistantCommand.Execute(null);
                Assert.True(device.InitRequestsAssistantViewModel.AddInitRequestCommand.CanExecute(null));
                device.InitRequestsAssistantViewModel.AddInitRequestCommand.Execute(null);
                Hw.Run(controller, "ApplyCommandExecute");

                var entity = plc.SerialLineConfiguration.IoScannerEntity;
                Assert.Single(entity.Devices.Single().Channels);
                Assert.Single(entity.Devices.Single().InitRequests);
                Assert.NotEmpty(entity.RegisterInputsIoScanner);
                Assert.StartsWith("%IWN", entity.RegisterInputsIoScanner[0].Address);
            }
        }

        [Fact]
        public void ARenumberedDeviceKeepsItsChannelRegisters()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                var controller = ScanSerialLine(plc);
                var scanner = GenericDeviceScanner(controller);
                scanner.AddDeviceCommand.Execute(null);
                scanner.AddDeviceCommand.Execute(null);
                var second = scanner.Devices[1];
                second.ChannelsAssistantViewModel.AddChannelCommand.Execute(null);
                // A read length of 102 on the second device's channel gives it 102 input
                // registers. Once the first device is deleted and the change applied again, the
                // list must still hold 102 distinct addresses, including %IWN100.0.101, so the
                // move leaves neither duplicates nor lost registers.
                second.ChannelsAssistantViewModel.Channels[0].ChannelAdvancedAssistantViewModel.ReadLength = "102";
                Hw.Run(controller, "ApplyCommandExecute");

                scanner.SelectedDevice = scanner.Devices[0];
                scanner.DeleteDeviceCommand.Execute(null);
                Hw.Run(controller, "ApplyCommandExecute");

                var registers = plc.SerialLineConfiguration.IoScannerEntity.RegisterInputsIoScanner.Select(r => r.Address).ToList();
                Assert.Equal(102, registers.Distinct().Count());
                Assert.Contains("%IWN100.0.101", registers);
            }
        }

        [Fact]
        public void ModulesAreAddedBehindASerialBusCoupler()
        {
            using (Hw.SuspendValidation())
            {
                var project = TestProject.Open();
                var plc = project.HardwareConfiguration.Plc;
                var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
                // AllowProjectReload is set only around the management level change and cleared
                // right after, so the flag isn't left on for later tests.
                context.ApplicationContext.AllowProjectReload = true;
                project.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                context.ApplicationContext.AllowProjectReload = false;
                var tree = new ModuleHardwareTreeController();
                var controller = ScanSerialLine(plc);
                var scanner = (SerialLineProtocolIoScannerViewModel)controller.SerialLineConfiguration;
                scanner.NewDeviceType = IoScannerDeviceType.OtherDeviceType;
                scanner.SelectedOtherDevice = "TM3BCSL";
                Assert.True(scanner.AddDeviceCommand.CanExecute(null));
                scanner.AddDeviceCommand.Execute(null);
                Hw.Run(controller, "ApplyCommandExecute");
                // Reloading builds the serial line device view models. The coupler is the single
                // one reached through the hardware error management service's PLC view model.
                tree.HardwareTreeViewModel.ReloadSerialLineTreeView(true);
                var errors = TestStart.Container.GetInstance<IHardwareErrorManagementService>();
                var coupler = errors.PlcViewModel.SerialLineDevicesViewModel.Single();

                // Dropping a TM3DI16 at position 0 onto the selected coupler must show the bus
                // coupler and add nothing to the PLC's own extensions. Instead the module goes
                // under the coupler, with its 16 digital inputs.
                var hardware = new HardwareConfigurationController { SelectedDeviceEntityViewModel = coupler };
                hardware.DraggedDevice = new ModuleExtensionObject { Reference = "TM3DI16" };
                hardware.DragOverPosition = 0;
                hardware.AddExtensionCommandExecute();

                Assert.True(hardware.ShowBusCoupler);
                Assert.Empty(plc.Extensions);
                var module = coupler.SerialLineIoScannerDeviceEntity.ModulesExtensionObject.Single();
                Assert.Equal("TM3DI16", module.Reference);
                Assert.Equal(16, module.DigitalInputs.Count);
            }
        }
    }
}
