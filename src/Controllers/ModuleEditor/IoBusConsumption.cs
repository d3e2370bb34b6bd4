using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// The 5 V and 24 V budget of an I/O bus: what the head (controller or bus coupler) supplies and
    /// what the modules in front of the first expander draw, then what the expanders supply and what
    /// the modules behind them draw.
    /// </summary>
    public class IoBusConsumption
    {
        #region Properties

        /// <summary>Gets the 5 V capacity of the head (mA).</summary>
        public int Power5VCapacities { get; private set; }

        /// <summary>Gets the 24 V capacity of the head (mA).</summary>
        public int Power24VCapacities { get; private set; }

        /// <summary>Gets the 5 V drawn from the head (mA).</summary>
        public int Power5VTotalConsumption { get; private set; }

        /// <summary>Gets the 24 V drawn from the head (mA).</summary>
        public int Power24VTotalConsumption { get; private set; }

        /// <summary>Gets the 5 V capacity of the expanders (mA).</summary>
        public int ExpanderPower5VCapacities { get; private set; }

        /// <summary>Gets the 24 V capacity of the expanders (mA).</summary>
        public int ExpanderPower24VCapacities { get; private set; }

        /// <summary>Gets the 5 V drawn from the expanders (mA).</summary>
        public int ExpanderPower5VTotalConsumption { get; private set; }

        /// <summary>Gets the 24 V drawn from the expanders (mA).</summary>
        public int ExpanderPower24VTotalConsumption { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Computes the budget of a controller and its expansion modules.
        /// </summary>
        public void UpdateConsumption(DeviceObject head, IEnumerable<ModuleExtensionObject> extensions)
        {
            Update(head == null ? 0 : head.Capacity5V, head == null ? 0 : head.Capacity24V, extensions);
        }

        /// <summary>
        /// Computes the budget of a bus coupler and its expansion modules.
        /// </summary>
        public void UpdateConsumption(IIoBusManager head, IEnumerable<ModuleExtensionObject> extensions)
        {
            Update(head == null ? 0 : head.Capacity5V, head == null ? 0 : head.Capacity24V, extensions);
        }

        private void Update(int capacity5V, int capacity24V, IEnumerable<ModuleExtensionObject> extensions)
        {
            Power5VCapacities = capacity5V;
            Power24VCapacities = capacity24V;
            Power5VTotalConsumption = 0;
            Power24VTotalConsumption = 0;
            ExpanderPower5VCapacities = 0;
            ExpanderPower24VCapacities = 0;
            ExpanderPower5VTotalConsumption = 0;
            ExpanderPower24VTotalConsumption = 0;
            if (extensions == null)
            {
                return;
            }

            // Modules up to and with the first expander draw from the head; the expanders power
            // the modules behind them.
            bool behindExpander = false;
            foreach (var extension in extensions)
            {
                if (extension == null)
                {
                    continue;
                }

                if (behindExpander)
                {
                    ExpanderPower5VTotalConsumption += extension.Consumption5V;
                    ExpanderPower24VTotalConsumption += extension.Consumption24V;
                }
                else
                {
                    Power5VTotalConsumption += extension.Consumption5V;
                    Power24VTotalConsumption += extension.Consumption24V;
                }

                if (extension.IsExpander)
                {
                    ExpanderPower5VCapacities += extension.Capacity5V;
                    ExpanderPower24VCapacities += extension.Capacity24V;
                    behindExpander = true;
                }
            }
        }

        #endregion
    }
}
