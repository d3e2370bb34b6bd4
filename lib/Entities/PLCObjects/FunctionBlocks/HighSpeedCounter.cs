using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// High speed counter function block (%HSC) with its dedicated inputs, reflex outputs and thresholds.
    /// </summary>
    [Serializable]
    public class HighSpeedCounter : OtherFunctionBlockBase, IDoubleWordFunctionBlock, IConfigurableObject
    {
        #region Fields

        private HscTypeEnum _type;
        private HscTimeWindowEnum _timeWindow;
        private uint _preset;
        private bool _adjustable;
        private bool _useDoubleWord;
        private ObservableCollection<ReflexOutput> _reflexOutputs = new ObservableCollection<ReflexOutput>();
        private ObservableCollection<DedicatedInput> _dedicatedInputs = new ObservableCollection<DedicatedInput>();
        private ObservableCollection<Threshold> _thresholds = new ObservableCollection<Threshold>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block of index 0.
        /// </summary>
        public HighSpeedCounter()
        {
            Address = "%HSC0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Names of the input pins of the block type.
        /// </summary>
        public static readonly IList<string> HighSpeedCounterInputs = Names("IN", "S");

        /// <summary>
        /// Names of the output pins of the block type.
        /// </summary>
        public static readonly IList<string> HighSpeedCounterOutputs = Names("U", "F", "TH0", "TH1");

        /// <summary>
        /// Names of the word extensions of the block type.
        /// </summary>
        public static readonly IList<string> HighSpeedCounterExtensionsWord = Names("V", "P", "S0", "S1", "C", "T");

        /// <summary>
        /// Names of the double word extensions of the block type.
        /// </summary>
        public static readonly IList<string> HighSpeedCounterExtensionsDoubleWord = Names("VD", "PD", "S0D", "S1D", "CD");

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.HighSpeedCounter; }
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
                Address = "%HSC" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the names of the input pins.
        /// </summary>
        protected override IList<string> InputNames
        {
            get { return HighSpeedCounterInputs; }
        }

        /// <summary>
        /// Gets the names of the output pins.
        /// </summary>
        protected override IList<string> OutputNames
        {
            get { return HighSpeedCounterOutputs; }
        }

        /// <summary>
        /// Gets the names of the extensions.
        /// </summary>
        protected override IList<string> ExtensionNames
        {
            get { return HighSpeedCounterExtensionsWord.Concat(HighSpeedCounterExtensionsDoubleWord).ToList(); }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public HscTypeEnum Type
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
        /// Gets or sets the time window.
        /// </summary>
        public HscTimeWindowEnum TimeWindow
        {
            get { return _timeWindow; }
            set
            {
                if (!Equals(_timeWindow, value))
                {
                    _timeWindow = value;
                    RaisePropertyChanged("TimeWindow");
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
        /// Creates the counter with the given number of reflex outputs.
        /// </summary>
        public HighSpeedCounter(int reflexOutputNumber)
            : this()
        {
            for (int i = 0; i < reflexOutputNumber; i++)
            {
                _reflexOutputs.Add(new ReflexOutput { Index = (uint)i });
            }
        }

        /// <summary>
        /// Gets or sets the reflex outputs.
        /// </summary>
        public ObservableCollection<ReflexOutput> ReflexOutputs
        {
            get { return _reflexOutputs; }
            set { _reflexOutputs = value ?? new ObservableCollection<ReflexOutput>(); }
        }

        /// <summary>
        /// Gets or sets the dedicated inputs.
        /// </summary>
        public ObservableCollection<DedicatedInput> DedicatedInputs
        {
            get { return _dedicatedInputs; }
            set { _dedicatedInputs = value ?? new ObservableCollection<DedicatedInput>(); }
        }

        /// <summary>
        /// Gets or sets the thresholds.
        /// </summary>
        public ObservableCollection<Threshold> Thresholds
        {
            get { return _thresholds; }
            set { _thresholds = value ?? new ObservableCollection<Threshold>(); }
        }

        /// <summary>
        /// Gets whether the counter has no counting function, whatever its other settings.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return Type == HscTypeEnum.None;
        }

        /// <summary>
        /// Gets whether a counting function is chosen for the counter.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigured
        {
            get { return Type != HscTypeEnum.None; }
        }

        /// <summary>
        /// Takes symbol, comment and configuration (function, preset, reflex outputs, dedicated
        /// inputs and thresholds) of another counter; address and index stay.
        /// </summary>
        public void Load(HighSpeedCounter source)
        {
            if (source == null)
            {
                return;
            }

            var copy = (HighSpeedCounter)source.Clone();
            Symbol = copy.Symbol;
            Comment = copy.Comment;
            Type = copy.Type;
            TimeWindow = copy.TimeWindow;
            Preset = copy.Preset;
            Adjustable = copy.Adjustable;
            UseDoubleWord = copy.UseDoubleWord;
            ReflexOutputs = copy.ReflexOutputs;
            DedicatedInputs = copy.DedicatedInputs;
            Thresholds = copy.Thresholds;
            RaisePropertyChanged("ReflexOutputs");
            RaisePropertyChanged("DedicatedInputs");
            RaisePropertyChanged("Thresholds");
        }

        /// <summary>
        /// Copies the counter with copies of its reflex outputs and dedicated inputs.
        /// </summary>
        public override object Clone()
        {
            var clone = (HighSpeedCounter)base.Clone();
            clone._reflexOutputs = new ObservableCollection<ReflexOutput>(_reflexOutputs.Select(r => new ReflexOutput { Index = r.Index, MappingIndex = r.MappingIndex, Activated = r.Activated, LessThanS0 = r.LessThanS0, GreaterOrEqualThanS0 = r.GreaterOrEqualThanS0, GreaterOrEqualThanS1 = r.GreaterOrEqualThanS1 }));
            clone._dedicatedInputs = new ObservableCollection<DedicatedInput>(_dedicatedInputs.Select(d => new DedicatedInput { Index = d.Index, Editable = d.Editable, Activated = d.Activated, IsAvailable = d.IsAvailable }));
            clone._thresholds = new ObservableCollection<Threshold>(_thresholds);
            return clone;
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
                if (input.Address == input.Address && _dedicatedInputs.Any(d => d.Activated && d.Index == input.Index))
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
