using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Fast counter function block (%FC): counts pulses of a digital input.
    /// </summary>
    [Serializable]
    public class FastCounter : OtherFunctionBlockBase, IDoubleWordFunctionBlock, IConfigurableObject
    {
        #region Fields

        private string _input;
        private FastCounterConfigurationEnum _configured = FastCounterConfigurationEnum.None;
        private uint _preset;
        private bool _useDoubleWord;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block of index 0.
        /// </summary>
        public FastCounter()
        {
            Address = "%FC0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Names of the input pins of the block type.
        /// </summary>
        public static readonly IList<string> FastCounterInputs = Names("IN", "S");

        /// <summary>
        /// Names of the output pins of the block type.
        /// </summary>
        public static readonly IList<string> FastCounterOutputs = Names("D");

        /// <summary>
        /// Names of the word extensions of the block type.
        /// </summary>
        public static readonly IList<string> FastCounterExtensionsWord = Names("V", "P");

        /// <summary>
        /// Names of the double word extensions of the block type.
        /// </summary>
        public static readonly IList<string> FastCounterExtensionsDoubleWord = Names("VD", "PD");

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.FastCounter; }
        }

        /// <summary>
        /// Gets or sets the index; the address follows it.
        /// </summary>
        public override int Index
        {
            get { return base.Index; }
            set
            {
                base.Index = value;
                Address = "%FC" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the names of the input pins.
        /// </summary>
        protected override IList<string> InputNames
        {
            get { return FastCounterInputs; }
        }

        /// <summary>
        /// Gets the names of the output pins.
        /// </summary>
        protected override IList<string> OutputNames
        {
            get { return FastCounterOutputs; }
        }

        /// <summary>
        /// Gets the names of the extensions.
        /// </summary>
        protected override IList<string> ExtensionNames
        {
            get { return FastCounterExtensionsWord.Concat(FastCounterExtensionsDoubleWord).ToList(); }
        }

        /// <summary>
        /// Gets or sets the input.
        /// </summary>
        public string Input
        {
            get { return _input; }
            set
            {
                if (!Equals(_input, value))
                {
                    _input = value;
                    RaisePropertyChanged("Input");
                }
            }
        }

        /// <summary>
        /// Gets or sets the configured.
        /// </summary>
        public FastCounterConfigurationEnum Configured
        {
            get { return _configured; }
            set
            {
                if (!Equals(_configured, value))
                {
                    _configured = value;
                    RaisePropertyChanged("Configured");
                }
            }
        }

        /// <summary>
        /// Gets or sets the preset.
        /// </summary>
        public uint Preset
        {
            get { return _preset; }
            set
            {
                if (!Equals(_preset, value))
                {
                    _preset = value;
                    RaisePropertyChanged("Preset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the use double word.
        /// </summary>
        public bool UseDoubleWord
        {
            get { return _useDoubleWord; }
            set
            {
                if (!Equals(_useDoubleWord, value))
                {
                    _useDoubleWord = value;
                    RaisePropertyChanged("UseDoubleWord");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether a function is chosen for the counter.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigured
        {
            get { return Configured != FastCounterConfigurationEnum.None; }
        }

        /// <summary>
        /// Records the block's usage on the digital input it counts and removes it from the one
        /// it counted before.
        /// </summary>
        public void UpdateIoUsage(PlcEntity plc)
        {
            if (plc == null || plc.Cpu == null)
            {
                return;
            }

            foreach (BasePlcObject input in plc.Cpu.DigitalInputs)
            {
                if (input.Address == Input && IsConfigured)
                {
                    if (!input.Usages.Contains(Address))
                    {
                        input.AddUsage(Address);
                    }
                }
                else if (input.Usages.Contains(Address))
                {
                    input.RemoveUsage(Address);
                }
            }
        }

        #endregion
    }
}
