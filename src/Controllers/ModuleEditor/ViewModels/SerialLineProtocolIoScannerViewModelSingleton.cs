using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class SerialLineProtocolIoScannerViewModelSingleton
    {
        public static SerialLineProtocolIoScannerViewModel MainInstanceSerialLine;

        /// <summary>
        /// Starts the process for editing a serial line, configuring the modbus serial line and loading the main ViewModel
        /// </summary>
        /// <param name="device">The device that holds the serial line</param>
        /// <param name="source">The serial line source entity</param>
        /// <param name="currentManagementLevel">The current management level</param>
        /// <param name="technicalConfiguration">The project technical configuration</param>
        /// <param name="controller">The Serial Line Controller</param>
        public static SerialLineProtocolIoScannerViewModel UpdateMainInstanceSerialLine(DeviceObject device, SerialLineEntity source, ManagementLevel currentManagementLevel, TechnicalConfiguration technicalConfiguration, SerialLineController controller)
        {
            // The dirty state is captured before rebuilding, because creating and updating the
            // view model can mark the entity as changed.
            var dirty = source.Dirty;

            var projectDirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();
            // Project dirty tracking stays suspended from here until the matching
            // UnStackDeactivation call, so that the rebuild is not recorded as a user change.
            projectDirtyService.StackDeactivation(false);

            // Make sure that any other modbus view model is cleaned up
            ModbusViewModelSingleton.Cleanup();
            // Any previous instance is cleaned up before being replaced, so only one scanner
            // editor is live at a time.
            Cleanup();

            MainInstanceSerialLine = new SerialLineProtocolIoScannerViewModel(device, source, currentManagementLevel, technicalConfiguration, controller, true);
            MainInstanceSerialLine.UpdateModbus();

            // UpdateModbus may modify the Dirty flag indirectly.
            if (!dirty)
                MainInstanceSerialLine.SerialLineEntity.SetClean();

            projectDirtyService.UnStackDeactivation(false);
            return MainInstanceSerialLine;
        }

        /// <summary>
        /// Safe to call when no instance exists; it always leaves the field null afterwards.
        /// </summary>
        public static void Cleanup()
        {
            if (MainInstanceSerialLine != null)
                MainInstanceSerialLine.Cleanup();

            MainInstanceSerialLine = null;
        }
    }
}
