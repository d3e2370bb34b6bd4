using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report data of one motion task table: its properties and one row per step.
    /// </summary>
    public class ReportPtoMotionTaskTable : ReportPlcObjectData
    {
        private readonly MotionTaskTable _table;

        /// <summary>
        /// Creates the data of <paramref name="table"/>.
        /// </summary>
        public ReportPtoMotionTaskTable(MotionTaskTable table)
            : base(table)
        {
            _table = table;
        }

        /// <summary>
        /// Gets the table's address.
        /// </summary>
        public string Address
        {
            get { return _table.Address; }
        }

        /// <summary>
        /// Returns the table's properties: symbol, comment, configured, probe window and positions.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            return new[]
            {
                new KeyValueData(LocalizationResources.Symbol, _table.Symbol),
                new KeyValueData(LocalizationResources.Comment, _table.Comment),
                new KeyValueData(LocalizationResources.headerConfigured, _table.IsConfigured ? LocalizationResources.Yes : LocalizationResources.No),
                new KeyValueData("ProbeEventWindowOnly", _table.ProbeEventWindowOnly ? LocalizationResources.Yes : LocalizationResources.No),
                new KeyValueData("FirstPosition", _table.FirstPosition.ToString(CultureInfo.InvariantCulture)),
                new KeyValueData("LastPosition", _table.LastPosition.ToString(CultureInfo.InvariantCulture))
            };
        }

        /// <summary>
        /// Returns one row per step of the table (Step, Type, Pto, Pos, Distance, Vel, Acc, Dec, JerkRatio, Next, Delay, Event).
        /// </summary>
        public TableListData[] Steps()
        {
            return _table.MotionSteps == null
                ? new TableListData[0]
                : _table.MotionSteps.Select(s => (TableListData)new ReportPtoMotionTaskStep(s)).ToArray();
        }
    }
}
