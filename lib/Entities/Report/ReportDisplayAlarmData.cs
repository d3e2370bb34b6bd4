using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of the display's alarms: the bit raising the alarm, its symbol and comment, and the message shown.
    /// </summary>
    public class ReportDisplayAlarmData : TableListData
    {
        /// <summary>
        /// What else the row tells about the alarm.
        /// </summary>
        public enum EAlarmInfo
        {
            /// <summary>Nothing more.</summary>
            Nothing = 0
        }

        /// <summary>
        /// Creates the row of <paramref name="alarm"/>.
        /// </summary>
        public ReportDisplayAlarmData(KP_Alarm alarm, string symbol, string comment, EAlarmInfo info)
        {
            Variable = alarm.Bit == null ? null : alarm.Bit.ToString();
            Message = alarm.Message;
            Symbol = symbol;
            Comment = comment;
            Info = info;
        }

        /// <summary>Gets the bit raising the alarm.</summary>
        public string Variable { get; private set; }

        /// <summary>Gets the message shown.</summary>
        public string Message { get; private set; }

        /// <summary>Gets the bit's symbol.</summary>
        public string Symbol { get; private set; }

        /// <summary>Gets the bit's comment.</summary>
        public string Comment { get; private set; }

        /// <summary>Gets what else the row tells.</summary>
        public EAlarmInfo Info { get; private set; }

        /// <summary>
        /// Returns the alarm as label/value rows: its bit, symbol, comment and message.
        /// </summary>
        public IEnumerable<TableListData> ToValues()
        {
            return new TableListData[]
            {
                new KeyValueData(LocalizationResources.Variable, Variable),
                new KeyValueData(LocalizationResources.Symbol, Symbol),
                new KeyValueData(LocalizationResources.Comment, Comment),
                new KeyValueData(LocalizationResources.Text, Message)
            };
        }
    }
}
