using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Up/down counter function block (%C).
    /// </summary>
    [Serializable]
    public class Counter : OtherFunctionBlockBase
    {
        #region Fields

        private uint _preset = 9999;
        private bool _adjustable;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block of index 0.
        /// </summary>
        public Counter()
        {
            Address = "%C0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Names of the input pins of the block type.
        /// </summary>
        public static readonly IList<string> CounterInputs = Names("R", "S", "CU", "CD");

        /// <summary>
        /// Names of the output pins of the block type.
        /// </summary>
        public static readonly IList<string> CounterOutputs = Names("E", "D", "F");

        /// <summary>
        /// Names of the word extensions of the block type.
        /// </summary>
        public static readonly IList<string> CounterExtensionsWord = Names("P", "V");

        /// <summary>
        /// Names of the double word extensions of the block type.
        /// </summary>
        public static readonly IList<string> CounterExtensionsDoubleWord = Names();

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.Counter; }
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
                Address = "%C" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the names of the input pins.
        /// </summary>
        protected override IList<string> InputNames
        {
            get { return CounterInputs; }
        }

        /// <summary>
        /// Gets the names of the output pins.
        /// </summary>
        protected override IList<string> OutputNames
        {
            get { return CounterOutputs; }
        }

        /// <summary>
        /// Gets the names of the extensions.
        /// </summary>
        protected override IList<string> ExtensionNames
        {
            get { return CounterExtensionsWord.Concat(CounterExtensionsDoubleWord).ToList(); }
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
        /// Gets or sets the adjustable.
        /// </summary>
        public bool Adjustable
        {
            get { return _adjustable; }
            set
            {
                if (!Equals(_adjustable, value))
                {
                    _adjustable = value;
                    RaisePropertyChanged("Adjustable");
                }
            }
        }

        #endregion
    }
}
