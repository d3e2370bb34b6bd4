using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Drum controller function block (%DR): sets output bits step by step.
    /// </summary>
    [Serializable]
    public class Drum : OtherFunctionBlockBase
    {
        #region Fields

        private ushort _stepsNumber = 1;
        private ObservableCollection<BitForDrum> _bits = new ObservableCollection<BitForDrum>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block of index 0.
        /// </summary>
        public Drum()
        {
            Address = "%DR0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Names of the input pins of the block type.
        /// </summary>
        public static readonly IList<string> DrumInputs = Names("R", "U");

        /// <summary>
        /// Names of the output pins of the block type.
        /// </summary>
        public static readonly IList<string> DrumOutputs = Names("F");

        /// <summary>
        /// Names of the word extensions of the block type.
        /// </summary>
        public static readonly IList<string> DrumExtensionsWord = Names("S");

        /// <summary>
        /// Names of the double word extensions of the block type.
        /// </summary>
        public static readonly IList<string> DrumExtensionsDoubleWord = Names();

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.Drum; }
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
                Address = "%DR" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the names of the input pins.
        /// </summary>
        protected override IList<string> InputNames
        {
            get { return DrumInputs; }
        }

        /// <summary>
        /// Gets the names of the output pins.
        /// </summary>
        protected override IList<string> OutputNames
        {
            get { return DrumOutputs; }
        }

        /// <summary>
        /// Gets the names of the extensions.
        /// </summary>
        protected override IList<string> ExtensionNames
        {
            get { return DrumExtensionsWord.Concat(DrumExtensionsDoubleWord).ToList(); }
        }

        /// <summary>
        /// Gets or sets the steps number.
        /// </summary>
        public ushort StepsNumber
        {
            get { return _stepsNumber; }
            set
            {
                if (!Equals(_stepsNumber, value))
                {
                    _stepsNumber = value;
                    RaisePropertyChanged("StepsNumber");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the output bits with their state in each step.
        /// </summary>
        public ObservableCollection<BitForDrum> Bits
        {
            get { return _bits; }
            set { _bits = value ?? new ObservableCollection<BitForDrum>(); }
        }

        /// <summary>
        /// Copies the drum with copies of its bits.
        /// </summary>
        public override object Clone()
        {
            var clone = (Drum)base.Clone();
            clone._bits = new ObservableCollection<BitForDrum>(_bits.Select(b => b.Clone()));
            return clone;
        }

        #endregion
    }
}
