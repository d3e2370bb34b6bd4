using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A table row showing one fast counter (Used, Address, Input, Configured, Preset, UseDoubleWord); the
    /// Configured column prints the localized configuration once <see cref="Type"/> is set.
    /// </summary>
    public class ReportFastCounterData : ReportPlcObjectData
    {
        private readonly FastCounter _fastCounter;

        private string _type;

        /// <summary>
        /// Creates the row of <paramref name="fastCounter"/>.
        /// </summary>
        public ReportFastCounterData(FastCounter fastCounter)
            : base(fastCounter)
        {
            _fastCounter = fastCounter;
        }

        /// <summary>
        /// Gets the counter's configuration.
        /// </summary>
        public FastCounterConfigurationEnum Configured
        {
            get { return _fastCounter.Configured; }
        }

        /// <summary>
        /// Gets or sets the localized text of the counter's configuration.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                AddValue("Configured", value);
            }
        }
    }
}
