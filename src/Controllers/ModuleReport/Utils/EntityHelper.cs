/*
 * Resolves the device object that belongs to a model entity for report code.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    public static class EntityHelper
    {
        public static DeviceObject GetDeviceObjectFromBaseEntity(BaseEntity baseEntity)
        {
            DeviceObject deviceObj = null;
            // A device is returned as is, a PLC entity yields its Cpu, and anything else, null
            // included, gives null.
            if (baseEntity is DeviceObject)
            {
                deviceObj = baseEntity as DeviceObject;
            }
            else if (baseEntity is PlcEntity)
            {
                deviceObj = (baseEntity as PlcEntity).Cpu;
            }

            return deviceObj;
        }
    }
}
