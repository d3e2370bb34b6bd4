using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Finds the module a high speed counter belongs to, as numbered in the I/O addresses: 0 for
    /// the controller, then 1, 2 … for the expansion modules (expanders take no number).
    /// </summary>
    public static class ModuleIndexHelper
    {
        /// <summary>
        /// Gives the module index of the counter at <paramref name="address"/> in the current
        /// project; 0 when no expansion module holds it.
        /// </summary>
        public static int GetModuleIndexForAHighSpeedCounterAddress(string address)
        {
            var project = SoMachineBasicContext.Instance.CurrentProject;
            return GetModuleIndexForAHighSpeedCounterAddress(address, project == null || project.HardwareConfiguration == null ? null : project.HardwareConfiguration.Plc);
        }

        /// <summary>
        /// Gives the module index of the counter at <paramref name="address"/> in
        /// <paramref name="plc"/>; 0 when no expansion module holds it.
        /// </summary>
        public static int GetModuleIndexForAHighSpeedCounterAddress(string address, PlcEntity plc)
        {
            if (plc == null)
            {
                return 0;
            }

            var moduleIndex = 0;
            foreach (var extension in plc.Extensions.Where(extension => !extension.IsExpander))
            {
                moduleIndex++;
                if (extension.HighSpeedCounters.Any(hsc => hsc.Address == address))
                {
                    return moduleIndex;
                }
            }

            return 0;
        }
    }
}
