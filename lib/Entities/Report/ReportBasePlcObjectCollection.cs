using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of one kind of PLC object of the project: one table row per object (only the used ones
    /// when the report prints only used data), and the number allocated.
    /// </summary>
    public class ReportBasePlcObjectCollection : ReportMemoryAllocation, IDisposable
    {
        #region Fields

        private List<object> _objects;

        private readonly bool _usedOnly;

        #endregion

        /// <summary>
        /// Creates the data of <paramref name="objects"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used objects get a row.</param>
        /// <param name="memoryAllocation">The memory allocation of the objects (null when they have none).</param>
        /// <param name="objects">The objects of the project.</param>
        public ReportBasePlcObjectCollection(bool usedOnly, MemoryAllocationEntity memoryAllocation, IEnumerable<object> objects)
            : base(memoryAllocation)
        {
            _usedOnly = usedOnly;
            _objects = objects == null ? new List<object>() : objects.Where(o => o != null).ToList();
        }

        /// <summary>
        /// Creates the data of <paramref name="objects"/>, which have no memory allocation of their own.
        /// </summary>
        public ReportBasePlcObjectCollection(bool usedOnly, IEnumerable<object> objects)
            : this(usedOnly, null, objects)
        {
        }

        /// <summary>
        /// Gets the number of objects allocated in the project.
        /// </summary>
        public override int Allocated
        {
            get { return _objects.Count; }
        }

        /// <summary>
        /// Gets whether only used objects get a row.
        /// </summary>
        protected bool UsedOnly
        {
            get { return _usedOnly; }
        }

        /// <summary>
        /// Gets the objects of the project.
        /// </summary>
        protected IEnumerable<object> Objects
        {
            get { return _objects; }
        }

        /// <summary>
        /// Returns the table rows: one per object, only the used ones when only used data is printed.
        /// </summary>
        public IEnumerable<TableListData> ToValues()
        {
            return _objects.Where(o => !_usedOnly || IsUsed(o)).Select(o => (TableListData)CreateRow(o)).ToList();
        }

        /// <summary>
        /// Creates the row of one object.
        /// </summary>
        protected virtual ReportPlcObjectData CreateRow(object plcObject)
        {
            return new ReportPlcObjectData(plcObject);
        }

        /// <summary>
        /// Whether the object is used in the program (an object that doesn't tell counts as used).
        /// </summary>
        protected static bool IsUsed(object plcObject)
        {
            PropertyDescriptor used = TypeDescriptor.GetProperties(plcObject).Find("Used", false);
            return used == null || !(used.GetValue(plcObject) is bool) || (bool)used.GetValue(plcObject);
        }

        /// <summary>
        /// Releases the objects.
        /// </summary>
        public void Dispose()
        {
            _objects.Clear();
        }
    }
}
