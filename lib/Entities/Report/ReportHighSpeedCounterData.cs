using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report data of one high speed counter: its row in the counters' table (IsUsed, Address, CompleteType),
    /// its kind, general settings, thresholds, dedicated inputs and reflex outputs.
    /// </summary>
    public class ReportHighSpeedCounterData : ReportPlcObjectData
    {
        private readonly HighSpeedCounter _counter;

        /// <summary>
        /// Creates the data of <paramref name="counter"/>.
        /// </summary>
        public ReportHighSpeedCounterData(HighSpeedCounter counter)
            : base(counter)
        {
            _counter = counter;
            AddValue("IsUsed", counter.Used ? "X" : string.Empty);
            AddValue("CompleteType", counter.Type.ToString());
            Thresholds = Rows(counter.Thresholds);
            Inputs = Rows(counter.DedicatedInputs);
            Outputs = Rows(counter.ReflexOutputs);
        }

        /// <summary>Gets the counter's kind.</summary>
        public HscTypeEnum HscType
        {
            get { return _counter.Type; }
        }

        /// <summary>Gets the counter's address.</summary>
        public string Address
        {
            get { return _counter.Address; }
        }

        /// <summary>Gets the rows of the counter's thresholds.</summary>
        public List<TableListData> Thresholds { get; private set; }

        /// <summary>Gets the rows of the counter's dedicated inputs.</summary>
        public List<TableListData> Inputs { get; private set; }

        /// <summary>Gets the rows of the counter's reflex outputs.</summary>
        public List<TableListData> Outputs { get; private set; }

        /// <summary>
        /// Returns the counter's general settings as label/value rows.
        /// </summary>
        public IEnumerable<KeyValueData> GetGeneralProperties()
        {
            return new[]
            {
                new KeyValueData("Type", _counter.Type.ToString()),
                new KeyValueData("Time window", _counter.TimeWindow.ToString()),
                new KeyValueData("Preset", _counter.Preset.ToString(CultureInfo.InvariantCulture)),
                new KeyValueData("Adjustable", _counter.Adjustable ? LocalizationResources.Yes : LocalizationResources.No),
                new KeyValueData("Double word", _counter.UseDoubleWord ? LocalizationResources.Yes : LocalizationResources.No)
            };
        }

        private static List<TableListData> Rows(IEnumerable items)
        {
            return items == null ? new List<TableListData>() : items.Cast<object>().Select(i => (TableListData)new ReportPlcObjectData(i)).ToList();
        }
    }
}
