using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The table row of one block of <see cref="ReportFbScheduleBlocksCollection"/>.
    /// </summary>
    public class ReportFbScheduleBlock : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="plcObject"/>.
        /// </summary>
        public ReportFbScheduleBlock(object plcObject)
            : base(plcObject)
        {
        }

        /// <summary>
        /// Gets the block's address.
        /// </summary>
        public string Address
        {
            get { return System.Convert.ToString(GetValue("Address"), System.Globalization.CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Gets whether the block is configured.
        /// </summary>
        public bool Configured
        {
            get { return true.Equals(GetValue("Configured")); }
        }

        /// <summary>
        /// Gets "Yes" or "No" for <see cref="Configured"/>.
        /// </summary>
        public string ConfiguredStr
        {
            get { return Configured ? LocalizationResources.Yes : LocalizationResources.No; }
        }

        /// <summary>
        /// Returns the block's settings: its output, start and end dates.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            return new[]
            {
                new KeyValueData(LocalizationResources.headerOutputBit, System.Convert.ToString(GetValue("OutputBit"), System.Globalization.CultureInfo.CurrentCulture)),
                new KeyValueData(LocalizationResources.headerStartTime, System.Convert.ToString(GetValue("StartDate"), System.Globalization.CultureInfo.CurrentCulture)),
                new KeyValueData(LocalizationResources.headerEndTime, System.Convert.ToString(GetValue("EndDate"), System.Globalization.CultureInfo.CurrentCulture))
            };
        }
    }
}
