/*
 * Exercises the hardware configuration controller on a freshly opened test project. Modules are
 * added by setting a dragged device and drop position, then running the add command. The tests
 * move a module left, replace a module onto the last one, place and remove a cartridge, re-check
 * the CPU with a cartridge present, and convert a replaced serial cartridge's settings. The
 * asserts follow chain order, the selected index, and generated I/O addresses that track each
 * module's position.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class ExpansionModuleTests
    {
        /// <summary>
        /// The project is opened before the controller is built; tests read that project back
        /// through controller.CurrentProject.
        /// </summary>
        private static HardwareConfigurationController Open()
        {
            TestProject.Open();
            return new HardwareConfigurationController();
        }

        /// <summary>
        /// The dragged device and drop position are set before running the add command; position 0
        /// then 1 gives the chain order asserted below.
        /// </summary>
        private static void Add(HardwareConfigurationController controller, string reference, int position)
        {
            controller.DraggedDevice = new ModuleExtensionObject { Reference = reference };
            controller.DragOverPosition = position;
            controller.AddExtensionCommandExecute();
        }

        [Fact]
        public void AddsModulesWithTheirIoAndMovesThem()
        {
            using (Hw.SuspendValidation())
            {
                var controller = Open();
                ProjectDescriptor project = controller.CurrentProject;

                Add(controller, "TM3DI16", 0);
                Add(controller, "TM3DQ16T", 1);

                Assert.Equal(new[] { "TM3DI16", "TM3DQ16T" }, project.HardwareConfiguration.Plc.Extensions.Select(e => e.Reference));
                Assert.Equal(16, project.HardwareConfiguration.Plc.Extensions[0].DigitalInputs.Count);
                Assert.Equal("%I1.0", project.HardwareConfiguration.Plc.Extensions[0].DigitalInputs[0].Address);

                controller.SelectedIndex = 1;
                // Moving index 1 left swaps it with index 0, and the selection follows the moved
                // module to 0.
                controller.MoveLeftCommandExecute();

                Assert.Equal(new[] { "TM3DQ16T", "TM3DI16" }, project.HardwareConfiguration.Plc.Extensions.Select(e => e.Reference));
                Assert.Equal("%I2.0", project.HardwareConfiguration.Plc.Extensions[1].DigitalInputs[0].Address);
                Assert.Equal(0, controller.SelectedIndex);
            }
        }

        [Fact]
        public void MovingAModuleOntoTheLastModuleLeavesTheChainWhole()
        {
            using (Hw.SuspendValidation())
            {
                var controller = Open();
                var extensions = controller.CurrentProject.HardwareConfiguration.Plc.Extensions;
                Add(controller, "TM3DI16", 0);
                Add(controller, "TM3DQ16T", 1);

                // The first module is dragged to position 1 and replaced onto the last module; the
                // chain must keep both modules in their original order, with none lost or doubled.
                controller.SelectedIndex = 0;
                controller.DraggedDevice = extensions[0];
                controller.DragOverPosition = 1;
                controller.ReplaceExpansion(true, extensions[1]);

                Assert.Equal(new[] { "TM3DI16", "TM3DQ16T" }, extensions.Select(e => e.Reference));
            }
        }
    
        [Fact]
        public void PlacesACartridgeWithItsIoAndRemovesIt()
        {
            using (Hw.SuspendValidation())
            {
                var controller = Open();
                var plc = controller.CurrentProject.HardwareConfiguration.Plc;

                controller.DraggedDevice = new CartridgeObject { Reference = "TMC2AI2" };
                // Position 100 places the cartridge in Cartridge1, and its analog input addresses
                // carry .100; selecting index 100 later targets the same cartridge for removal.
                controller.DragOverPosition = 100;
                Hw.Run(controller, "PlaceCartridgeCommandExecute");

                Assert.Equal("TMC2AI2", plc.Cartridge1.Reference);
                Assert.Equal("%IW0.100", plc.Cartridge1.AnalogInputs[0].Address);

                controller.SelectedIndex = 100;
                Hw.Run(controller, "RemoveDeviceCommandExecute");

                Assert.Null(plc.Cartridge1);
                // Removing the selected cartridge clears the slot and resets the selection to -1.
                Assert.Equal(-1, controller.SelectedIndex);
            }
        }

        [Fact]
        public void ProjectWithACartridgeKeepsItWhenItsControllerIsChecked()
        {
            using (Hw.SuspendValidation())
            {
                var controller = Open();
                var project = controller.CurrentProject;
                controller.DraggedDevice = new CartridgeObject { Reference = "TMC2AI2" };
                controller.DragOverPosition = 100;
                Hw.Run(controller, "PlaceCartridgeCommandExecute");

                // Re-checking the project against its own CPU reference must keep the cartridge
                // and report one cartridge slot.
                PlcHelper.CheckCpu(project.HardwareConfiguration.Plc.Cpu.Reference, project);

                Assert.Equal("TMC2AI2", project.HardwareConfiguration.Plc.Cartridge1.Reference);
                Assert.Equal(1, project.HardwareConfiguration.Plc.Cpu.MaxCartridge);
            }
        }

        [Fact]
        public void ReplacedSerialCartridgeKeepsTheSerialLineSettings()
        {
            using (Hw.SuspendValidation())
            {
                var project = TestProject.Open();
                PlcHelper.AddCartridge("TMC2SL1", project, 100, false);
                var previous = project.HardwareConfiguration.Plc.Cartridge1;
                previous.AdditionalSerialLineConfiguration.ResponseTime = 77;
                // The second project gets the same cartridge with fresh settings, so the 77 set on
                // the previous one can only arrive through conversion.
                var modifiedProject = new ProjectDescriptor(false);
                PlcHelper.AddCartridge("TMC2SL1", modifiedProject, 100, false);
                var modified = modifiedProject.HardwareConfiguration.Plc.Cartridge1;

                var changing = new CartridgeChanging(previous, modified);
                changing.Analyze();
                // All conversion kinds are applied here, not only the configuration kind.
                changing.ApplyConversion(ConversionType.All);

                Assert.True(changing.AtLeastOneConversion);
                Assert.Equal(77, modified.AdditionalSerialLineConfiguration.ResponseTime);
            }
        }
    }
}
