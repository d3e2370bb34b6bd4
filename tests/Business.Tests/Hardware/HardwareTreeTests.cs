/*
 * Checks the hardware tree that ModuleHardwareTreeController builds from the open project, and the
 * offline hardware error check. Tree tests add expansion modules, find nodes by type with a
 * depth-first search, and rename modules through the controller's rename command. They check that
 * names set on tree nodes reach the module entities and that an empty name falls back to a
 * generated one. Error tests overload the bus or mix module ranges, then read errors and 5 V bus
 * consumption from the error service's view model.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree.HardwareTreeEntities;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    [Collection("Program")]
    public class HardwareTreeTests
    {
        /// <summary>
        /// A concrete type through which the test passes an IoBusConsumption to
        /// ConsumptionController's constructor.
        /// </summary>
        private sealed class BusConsumptionController : ConsumptionController
        {
            public BusConsumptionController(IoBusConsumption consumption) : base(consumption)
            {
            }
        }

        /// <summary>
        /// Depth-first and pre-order: it returns the node itself if its type matches, else the
        /// first match among its children in order, or null when none matches. Because Select is
        /// lazy, FirstOrDefault stops after the first child subtree that yields a match.
        /// </summary>
        private static HardwareTreeItemViewModel Find(HardwareTreeItemViewModel node, ModuleHardwareTreeItemType type)
        {
            return node.Type == type ? node : node.Children.Select(child => Find(child, type)).FirstOrDefault(found => found != null);
        }

        [Fact]
        public void BuildsTheTreeOfTheProjectAndRenamesAModule()
        {
            using (Hw.SuspendValidation())
            {
                TestProject.Open();
                var hardware = new HardwareConfigurationController { DraggedDevice = new ModuleExtensionObject { Reference = "TM3DI16" }, DragOverPosition = 0 };
                hardware.AddExtensionCommandExecute();
                var controller = new ModuleHardwareTreeController();

                var cpu = controller.HardwareTreeViewModel.Items.Single(item => item.Type == ModuleHardwareTreeItemType.Cpu);
                // The extension node sits somewhere beneath the CPU node, hence the recursive
                // search rather than a look at direct children.
                var module = Find(cpu, ModuleHardwareTreeItemType.Extension);
                controller.HardwareTreeViewModel.SelectedItem = module;
                Assert.True((bool)Hw.Run(controller, "RenameDeviceCanExecute"));
                Hw.Run(controller, "RenameDeviceExecute");
                // The name is set on the tree node after the rename command; the assert below
                // reads it from the module entity.
                module.Name = "Pumps";

                Assert.NotNull(Find(cpu, ModuleHardwareTreeItemType.Ethernet));
                Assert.Equal("Pumps", hardware.CurrentProject.HardwareConfiguration.Plc.Extensions[0].Name);
            }
        }

        [Fact]
        public void ANamedModuleKeepsItsNameAndClearingItGivesTheGeneratedName()
        {
            using (Hw.SuspendValidation())
            {
                TestProject.Open();
                var hardware = new HardwareConfigurationController { DraggedDevice = new ModuleExtensionObject { Reference = "TM3DI16" }, DragOverPosition = 0 };
                hardware.AddExtensionCommandExecute();
                hardware.DraggedDevice = new ModuleExtensionObject { Reference = "TM3DI16" };
                hardware.DragOverPosition = 1;
                hardware.AddExtensionCommandExecute();
                var extensions = hardware.CurrentProject.HardwareConfiguration.Plc.Extensions;
                extensions[0].Name = "Inputs";
                extensions[1].Name = "Analogs";
                var controller = new ModuleHardwareTreeController();
                // The modules are the children of the PlcIoBus node, one per extension, indexed
                // here in chain order.
                var modules = Find(controller.HardwareTreeViewModel.Items.Single(item => item.Type == ModuleHardwareTreeItemType.Cpu), ModuleHardwareTreeItemType.PlcIoBus).Children;

                foreach (var module in modules)
                {
                    controller.HardwareTreeViewModel.SelectedItem = module;
                    Hw.Run(controller, "RenameDeviceExecute");
                }
                // Module 1 keeps "Analogs". Clearing module 0 sets its entity name to null, and
                // the node then shows the generated "Module 1", numbered from 1 for chain index 0.
                modules[1].Name = "Analogs";
                modules[0].Name = "";

                Assert.Equal("Analogs", extensions[1].Name);
                Assert.Null(extensions[0].Name);
                Assert.Equal("Module 1", modules[0].Name);
                // A freshly built tree also shows "Module 1", so the generated name does not
                // depend on the edited node's state.
                Assert.Equal("Module 1", Find(new ModuleHardwareTreeController().HardwareTreeViewModel.Items.Single(item => item.Type == ModuleHardwareTreeItemType.Cpu), ModuleHardwareTreeItemType.Extension).Name);
            }
        }

        [Fact]
        public void TooManyModulesGiveAConfigurationErrorAndTheBusConsumption()
        {
            using (Hw.SuspendValidation())
            {
                var project = TestProject.Open();
                var plc = project.HardwareConfiguration.Plc;
                // Eight TM3DI16 modules are added straight into the extension list at positions 0
                // to 7, bypassing the controller.
                for (int i = 0; i < 8; i++)
                {
                    PlcHelper.AddExpansion(new ModuleExtensionObject { Reference = "TM3DI16" }, i, 0, plc.Extensions);
                }
                var errorService = TestStart.Container.GetInstance<IHardwareErrorManagementService>();

                errorService.CheckHardwareConfigurationOffline();
                var errors = new ErrorsController(errorService.PlcViewModel);
                var consumption = new BusConsumptionController(errorService.PlcViewModel.LocalIoBusConsumption);

                // The overload must be reported at Error level, with a message naming the default
                // CPU.
                Assert.Equal(DeviceMessageLevel.Error, errors.MaxErrorLevel);
                Assert.Contains(errors.Errors, error => error.MessageContent.Contains(TestProject.DefaultCpu));
                Assert.True(errorService.HasHardwareConfigurationError);
                // Each module counts 40 on the 5 V total, so 8 × 40 = 320 against a capacity of
                // 520. Capacity is therefore enough, and the error above must come from something
                // else.
                Assert.Equal(8 * 40, consumption.Power5VTotalConsumption);
                Assert.Equal(520, consumption.Power5VCapacities);
                Assert.False(consumption.MainControllerNotEnoughtCapacity);
            }
        }
    
        [Fact]
        public void EarlierRangeModuleBesideAnExpanderIsAConfigurationError()
        {
            using (Hw.SuspendValidation())
            {
                var plc = TestProject.Open().HardwareConfiguration.Plc;
                // A single TM2DDI8DT module on its own must give no hardware configuration error.
                PlcHelper.AddExpansion(new ModuleExtensionObject { Reference = "TM2DDI8DT" }, 0, 0, plc.Extensions);
                var errorService = TestStart.Container.GetInstance<IHardwareErrorManagementService>();
                errorService.CheckHardwareConfigurationOffline();
                Assert.False(errorService.HasHardwareConfigurationError);

                // Adding TM3XTRA1 at position 1 puts an expander beside the TM2 module. That
                // pairing must raise a global error whose message mentions TM2.
                PlcHelper.AddExpansion(new ModuleExtensionObject { Reference = "TM3XTRA1" }, 1, 0, plc.Extensions);
                errorService.CheckHardwareConfigurationOffline();

                Assert.True(plc.Extensions[1].IsExpander);
                Assert.True(errorService.HasHardwareConfigurationError);
                Assert.Contains(errorService.PlcViewModel.GlobalErrors, error => error.MessageContent.Contains("TM2"));
            }
        }
    }
}
