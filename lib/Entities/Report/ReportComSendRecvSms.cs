using System.Collections;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The table row of one block of <see cref="ReportComSendRecvSmsCollection"/>.
    /// </summary>
    public class ReportComSendRecvSms : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="plcObject"/>.
        /// </summary>
        public ReportComSendRecvSms(object plcObject)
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
        /// Gets the rows of the channel's phone numbers.
        /// </summary>
        public TableListData[] Phones
        {
            get { return Rows("Phones"); }
        }

        /// <summary>
        /// Gets the rows of the channel's commands.
        /// </summary>
        public TableListData[] Commands
        {
            get { return Rows("Commands"); }
        }

        /// <summary>
        /// Gets the rows of the channel's messages.
        /// </summary>
        public TableListData[] Messages
        {
            get { return Rows("Messages"); }
        }

        private TableListData[] Rows(string listName)
        {
            IEnumerable items = GetValue(listName) as IEnumerable;
            return items == null ? new TableListData[0] : items.Cast<object>().Select(i => (TableListData)new ReportPlcObjectData(i)).ToArray();
        }
    }
}
