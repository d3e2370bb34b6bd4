using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The step table of one drum register: one row per bit (Bit, Output, Step0 … Step{n-1}).
    /// </summary>
    public class ReportDrum : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the table of <paramref name="drum"/>.
        /// </summary>
        public ReportDrum(object drum)
            : base(drum)
        {
        }

        /// <summary>
        /// Gets the drum's address.
        /// </summary>
        public string Address
        {
            get { return Convert.ToString(GetValue("Address"), CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Gets the number of steps of the drum.
        /// </summary>
        public ushort StepsNumber
        {
            get { return Convert.ToUInt16(GetValue("StepsNumber") ?? 0, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Gets whether the drum has no step.
        /// </summary>
        public bool IsEmpty
        {
            get { return StepsNumber == 0; }
        }

        /// <summary>
        /// Returns one row per bit of the drum: its index, output and its state at each step.
        /// </summary>
        public IEnumerable<TableListData> ToValues()
        {
            IEnumerable bits = GetValue("Bits") as IEnumerable;
            var rows = new List<TableListData>();
            if (bits == null)
            {
                return rows;
            }
            foreach (object bit in bits)
            {
                var row = new ReportPlcObjectData(bit);
                row.AddValue("Bit", row.GetValue("Index"));
                row.AddValue("Output", row.GetValue("Outputs"));
                object[] steps = (row.GetValue("Steps") as IEnumerable ?? new object[0]).Cast<object>().ToArray();
                for (int i = 0; i < StepsNumber; i++)
                {
                    row.AddValue(string.Format(CultureInfo.InvariantCulture, "Step{0}", i), i < steps.Length && true.Equals(steps[i]) ? "1" : "0");
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
