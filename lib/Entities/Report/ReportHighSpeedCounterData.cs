using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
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
            int moduleIndex = ModuleIndex(counter.Address);
            Thresholds = counter.Thresholds == null ? new List<HscThreshold>() : counter.Thresholds.Select(t => new HscThreshold(t)).ToList();
            Inputs = counter.DedicatedInputs == null ? new List<HscInput>()
                : counter.DedicatedInputs.Where(i => i.Activated).Select(i => new HscInput(i, counter.Index, moduleIndex)).ToList();
            Outputs = counter.ReflexOutputs == null ? new List<HscOutput>()
                : counter.ReflexOutputs.Where(o => o.Activated).Select(o => new HscOutput(o, moduleIndex)).ToList();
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
        public List<HscThreshold> Thresholds { get; private set; }

        /// <summary>Gets the rows of the counter's dedicated inputs.</summary>
        public List<HscInput> Inputs { get; private set; }

        /// <summary>Gets the rows of the counter's reflex outputs.</summary>
        public List<HscOutput> Outputs { get; private set; }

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

        /// <summary>
        /// The number of the module holding the counter at <paramref name="address"/> in the I/O addresses of the
        /// current project: 0 for the controller, then 1, 2 … for the expansion modules (expanders take no number).
        /// </summary>
        private static int ModuleIndex(string address)
        {
            ProjectDescriptor project = SoMachineBasicContext.Instance.CurrentProject;
            PlcEntity plc = project == null || project.HardwareConfiguration == null ? null : project.HardwareConfiguration.Plc;
            if (plc == null || plc.Extensions == null)
            {
                return 0;
            }
            int moduleIndex = 0;
            foreach (var extension in plc.Extensions.Where(e => !e.IsExpander))
            {
                moduleIndex++;
                if (extension.HighSpeedCounters.Any(hsc => hsc.Address == address))
                {
                    return moduleIndex;
                }
            }
            return 0;
        }

        /// <summary>
        /// A threshold of the counter and the event it triggers (the event's columns are empty when it triggers none).
        /// </summary>
        public class HscThreshold : TableListData
        {
            /// <summary>
            /// Creates the row of <paramref name="threshold"/>.
            /// </summary>
            public HscThreshold(Threshold threshold)
            {
                Name = "S" + threshold.Index.ToString(CultureInfo.InvariantCulture);
                Value = threshold.ThresholdValue.ToString(CultureInfo.InvariantCulture);
                if (threshold.ThresholdType != TriggerEventTypeEnum.NotUsed)
                {
                    Event = LocalizationResources.Yes;
                    Trigger = threshold.ThresholdType.ToString();
                    Priority = threshold.Priority.ToString(CultureInfo.InvariantCulture);
                    Subroutine = threshold.SubroutineNumber;
                }
            }

            /// <summary>Gets the threshold's name (S0, S1).</summary>
            public string Name { get; private set; }

            /// <summary>Gets the threshold's value.</summary>
            public string Value { get; private set; }

            /// <summary>Gets whether reaching the threshold raises an event.</summary>
            public string Event { get; private set; }

            /// <summary>Gets the edge raising the event.</summary>
            public string Trigger { get; private set; }

            /// <summary>Gets the event's priority.</summary>
            public string Priority { get; private set; }

            /// <summary>Gets the subroutine the event runs.</summary>
            public string Subroutine { get; private set; }
        }

        /// <summary>
        /// A dedicated input the counter uses, with its address.
        /// </summary>
        public class HscInput : TableListData
        {
            /// <summary>
            /// Creates the row of <paramref name="input"/> of the counter <paramref name="counterIndex"/> on module
            /// <paramref name="moduleIndex"/> (even counters take the channels 0 to 3 of the module, odd ones 4 to 7).
            /// </summary>
            public HscInput(DedicatedInput input, int counterIndex, int moduleIndex)
            {
                Name = string.Format(CultureInfo.InvariantCulture, "{0} {1}", LocalizationResources.lblInput, input.Index);
                Address = string.Format(CultureInfo.InvariantCulture, "%I{0}.{1}", moduleIndex, counterIndex % 2 == 0 ? input.Index : 4 + input.Index);
            }

            /// <summary>Gets the input's name.</summary>
            public string Name { get; private set; }

            /// <summary>Gets the input's address.</summary>
            public string Address { get; private set; }
        }

        /// <summary>
        /// A reflex output the counter drives, with the zones (below S0, from S0, from S1) where it is set ("X").
        /// </summary>
        public class HscOutput : TableListData
        {
            /// <summary>
            /// Creates the row of <paramref name="output"/> on module <paramref name="moduleIndex"/>.
            /// </summary>
            public HscOutput(ReflexOutput output, int moduleIndex)
            {
                Name = string.Format(CultureInfo.InvariantCulture, "{0} {1}", LocalizationResources.lblOutput, output.Index);
                Address = string.Format(CultureInfo.InvariantCulture, "%Q{0}.{1}", moduleIndex, output.MappingIndex);
                LessThanS0 = output.LessThanS0 ? "X" : string.Empty;
                GreaterOrEqualThanS0 = output.GreaterOrEqualThanS0 ? "X" : string.Empty;
                GreaterOrEqualThanS1 = output.GreaterOrEqualThanS1 ? "X" : string.Empty;
            }

            /// <summary>Gets the output's name.</summary>
            public string Name { get; private set; }

            /// <summary>Gets the output's address.</summary>
            public string Address { get; private set; }

            /// <summary>Gets "X" when the output is set below S0.</summary>
            public string LessThanS0 { get; private set; }

            /// <summary>Gets "X" when the output is set from S0 (below S1 where the counter has S1).</summary>
            public string GreaterOrEqualThanS0 { get; private set; }

            /// <summary>Gets "X" when the output is set from S1.</summary>
            public string GreaterOrEqualThanS1 { get; private set; }
        }
    }
}
