using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report data of one pulse generator: its kind, settings and the inputs and outputs it reserves.
    /// </summary>
    public class ReportPulseGeneratorData : TableListData
    {
        /// <summary>
        /// Creates empty data.
        /// </summary>
        public ReportPulseGeneratorData()
        {
            Inputs = new List<PtoIo>();
            Outputs = new List<PtoIo>();
        }

        /// <summary>Gets or sets the kind of generator.</summary>
        public PtoTypeEnum PtoType { get; set; }

        /// <summary>Gets or sets "X" when the program uses the generator.</summary>
        public string IsUsed { get; set; }

        /// <summary>Gets or sets the generator's address.</summary>
        public string Address { get; set; }

        /// <summary>Gets or sets the localized kind of generator.</summary>
        public string Type { get; set; }

        /// <summary>Gets or sets the generator's output.</summary>
        public string Output { get; set; }

        /// <summary>Gets or sets "X" when the generator is configured.</summary>
        public string IsConfigured { get; set; }

        /// <summary>Gets or sets the signal frequency.</summary>
        public string Frequence { get; set; }

        /// <summary>Gets or sets whether the preset is a double word.</summary>
        public string DoubleWord { get; set; }

        /// <summary>Gets or sets the time base.</summary>
        public string TimeBase { get; set; }

        /// <summary>Gets or sets the preset.</summary>
        public string Preset { get; set; }

        /// <summary>Gets or sets the output mode.</summary>
        public string OutputMode { get; set; }

        /// <summary>Gets or sets the software limits.</summary>
        public string SoftwareLimit { get; set; }

        /// <summary>Gets or sets the backlash compensation.</summary>
        public string BacklashCompensation { get; set; }

        /// <summary>Gets or sets the maximum velocity.</summary>
        public string MaximumVelocity { get; set; }

        /// <summary>Gets or sets the maximum acceleration.</summary>
        public string MaximumAcceleration { get; set; }

        /// <summary>Gets or sets the start velocity.</summary>
        public string StartVelocity { get; set; }

        /// <summary>Gets or sets the stop velocity.</summary>
        public string StopVelocity { get; set; }

        /// <summary>Gets or sets the fast stop deceleration.</summary>
        public string FastStopDeceleration { get; set; }

        /// <summary>Gets or sets the maximum deceleration.</summary>
        public string MaximumDeceleration { get; set; }

        /// <summary>Gets the inputs the generator reserves.</summary>
        public List<PtoIo> Inputs { get; private set; }

        /// <summary>Gets the outputs the generator reserves.</summary>
        public List<PtoIo> Outputs { get; private set; }

        /// <summary>
        /// Returns the generator's settings that are set, as label/value rows.
        /// </summary>
        public IEnumerable<KeyValueData> GetGeneralProperties()
        {
            return new[]
            {
                new KeyValueData("Type", Type),
                new KeyValueData("Output", Output),
                new KeyValueData("Configured", IsConfigured),
                new KeyValueData("Frequency", Frequence),
                new KeyValueData("Double word", DoubleWord),
                new KeyValueData("Time base", TimeBase),
                new KeyValueData("Preset", Preset),
                new KeyValueData("Output mode", OutputMode),
                new KeyValueData("Software limits", SoftwareLimit),
                new KeyValueData("Backlash compensation", BacklashCompensation),
                new KeyValueData("Maximum velocity", MaximumVelocity),
                new KeyValueData("Maximum acceleration", MaximumAcceleration),
                new KeyValueData("Start velocity", StartVelocity),
                new KeyValueData("Stop velocity", StopVelocity),
                new KeyValueData("Fast stop deceleration", FastStopDeceleration),
                new KeyValueData("Maximum deceleration", MaximumDeceleration)
            }.Where(v => !string.IsNullOrEmpty(v.Value)).ToList();
        }

        /// <summary>
        /// An input or output a pulse generator reserves.
        /// </summary>
        public class PtoIo : TableListData
        {
            /// <summary>Gets or sets the I/O's address.</summary>
            public string Address { get; set; }

            /// <summary>Gets or sets what the I/O is for.</summary>
            public string Name { get; set; }

            /// <summary>Gets or sets the I/O's kind (normally open or closed …).</summary>
            public string Type { get; set; }
        }
    }
}
