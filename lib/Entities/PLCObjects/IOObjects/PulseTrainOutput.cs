using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// A pulse generator of a controller (%PTO, %PLS, %PWM or %FREQGEN, after its type), with its settings.
    /// </summary>
    [Serializable]
    public class PulseTrainOutput : BasePlcObject, IDoubleWordFunctionBlock
    {
        #region Pin names

        /// <summary>
        /// Names of the input pins of the pulse (PLS) block.
        /// </summary>
        public static readonly IList<string> PulseInputs = Names("IN", "R");

        /// <summary>
        /// Names of the output pins of the pulse (PLS) block.
        /// </summary>
        public static readonly IList<string> PulseOutputs = Names("Q", "D");

        /// <summary>
        /// Names of the word extensions of the pulse (PLS) block.
        /// </summary>
        public static readonly IList<string> PulseExtensionsWord = Names("P", "N");

        /// <summary>
        /// Names of the double word extensions of the pulse (PLS) block.
        /// </summary>
        public static readonly IList<string> PulseExtensionsDoubleWord = Names("PD", "ND");

        /// <summary>
        /// Names of the input pins of the pulse width modulation (PWM) block.
        /// </summary>
        public static readonly IList<string> PulseWidthModulationInputs = Names("IN");

        /// <summary>
        /// Names of the output pins of the pulse width modulation (PWM) block (it has none).
        /// </summary>
        public static readonly IList<string> PulseWidthModulationOutputs = Names();

        /// <summary>
        /// Names of the word extensions of the pulse width modulation (PWM) block.
        /// </summary>
        public static readonly IList<string> PulseWidthModulationExtensionsWord = Names("P", "R");

        /// <summary>
        /// Names of the double word extensions of the pulse width modulation (PWM) block (it has none).
        /// </summary>
        public static readonly IList<string> PulseWidthModulationExtensionsDoubleWord = Names();

        /// <summary>
        /// Names of the input pins of the frequency generator (FREQGEN) block.
        /// </summary>
        public static readonly IList<string> FrequencyGeneratorInputs = Names("IN");

        /// <summary>
        /// Names of the output pins of the frequency generator (FREQGEN) block.
        /// </summary>
        public static readonly IList<string> FrequencyGeneratorOutputs = Names("BUSY", "ERROR", "INFREQ");

        /// <summary>
        /// Names of the word extensions of the frequency generator (FREQGEN) block (it has none).
        /// </summary>
        public static readonly IList<string> FrequencyGeneratorExtensionsWord = Names();

        /// <summary>
        /// Names of the double word extensions of the frequency generator (FREQGEN) block.
        /// </summary>
        public static readonly IList<string> FrequencyGeneratorExtensionsDoubleWord = Names("FREQ");

        private static IList<string> Names(params string[] names)
        {
            return Array.AsReadOnly(names);
        }

        #endregion

        #region Fields

        private PtoTypeEnum _type;
        private int _globalIndex;
        private PtoObject _ptoObject = new PtoObject();
        private PtoTimeBaseEnum _timeBase;
        private ushort _preset;
        private int _signalFrequency;
        private bool _useDoubleWord;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets what the generator produces (none, PLS, PWM, PTO, frequency generator).
        /// </summary>
        public PtoTypeEnum Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                    RaisePropertyChanged("IsConfigured");
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the generator among all generators of the controller and its cartridges.
        /// </summary>
        public int GlobalIndex
        {
            get { return _globalIndex; }
            set
            {
                if (_globalIndex != value)
                {
                    _globalIndex = value;
                    RaisePropertyChanged("GlobalIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the motion settings used where the generator is a PTO.
        /// </summary>
        public PtoObject PtoObject
        {
            get { return _ptoObject; }
            set
            {
                if (_ptoObject != value)
                {
                    _ptoObject = value;
                    RaisePropertyChanged("PtoObject");
                }
            }
        }

        /// <summary>
        /// Gets or sets the time base of the PLS and PWM.
        /// </summary>
        public PtoTimeBaseEnum TimeBase
        {
            get { return _timeBase; }
            set
            {
                if (_timeBase != value)
                {
                    _timeBase = value;
                    RaisePropertyChanged("TimeBase");
                }
            }
        }

        /// <summary>
        /// Gets or sets the preset of the PLS and PWM.
        /// </summary>
        public ushort Preset
        {
            get { return _preset; }
            set
            {
                if (_preset != value)
                {
                    _preset = value;
                    RaisePropertyChanged("Preset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the frequency of the frequency generator, in Hz.
        /// </summary>
        public int SignalFrequency
        {
            get { return _signalFrequency; }
            set
            {
                if (_signalFrequency != value)
                {
                    _signalFrequency = value;
                    RaisePropertyChanged("SignalFrequency");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the pulse count is a double word.
        /// </summary>
        public bool UseDoubleWord
        {
            get { return _useDoubleWord; }
            set
            {
                if (_useDoubleWord != value)
                {
                    _useDoubleWord = value;
                    RaisePropertyChanged("UseDoubleWord");
                }
            }
        }

        /// <summary>
        /// Tells whether the generator has a type.
        /// </summary>
        public bool IsConfigured
        {
            get { return _type != PtoTypeEnum.None; }
        }

        #endregion

        #region Load

        /// <summary>
        /// Takes symbol, comment and settings of another generator, with a copy of its motion settings.
        /// </summary>
        public void Load(PulseTrainOutput source)
        {
            if (source == null)
            {
                return;
            }

            base.Load(source);
            PtoObject = source.PtoObject == null ? null : source.PtoObject.Clone();
        }

        #endregion

        #region Clone

        /// <summary>
        /// Copies the generator and its motion settings.
        /// </summary>
        public override object Clone()
        {
            var clone = (PulseTrainOutput)base.Clone();
            clone._ptoObject = _ptoObject == null ? null : _ptoObject.Clone();
            return clone;
        }

        #endregion
    }
}
