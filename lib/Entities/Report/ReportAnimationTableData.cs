using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// One animation table of the project: its name and one row per object it watches (Used, Trace, Address,
    /// Symbol, Comment).
    /// </summary>
    public class ReportAnimationTableData : IDisposable
    {
        private List<TableListData> _items;

        /// <summary>
        /// Creates the data of <paramref name="watchList"/>.
        /// </summary>
        public ReportAnimationTableData(WatchListEntity watchList)
        {
            Title = watchList.Name;
            _items = watchList.WatchListItemEntities == null
                ? new List<TableListData>()
                : watchList.WatchListItemEntities.Select(i => (TableListData)CreateRow(i)).ToList();
        }

        /// <summary>Gets the table's name.</summary>
        public string Title { get; private set; }

        /// <summary>Gets the rows of the objects watched.</summary>
        public IEnumerable<TableListData> Items
        {
            get { return _items; }
        }

        private static ReportPlcObjectData CreateRow(WatchListItemEntity item)
        {
            var row = new ReportPlcObjectData(item);
            row.AddValue("Trace", item.IsTraced ? "X" : string.Empty);
            return row;
        }

        /// <summary>
        /// Releases the rows.
        /// </summary>
        public void Dispose()
        {
            _items.Clear();
        }
    }
}
