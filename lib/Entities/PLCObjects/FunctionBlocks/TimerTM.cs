using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Timer function block (%TM).
    /// </summary>
    [Serializable]
    public class TimerTM : OtherFunctionBlockBase
    {
        #region Fields

        private TimerTypeEnum _type;
        private TimerTimeBaseEnum _base = TimerTimeBaseEnum.ms1;
        private ushort _preset;
        private bool _adjustable;
        private bool _isRetentive;
        private bool _isDynamicPreset;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block of index 0.
        /// </summary>
        public TimerTM()
        {
            Address = "%TM0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Names of the input pins of the block type.
        /// </summary>
        public static readonly IList<string> TimerInputs = Names("IN");

        /// <summary>
        /// Names of the output pins of the block type.
        /// </summary>
        public static readonly IList<string> TimerOutputs = Names("Q");

        /// <summary>
        /// Names of the word extensions of the block type.
        /// </summary>
        public static readonly IList<string> TimerExtensionsWord = Names("P", "V");

        /// <summary>
        /// Names of the double word extensions of the block type.
        /// </summary>
        public static readonly IList<string> TimerExtensionsDoubleWord = Names();

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.Timer; }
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
                Address = "%TM" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the names of the input pins.
        /// </summary>
        protected override IList<string> InputNames
        {
            get { return TimerInputs; }
        }

        /// <summary>
        /// Gets the names of the output pins.
        /// </summary>
        protected override IList<string> OutputNames
        {
            get { return TimerOutputs; }
        }

        /// <summary>
        /// Gets the names of the extensions.
        /// </summary>
        protected override IList<string> ExtensionNames
        {
            get { return TimerExtensionsWord.Concat(TimerExtensionsDoubleWord).ToList(); }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public TimerTypeEnum Type
        {
            get { return _type; }
            set
            {
                if (!Equals(_type, value))
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Gets or sets the base.
        /// </summary>
        public TimerTimeBaseEnum Base
        {
            get { return _base; }
            set
            {
                if (!Equals(_base, value))
                {
                    _base = value;
                    RaisePropertyChanged("Base");
                }
            }
        }

        /// <summary>
        /// Gets or sets the preset.
        /// </summary>
        public ushort Preset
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

        /// <summary>
        /// Gets or sets the is retentive.
        /// </summary>
        public bool IsRetentive
        {
            get { return _isRetentive; }
            set
            {
                if (!Equals(_isRetentive, value))
                {
                    _isRetentive = value;
                    RaisePropertyChanged("IsRetentive");
                }
            }
        }

        /// <summary>
        /// Gets or sets the is dynamic preset.
        /// </summary>
        public bool IsDynamicPreset
        {
            get { return _isDynamicPreset; }
            set
            {
                if (!Equals(_isDynamicPreset, value))
                {
                    _isDynamicPreset = value;
                    RaisePropertyChanged("IsDynamicPreset");
                }
            }
        }

        #endregion
    }
}
