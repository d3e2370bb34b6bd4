using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// PID controller: measurement, setpoint, corrector, limits, alarms and outputs.
    /// </summary>
    [Serializable]
    public class Pid : BasePlcObject, IConfigurableObject, ICopyableFunctionBlock
    {
        #region Fields

        private PidTypeEnum _type = PidTypeEnum.Pid;
        private PidCorrectorTypeEnum _correctorType = PidCorrectorTypeEnum.Pid;
        private PidCorrectorDynamicEnum _correctorDynamic = PidCorrectorDynamicEnum.Disable;
        private PidActionTypeEnum _actionType = PidActionTypeEnum.Standard;
        private PidGenericTypeEnum _limitsModeType = PidGenericTypeEnum.Off;
        private PidGenericTypeEnum _manualModeType = PidGenericTypeEnum.Off;
        private bool _atModeAuthorized;
        private bool _alarmsActivated;
        private bool _pwmOutputEnabled;
        private bool _conversionAuthorized;
        private bool _measureRangeAuthorized;
        private bool _pidStatesEnabled;
        private bool _filterAuthorized;
        private string _wordAddress = string.Empty;
        private string _pidStates = string.Empty;
        private string _measurement = string.Empty;
        private string _conversionMinValue = string.Empty;
        private string _conversionMaxValue = string.Empty;
        private string _filterValue = string.Empty;
        private string _alarmLowValue = string.Empty;
        private string _alarmLowOutput = string.Empty;
        private string _alarmHighValue = string.Empty;
        private string _alarmHighOutput = string.Empty;
        private string _setpoint = string.Empty;
        private string _proportionalCoefficient = string.Empty;
        private string _integralActionCoefficient = string.Empty;
        private string _derivativeActionCoefficient = string.Empty;
        private string _samplingPeriod = string.Empty;
        private string _correctorDynamicWord = string.Empty;
        private string _measureRangeMaxValue = string.Empty;
        private string _measureRangeMinValue = string.Empty;
        private string _actionBit = string.Empty;
        private string _limitsBit = string.Empty;
        private string _minLimit = string.Empty;
        private string _maxLimit = string.Empty;
        private string _manualModeBit = string.Empty;
        private string _manualModeOutput = string.Empty;
        private string _analogOutput = string.Empty;
        private string _pwmPeriod = string.Empty;
        private string _pwmOutputBit = string.Empty;
        private string _trigger = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the PID of index 0.
        /// </summary>
        public Pid()
        {
            Address = "%PID0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public PidTypeEnum Type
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
        /// Gets or sets the corrector type.
        /// </summary>
        public PidCorrectorTypeEnum CorrectorType
        {
            get { return _correctorType; }
            set
            {
                if (!Equals(_correctorType, value))
                {
                    _correctorType = value;
                    RaisePropertyChanged("CorrectorType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the corrector dynamic.
        /// </summary>
        public PidCorrectorDynamicEnum CorrectorDynamic
        {
            get { return _correctorDynamic; }
            set
            {
                if (!Equals(_correctorDynamic, value))
                {
                    _correctorDynamic = value;
                    RaisePropertyChanged("CorrectorDynamic");
                }
            }
        }

        /// <summary>
        /// Gets or sets the action type.
        /// </summary>
        public PidActionTypeEnum ActionType
        {
            get { return _actionType; }
            set
            {
                if (!Equals(_actionType, value))
                {
                    _actionType = value;
                    RaisePropertyChanged("ActionType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the limits mode type.
        /// </summary>
        public PidGenericTypeEnum LimitsModeType
        {
            get { return _limitsModeType; }
            set
            {
                if (!Equals(_limitsModeType, value))
                {
                    _limitsModeType = value;
                    RaisePropertyChanged("LimitsModeType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the manual mode type.
        /// </summary>
        public PidGenericTypeEnum ManualModeType
        {
            get { return _manualModeType; }
            set
            {
                if (!Equals(_manualModeType, value))
                {
                    _manualModeType = value;
                    RaisePropertyChanged("ManualModeType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the at mode authorized.
        /// </summary>
        public bool AtModeAuthorized
        {
            get { return _atModeAuthorized; }
            set
            {
                if (!Equals(_atModeAuthorized, value))
                {
                    _atModeAuthorized = value;
                    RaisePropertyChanged("AtModeAuthorized");
                }
            }
        }

        /// <summary>
        /// Gets or sets the alarms activated.
        /// </summary>
        public bool AlarmsActivated
        {
            get { return _alarmsActivated; }
            set
            {
                if (!Equals(_alarmsActivated, value))
                {
                    _alarmsActivated = value;
                    RaisePropertyChanged("AlarmsActivated");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pwm output enabled.
        /// </summary>
        public bool PwmOutputEnabled
        {
            get { return _pwmOutputEnabled; }
            set
            {
                if (!Equals(_pwmOutputEnabled, value))
                {
                    _pwmOutputEnabled = value;
                    RaisePropertyChanged("PwmOutputEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the conversion authorized.
        /// </summary>
        public bool ConversionAuthorized
        {
            get { return _conversionAuthorized; }
            set
            {
                if (!Equals(_conversionAuthorized, value))
                {
                    _conversionAuthorized = value;
                    RaisePropertyChanged("ConversionAuthorized");
                }
            }
        }

        /// <summary>
        /// Gets or sets the measure range authorized.
        /// </summary>
        public bool MeasureRangeAuthorized
        {
            get { return _measureRangeAuthorized; }
            set
            {
                if (!Equals(_measureRangeAuthorized, value))
                {
                    _measureRangeAuthorized = value;
                    RaisePropertyChanged("MeasureRangeAuthorized");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pid states enabled.
        /// </summary>
        public bool PidStatesEnabled
        {
            get { return _pidStatesEnabled; }
            set
            {
                if (!Equals(_pidStatesEnabled, value))
                {
                    _pidStatesEnabled = value;
                    RaisePropertyChanged("PidStatesEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter authorized.
        /// </summary>
        public bool FilterAuthorized
        {
            get { return _filterAuthorized; }
            set
            {
                if (!Equals(_filterAuthorized, value))
                {
                    _filterAuthorized = value;
                    RaisePropertyChanged("FilterAuthorized");
                }
            }
        }

        /// <summary>
        /// Gets or sets the word address.
        /// </summary>
        public string WordAddress
        {
            get { return _wordAddress; }
            set
            {
                if (!Equals(_wordAddress, value))
                {
                    _wordAddress = value;
                    RaisePropertyChanged("WordAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pid states.
        /// </summary>
        public string PidStates
        {
            get { return _pidStates; }
            set
            {
                if (!Equals(_pidStates, value))
                {
                    _pidStates = value;
                    RaisePropertyChanged("PidStates");
                }
            }
        }

        /// <summary>
        /// Gets or sets the measurement.
        /// </summary>
        public string Measurement
        {
            get { return _measurement; }
            set
            {
                if (!Equals(_measurement, value))
                {
                    _measurement = value;
                    RaisePropertyChanged("Measurement");
                }
            }
        }

        /// <summary>
        /// Gets or sets the conversion min value.
        /// </summary>
        public string ConversionMinValue
        {
            get { return _conversionMinValue; }
            set
            {
                if (!Equals(_conversionMinValue, value))
                {
                    _conversionMinValue = value;
                    RaisePropertyChanged("ConversionMinValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the conversion max value.
        /// </summary>
        public string ConversionMaxValue
        {
            get { return _conversionMaxValue; }
            set
            {
                if (!Equals(_conversionMaxValue, value))
                {
                    _conversionMaxValue = value;
                    RaisePropertyChanged("ConversionMaxValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter value.
        /// </summary>
        public string FilterValue
        {
            get { return _filterValue; }
            set
            {
                if (!Equals(_filterValue, value))
                {
                    _filterValue = value;
                    RaisePropertyChanged("FilterValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the alarm low value.
        /// </summary>
        public string AlarmLowValue
        {
            get { return _alarmLowValue; }
            set
            {
                if (!Equals(_alarmLowValue, value))
                {
                    _alarmLowValue = value;
                    RaisePropertyChanged("AlarmLowValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the alarm low output.
        /// </summary>
        public string AlarmLowOutput
        {
            get { return _alarmLowOutput; }
            set
            {
                if (!Equals(_alarmLowOutput, value))
                {
                    _alarmLowOutput = value;
                    RaisePropertyChanged("AlarmLowOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the alarm high value.
        /// </summary>
        public string AlarmHighValue
        {
            get { return _alarmHighValue; }
            set
            {
                if (!Equals(_alarmHighValue, value))
                {
                    _alarmHighValue = value;
                    RaisePropertyChanged("AlarmHighValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the alarm high output.
        /// </summary>
        public string AlarmHighOutput
        {
            get { return _alarmHighOutput; }
            set
            {
                if (!Equals(_alarmHighOutput, value))
                {
                    _alarmHighOutput = value;
                    RaisePropertyChanged("AlarmHighOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the setpoint.
        /// </summary>
        public string Setpoint
        {
            get { return _setpoint; }
            set
            {
                if (!Equals(_setpoint, value))
                {
                    _setpoint = value;
                    RaisePropertyChanged("Setpoint");
                }
            }
        }

        /// <summary>
        /// Gets or sets the proportional coefficient.
        /// </summary>
        public string ProportionalCoefficient
        {
            get { return _proportionalCoefficient; }
            set
            {
                if (!Equals(_proportionalCoefficient, value))
                {
                    _proportionalCoefficient = value;
                    RaisePropertyChanged("ProportionalCoefficient");
                }
            }
        }

        /// <summary>
        /// Gets or sets the integral action coefficient.
        /// </summary>
        public string IntegralActionCoefficient
        {
            get { return _integralActionCoefficient; }
            set
            {
                if (!Equals(_integralActionCoefficient, value))
                {
                    _integralActionCoefficient = value;
                    RaisePropertyChanged("IntegralActionCoefficient");
                }
            }
        }

        /// <summary>
        /// Gets or sets the derivative action coefficient.
        /// </summary>
        public string DerivativeActionCoefficient
        {
            get { return _derivativeActionCoefficient; }
            set
            {
                if (!Equals(_derivativeActionCoefficient, value))
                {
                    _derivativeActionCoefficient = value;
                    RaisePropertyChanged("DerivativeActionCoefficient");
                }
            }
        }

        /// <summary>
        /// Gets or sets the sampling period.
        /// </summary>
        public string SamplingPeriod
        {
            get { return _samplingPeriod; }
            set
            {
                if (!Equals(_samplingPeriod, value))
                {
                    _samplingPeriod = value;
                    RaisePropertyChanged("SamplingPeriod");
                }
            }
        }

        /// <summary>
        /// Gets or sets the corrector dynamic word.
        /// </summary>
        public string CorrectorDynamicWord
        {
            get { return _correctorDynamicWord; }
            set
            {
                if (!Equals(_correctorDynamicWord, value))
                {
                    _correctorDynamicWord = value;
                    RaisePropertyChanged("CorrectorDynamicWord");
                }
            }
        }

        /// <summary>
        /// Gets or sets the measure range max value.
        /// </summary>
        public string MeasureRangeMaxValue
        {
            get { return _measureRangeMaxValue; }
            set
            {
                if (!Equals(_measureRangeMaxValue, value))
                {
                    _measureRangeMaxValue = value;
                    RaisePropertyChanged("MeasureRangeMaxValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the measure range min value.
        /// </summary>
        public string MeasureRangeMinValue
        {
            get { return _measureRangeMinValue; }
            set
            {
                if (!Equals(_measureRangeMinValue, value))
                {
                    _measureRangeMinValue = value;
                    RaisePropertyChanged("MeasureRangeMinValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the action bit.
        /// </summary>
        public string ActionBit
        {
            get { return _actionBit; }
            set
            {
                if (!Equals(_actionBit, value))
                {
                    _actionBit = value;
                    RaisePropertyChanged("ActionBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the limits bit.
        /// </summary>
        public string LimitsBit
        {
            get { return _limitsBit; }
            set
            {
                if (!Equals(_limitsBit, value))
                {
                    _limitsBit = value;
                    RaisePropertyChanged("LimitsBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min limit.
        /// </summary>
        public string MinLimit
        {
            get { return _minLimit; }
            set
            {
                if (!Equals(_minLimit, value))
                {
                    _minLimit = value;
                    RaisePropertyChanged("MinLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max limit.
        /// </summary>
        public string MaxLimit
        {
            get { return _maxLimit; }
            set
            {
                if (!Equals(_maxLimit, value))
                {
                    _maxLimit = value;
                    RaisePropertyChanged("MaxLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the manual mode bit.
        /// </summary>
        public string ManualModeBit
        {
            get { return _manualModeBit; }
            set
            {
                if (!Equals(_manualModeBit, value))
                {
                    _manualModeBit = value;
                    RaisePropertyChanged("ManualModeBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the manual mode output.
        /// </summary>
        public string ManualModeOutput
        {
            get { return _manualModeOutput; }
            set
            {
                if (!Equals(_manualModeOutput, value))
                {
                    _manualModeOutput = value;
                    RaisePropertyChanged("ManualModeOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the analog output.
        /// </summary>
        public string AnalogOutput
        {
            get { return _analogOutput; }
            set
            {
                if (!Equals(_analogOutput, value))
                {
                    _analogOutput = value;
                    RaisePropertyChanged("AnalogOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pwm period.
        /// </summary>
        public string PwmPeriod
        {
            get { return _pwmPeriod; }
            set
            {
                if (!Equals(_pwmPeriod, value))
                {
                    _pwmPeriod = value;
                    RaisePropertyChanged("PwmPeriod");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pwm output bit.
        /// </summary>
        public string PwmOutputBit
        {
            get { return _pwmOutputBit; }
            set
            {
                if (!Equals(_pwmOutputBit, value))
                {
                    _pwmOutputBit = value;
                    RaisePropertyChanged("PwmOutputBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the trigger.
        /// </summary>
        public string Trigger
        {
            get { return _trigger; }
            set
            {
                if (!Equals(_trigger, value))
                {
                    _trigger = value;
                    RaisePropertyChanged("Trigger");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the index; the address follows it.
        /// </summary>
        public override int Index
        {
            get { return base.Index; }
            set
            {
                base.Index = value;
                Address = "%PID" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets whether the PID has a measurement and an output.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigured
        {
            get { return !string.IsNullOrEmpty(Measurement) && (!string.IsNullOrEmpty(AnalogOutput) || (PwmOutputEnabled && !string.IsNullOrEmpty(PwmOutputBit))); }
        }

        /// <summary>
        /// Takes the configuration of another block of the same type (address, index, symbol and
        /// comment stay).
        /// </summary>
        public void LoadConfiguration(object source)
        {
            FunctionBlockConfiguration.Copy(this, source);
        }

        /// <summary>
        /// Gets whether the configuration is that of a new block of the same type.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return FunctionBlockConfiguration.IsDefault(this);
        }

        #endregion
    }
}
