using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The alarms of the project's display: the alarms page and one row per alarm bit.
    /// </summary>
    public class ReportDisplayAlarmsData : IDisposable
    {
        /// <summary>
        /// Creates the data of the alarms page <paramref name="page"/>.
        /// </summary>
        public ReportDisplayAlarmsData(KP_Page page)
        {
            Page = new ReportDisplayPageData(page);
            Alarms = new List<ReportDisplayAlarmData>();
        }

        /// <summary>Gets the alarms page.</summary>
        public ReportDisplayPageData Page { get; private set; }

        /// <summary>Gets the alarms.</summary>
        public List<ReportDisplayAlarmData> Alarms { get; private set; }

        /// <summary>
        /// Whether an alarm is raised by the bit <paramref name="variable"/>.
        /// </summary>
        public bool Contains(string variable)
        {
            return Alarms.Any(a => a.Variable == variable);
        }

        /// <summary>
        /// Adds <paramref name="alarm"/>.
        /// </summary>
        public void Add(ReportDisplayAlarmData alarm)
        {
            Alarms.Add(alarm);
        }

        /// <summary>
        /// Returns the alarms' rows.
        /// </summary>
        public IEnumerable<TableListData> ToValues()
        {
            return Alarms.Cast<TableListData>().ToList();
        }

        /// <summary>
        /// Releases the rows.
        /// </summary>
        public void Dispose()
        {
            Alarms.Clear();
        }
    }
}
