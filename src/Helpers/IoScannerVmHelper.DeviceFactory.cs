/*
 * Declares, within the static partial helper, a delegate type that turns an IO scanner device view
 * model into a serial line IO scanner device entity, so callers can pass a conversion method
 * around as a value.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static partial class IoScannerVmHelper
    {
        /// <summary>
        /// Any method with this signature can be bound here; how the entity is built depends
        /// entirely on the method supplied.
        /// </summary>
        public delegate SerialLineIoScannerDeviceEntity IoScannerDelegeteFactory(IoScannerDeviceViewModel device);
    }
}
