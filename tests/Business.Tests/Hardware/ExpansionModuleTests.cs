using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class ExpansionModuleTests
    {
        private static HardwareConfigurationController Open()
        {
            TestProject.Open();
            return new HardwareConfigurationController();
        }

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
                controller.MoveLeftCommandExecute();

                Assert.Equal(new[] { "TM3DQ16T", "TM3DI16" }, project.HardwareConfiguration.Plc.Extensions.Select(e => e.Reference));
                Assert.Equal("%I2.0", project.HardwareConfiguration.Plc.Extensions[1].DigitalInputs[0].Address);
                Assert.Equal(0, controller.SelectedIndex);
            }
        }
    }
}
