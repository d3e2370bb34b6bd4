using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report row of one data logging block: its properties and its recorded objects.
    /// </summary>
    public class ReportDataLogging : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="dataLoggingBlock"/>.
        /// </summary>
        public ReportDataLogging(object dataLoggingBlock)
            : base(dataLoggingBlock)
        {
        }

        /// <summary>
        /// Gets the block's address.
        /// </summary>
        public string Address
        {
            get { return System.Convert.ToString(GetValue("Address"), CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Returns the block's properties: its kind of logging, maximum file size and whether the date and time are added.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            return new[]
            {
                new KeyValueData(Business.Resources.LocalizationResources.DataLoggingBlock, System.Convert.ToString(GetValue("DataLoggingType"), CultureInfo.CurrentCulture)),
                new KeyValueData(LocalizationResources.lblMaxFileSize, System.Convert.ToString(GetValue("MaxFileSize"), CultureInfo.CurrentCulture)),
                new KeyValueData(LocalizationResources.lblAddDate, true.Equals(GetValue("AddDateTime")) ? LocalizationResources.Yes : LocalizationResources.No)
            };
        }

        /// <summary>
        /// Returns one row per object the block records (Index, Address, Symbol, Comment).
        /// </summary>
        public TableListData[] ToArray()
        {
            IEnumerable records = GetValue("Records") as IEnumerable;
            return records == null ? new TableListData[0] : records.Cast<object>().Select(r => (TableListData)new ReportPlcObjectData(r)).ToArray();
        }
    }
}
