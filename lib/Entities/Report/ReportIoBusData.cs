namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The I/O bus power budget: the current each bus supplies and the current its modules draw.
    /// </summary>
    public class ReportIoBusData
    {
        /// <summary>Gets or sets the current the controller's 5 V bus supplies (mA).</summary>
        public int Power5VCapacities { get; set; }

        /// <summary>Gets or sets the current the modules draw from the controller's 5 V bus (mA).</summary>
        public int Power5VTotalConsumption { get; set; }

        /// <summary>Gets the share of the controller's 5 V bus used (percent, at most 100).</summary>
        public int Power5VUsedPercent
        {
            get { return UsedPercent(Power5VTotalConsumption, Power5VCapacities); }
        }

        /// <summary>Gets the share of the controller's 5 V bus still available (percent).</summary>
        public int Power5VAvailablePercent
        {
            get { return 100 - Power5VUsedPercent; }
        }

        /// <summary>Gets or sets the current the controller's 24 V bus supplies (mA).</summary>
        public int Power24VCapacities { get; set; }

        /// <summary>Gets or sets the current the modules draw from the controller's 24 V bus (mA).</summary>
        public int Power24VTotalConsumption { get; set; }

        /// <summary>Gets the share of the controller's 24 V bus used (percent, at most 100).</summary>
        public int Power24VUsedPercent
        {
            get { return UsedPercent(Power24VTotalConsumption, Power24VCapacities); }
        }

        /// <summary>Gets the share of the controller's 24 V bus still available (percent).</summary>
        public int Power24VAvailablePercent
        {
            get { return 100 - Power24VUsedPercent; }
        }

        /// <summary>Gets or sets the current the expander's 5 V bus supplies (mA).</summary>
        public int ExpanderPower5VCapacities { get; set; }

        /// <summary>Gets or sets the current the modules draw from the expander's 5 V bus (mA).</summary>
        public int ExpanderPower5VTotalConsumption { get; set; }

        /// <summary>Gets the share of the expander's 5 V bus used (percent, at most 100).</summary>
        public int ExpanderPower5VUsedPercent
        {
            get { return UsedPercent(ExpanderPower5VTotalConsumption, ExpanderPower5VCapacities); }
        }

        /// <summary>Gets the share of the expander's 5 V bus still available (percent).</summary>
        public int ExpanderPower5VAvailablePercent
        {
            get { return 100 - ExpanderPower5VUsedPercent; }
        }

        /// <summary>Gets or sets the current the expander's 24 V bus supplies (mA).</summary>
        public int ExpanderPower24VCapacities { get; set; }

        /// <summary>Gets or sets the current the modules draw from the expander's 24 V bus (mA).</summary>
        public int ExpanderPower24VTotalConsumption { get; set; }

        /// <summary>Gets the share of the expander's 24 V bus used (percent, at most 100).</summary>
        public int ExpanderPower24VUsedPercent
        {
            get { return UsedPercent(ExpanderPower24VTotalConsumption, ExpanderPower24VCapacities); }
        }

        /// <summary>Gets the share of the expander's 24 V bus still available (percent).</summary>
        public int ExpanderPower24VAvailablePercent
        {
            get { return 100 - ExpanderPower24VUsedPercent; }
        }

        /// <summary>
        /// Gets whether an expander supplies power of its own.
        /// </summary>
        public bool IsExpanderAvailable
        {
            get { return ExpanderPower5VCapacities > 0 || ExpanderPower24VCapacities > 0; }
        }

        private static int UsedPercent(int consumption, int capacity)
        {
            if (capacity <= 0)
            {
                return consumption > 0 ? 100 : 0;
            }
            int percent = (int)((long)consumption * 100 / capacity);
            return percent > 100 ? 100 : percent;
        }
    }
}
