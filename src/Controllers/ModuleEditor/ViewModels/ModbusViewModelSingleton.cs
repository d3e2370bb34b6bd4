using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Holds the one shared Modbus page model; each update replaces it, so callers must not keep an
    /// older instance after calling UpdateMainInstanceModbusViewModel.
    /// </summary>
    public static class ModbusViewModelSingleton
    {
        #region Singleton

        /// <summary>
        /// The instance of main module.
        /// </summary>
        public static ModbusViewModel MainInstance;
        #endregion //Singleton

        #region Public Methods
        /// <summary>
        /// Update the main instance with the source specified.
        /// </summary>
        /// <param name="source">The module source to use for the update.</param>
        public static ModbusViewModel UpdateMainInstanceModbusViewModel(
            ModbusEntity source,
            CpuDeviceObject cpuDevice,
            EthernetController controller)
        {
            //Keep the information if the source is dirty or not.
            var dirty = source.Dirty;

            // To improve performance when modifying M258 Config communication settings
            ServiceLocator.Current.GetInstance<IProjectDirtyService>().StackDeactivation(false);
            // The scanner model is released before the Modbus model it relates to, so neither
            // survives the rebuild.
            SerialLineProtocolIoScannerViewModelSingleton.Cleanup();
            Cleanup();
            {
                MainInstance = new ModbusViewModel(source, cpuDevice, controller);
                MainInstance.UpdateModbus();
                // SCMASAUG-15763 - Avoid modification when opening Modbus page of M258 Config
                // To reset dirty state as before initializing the model.
                // WARNING: If you modify UpdateModbus, please manage correctly the dirty service initialization.
                if (dirty == false)
                {
                    // Restores the clean state only when the source was clean on entry; a source
                    // that already had unsaved changes stays dirty.
                    MainInstance.Source.SetClean();
                }
            }
            // Must pair with the StackDeactivation call above; if the constructor or UpdateModbus
            // throws, this is skipped and dirty tracking stays deactivated.
            ServiceLocator.Current.GetInstance<IProjectDirtyService>().UnStackDeactivation(false);

            return MainInstance;
        }
        #endregion //Public Methods

        #region Cleanup
        /// <summary>
        /// Cleans up this instance.
        /// </summary>
        public static void Cleanup()
        {
            // Safe on first use or repeated calls, since a null instance is skipped.
            if (MainInstance != null) MainInstance.Cleanup();
            MainInstance = null;
        }
        #endregion
    }
}
