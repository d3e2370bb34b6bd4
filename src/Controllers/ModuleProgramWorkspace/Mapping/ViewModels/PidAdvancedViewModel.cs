/*
 * Edits a Pid function block through a bindable copy of its settings. The constructor takes the
 * model, CleanCurrentViewModel copies the stored values into the properties, and
 * SaveCurrentViewModel updates usage tracking and writes the values back. Each string setter
 * stores its input upper-cased, or the empty string for null or empty input, then asks for
 * revalidation of the tab flags and of the fields whose checks read it. Validation goes through
 * the IDataErrorInfo indexer, which checks one field at a time with MappingValidationHelper; Error
 * and the per-tab flags join those messages. Mode properties such as Type, AtModeAuthorized,
 * ActionType, LimitsModeType and CorrectorDynamic rewrite dependent fields when set, so the order
 * of assignments in the load and reset methods decides which value remains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// View model for the Pid type function block.
    /// </summary>
    public class PidAdvancedViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// The model being edited. UpdateUsages reads its stored operands as the previous usages,
        /// and SaveProperties writes the edited values into it. When the constructor receives null,
        /// nothing is loaded into the fields.
        /// </summary>
        private Pid _pid;

        /// <summary>
        /// Backing field for Type. Setting it to None makes the indexer return no errors at all,
        /// and it makes SaveCurrentViewModel reset every field before writing them back.
        /// </summary>
        private PidTypeEnum _type;
        private string _wordAddress;
        private bool _pidStatesEnabled;
        private string _pidStates;

        private string _measurement;
        private bool _measureRangeAuthorized;
        private string _measureRangeMinValue;
        private string _measureRangeMaxValue;
        private bool _conversionAuthorized;
        private string _conversionMinValue;
        private string _conversionMaxValue;
        private bool _filterAuthorized;
        private string _filterValue;
        private bool _alarmsActivated;
        private string _alarmLowValue;
        private string _alarmLowOutput;
        private string _alarmHighValue;
        private string _alarmHighOutput;

        private string _setpoint;
        private PidCorrectorTypeEnum _correctorType;
        private string _proportionalCoefficient;
        private string _integralActionCoefficient;
        private string _derivativeActionCoefficient;
        private string _samplingPeriod;
        /// <summary>
        /// Backing field for AtModeAuthorized. When true it also forces ActionType to InputHardware
        /// and turns on the AT-specific checks in the indexer.
        /// </summary>
        private bool _autoTuningModeAuthorized;
        private string _correctorDynamicWord;

        /// <summary>
        /// Backing field for ActionType. Its setter returns early on an unchanged value, so
        /// ActionBit is rewritten only when the direction actually changes.
        /// </summary>
        private PidActionTypeEnum _actionType;
        private string _actionBit;
        /// <summary>
        /// Backing field for LimitsModeType. Auto, Inhib and Dynamic each give LimitsBit a
        /// different value when the mode changes.
        /// </summary>
        private PidGenericTypeEnum _limitsModeType;
        private string _limitsBit;
        private string _minLimit;
        private string _maxLimit;
        private PidGenericTypeEnum _manualModeType;
        private string _manualModeBit;
        private string _manualModeOutput;
        private string _analogOutput;
        private bool _pwmOutputEnabled;
        private string _pwmPeriod;
        private string _pwmOutputBit;

        private string _trigger;
        /// <summary>
        /// Backing field for CorrectorDynamic. Any value other than Word clears
        /// _correctorDynamicWord directly.
        /// </summary>
        private PidCorrectorDynamicEnum _correctorDynamic;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Pid function block.
        /// </summary>
        public Pid Pid
        {
            get
            {
                return _pid;
            }
            set
            {
                // Only the model reference changes here. The edited fields are not reloaded from
                // the new model, and reloading through CleanCurrentViewModel happens only while
                // Dirty is true.
                _pid = value;
                this.OnPropertyChanged("Pid");
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the TD corrector is enabled.
        /// </summary>
        public bool IsTdEnabled
        {
            get
            {
                // Computed on each read from CorrectorType, so every corrector type except Pi
                // counts as enabled. The property has no backing field and no setter raises a
                // notice under its own name.
                return this.CorrectorType != PidCorrectorTypeEnum.Pi;
            }
        }

        #region Type tab

        /// <summary>
        /// Get or set the Pid Type.
        /// </summary>
        public PidTypeEnum Type
        {
            get
            {
                return this._type;
            }

            set
            {
                // The checks below read _type directly, so the new value is stored before any of
                // them run.
                this._type = value;

                // Pi leaves the auto-tuning flag as it was. Any other type sets it, true only for
                // PidInverse and PidAutotuning. Example: PidInverse sets AtModeAuthorized to true,
                // whose setter moves ActionType to InputHardware and empties ActionBit. Pid or
                // None sets it to false and leaves ActionType alone.
                if (this._type != PidTypeEnum.Pi)
                {
                    this.AtModeAuthorized = (this._type == PidTypeEnum.PidInverse || this._type == PidTypeEnum.PidAutotuning);
                }

                // Every type except Pid and PidAutotuning forces the corrector to Pid, so only
                // those two leave the corrector choice to the user. Example: None, Pi and
                // PidInverse all end with CorrectorType equal to Pid.
                if (this._type != PidTypeEnum.Pid && this._type != PidTypeEnum.PidAutotuning)
                {
                    this.CorrectorType = PidCorrectorTypeEnum.Pid;
                }

                // With no type chosen the states option is switched off. Its setter then also
                // refreshes the PidStates check and the general tab flag.
                if (this._type == PidTypeEnum.None)
                {
                    this.PidStatesEnabled = false;
                }

                // Update the IsTDEnabled property
                this.CorrectorType = this.CorrectorType;

                // Announced only after the dependent fields above are settled, so a view reacting
                // to the type change sees the forced values already in place.
                this.OnPropertyChanged("Type");

                // Update the validation rules on tabs depending the selected type
                this.UpdateFieldValidation("IsConfigured");
                // The WordAddress check only applies to the Pi type, so it is refreshed together
                // with every tab flag whenever the type moves.
                this.UpdateFieldValidation("WordAddress");
                this.UpdateFieldValidation("IsGeneralTabNotValid");
                this.UpdateFieldValidation("IsInputTabNotValid");
                this.UpdateFieldValidation("IsPidTabNotValid");
                this.UpdateFieldValidation("IsAtTabNotValid");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        #endregion

        #region General tab

        /// <summary>
        /// Gets a boolean value indicating if something is not valid in the general tab.
        /// </summary>
        public bool IsGeneralTabNotValid
        {
            get
            {
                // Joins the indexer messages for this tab's fields; any non-empty text makes the
                // flag true. Example: a valid WordAddress with PidStatesEnabled true and a
                // PidStates value that fails the memory-word check gives the states message, so
                // the flag is true.
                return !string.IsNullOrEmpty(this["PidStates"] + this["WordAddress"]);
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if something is not valid in the input tab.
        /// </summary>
        public bool IsInputTabNotValid
        {
            get
            {
                // The measure range values are not part of this flag, even though their properties
                // sit in the Input tab region. Their errors are counted under IsAtTabNotValid.
                return !string.IsNullOrEmpty(this["Measurement"] + this["FilterValue"] + this["ConversionMinValue"] + this["ConversionMaxValue"] +
                                             this["AlarmLowValue"] + this["AlarmHighValue"] + this["AlarmLowOutput"] + this["AlarmHighOutput"]);
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if something is not valid in the PID tab.
        /// </summary>
        public bool IsPidTabNotValid
        {
            get
            {
                // Setpoint is part of this flag and its check reads the conversion values. This is
                // why the conversion setters also refresh IsPidTabNotValid.
                return !string.IsNullOrEmpty(this["Setpoint"] + this["ProportionalCoefficient"]
                                             + this["IntegralActionCoefficient"] + this["DerivativeActionCoefficient"] + this["SamplingPeriod"]);
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if something is not valid in the At tab.
        /// </summary>
        public bool IsAtTabNotValid
        {
            get
            {
                // The measure range errors appear here because their check applies only when AT
                // mode and the range option are both enabled.
                return !string.IsNullOrEmpty(this["CorrectorDynamicWord"] + this["MeasureRangeMinValue"] +
                                             this["MeasureRangeMaxValue"] + this["Trigger"]);
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if something is not valid in the output tab.
        /// </summary>
        public bool IsOutputTabNotValid
        {
            get
            {
                // AnalogOutput is checked regardless of any option flag, so an empty or malformed
                // analog output keeps this tab marked invalid whenever a type is chosen.
                return !string.IsNullOrEmpty(this["ActionBit"] + this["LimitsBit"] + this["MinLimit"] + this["MaxLimit"]
                                             + this["ManualModeBit"] + this["ManualModeOutput"] + this["AnalogOutput"] +
                                             this["PwmPeriod"] + this["PwmOutputBit"]);
            }
        }

        /// <summary>
        /// Gets the boolean value indicating if the Pid is configured
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                // Any type other than None counts as configured. The Type setter refreshes this
                // flag after every change of type.
                return this._type != PidTypeEnum.None;
            }
        }

        /// <summary>
        /// Gets or sets the word address.
        /// </summary>
        public string WordAddress
        {
            get
            {
                return this._wordAddress;
            }
            set
            {
                // Upper-cased with the invariant culture so that checks and usage lists see one
                // spelling; null and empty input both become the empty string. Example: "%mw5" is
                // stored as "%MW5".
                this._wordAddress = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("WordAddress");
                this.UpdateFieldValidation("IsGeneralTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the PID states are enabled.
        /// </summary>
        public bool PidStatesEnabled
        {
            get
            {
                return this._pidStatesEnabled;
            }
            set
            {
                // The PidStates check reports an error only while this flag is true, so toggling
                // it refreshes that check as well as the tab flag.
                this._pidStatesEnabled = value;
                this.OnPropertyChanged("PidStatesEnabled");
                this.UpdateFieldValidation("PidStates");
                this.UpdateFieldValidation("IsGeneralTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the PID states.
        /// </summary>
        public string PidStates
        {
            get
            {
                return this._pidStates;
            }
            set
            {
                // Stored in the same normalized form as the other operands. The check in the
                // indexer tests it against memory words only while PidStatesEnabled is true.
                this._pidStates = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("PidStates");
                this.UpdateFieldValidation("IsGeneralTabNotValid");
            }
        }

        #endregion

        #region Input tab

        /// <summary>
        /// Gets or sets the Measurement.
        /// </summary>
        public string Measurement
        {
            get
            {
                return this._measurement;
            }
            set
            {
                // The Measurement check has no enabling flag. Once a type is chosen, its message
                // comes straight from GetMeasurementErrorsForPid.
                this._measurement = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("Measurement");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the measurement in a range is authorized.
        /// </summary>
        public bool MeasureRangeAuthorized
        {
            get
            {
                return this._measureRangeAuthorized;
            }

            set
            {
                // Refreshes both range ends and the AT tab flag, because the range check in the
                // indexer tests this flag together with AtModeAuthorized.
                this._measureRangeAuthorized = value;
                this.OnPropertyChanged("MeasureRangeAuthorized");
                this.UpdateFieldValidation("MeasureRangeMinValue");
                this.UpdateFieldValidation("MeasureRangeMaxValue");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the measure range min value.
        /// </summary>
        public string MeasureRangeMinValue
        {
            get
            {
                return this._measureRangeMinValue;
            }

            set
            {
                // The two ends are validated as one pair and share one message, so changing the
                // minimum also refreshes the maximum.
                this._measureRangeMinValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("MeasureRangeMinValue");
                this.UpdateFieldValidation("MeasureRangeMaxValue");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the measure range max value.
        /// </summary>
        public string MeasureRangeMaxValue
        {
            get
            {
                return this._measureRangeMaxValue;
            }

            set
            {
                // Mirrors the minimum: changing the maximum also refreshes the minimum, so both
                // ends show or clear the range error together.
                this._measureRangeMaxValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("MeasureRangeMaxValue");
                this.UpdateFieldValidation("MeasureRangeMinValue");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the conversion is authorized.
        /// </summary>
        public bool ConversionAuthorized
        {
            get
            {
                return this._conversionAuthorized;
            }

            set
            {
                // Toggling conversion changes the scale used by the setpoint check as well as
                // whether the two conversion ends are checked. Both ends, Setpoint and the Input
                // and PID tab flags are therefore refreshed.
                this._conversionAuthorized = value;
                this.OnPropertyChanged("ConversionAuthorized");
                this.UpdateFieldValidation("ConversionMaxValue");
                this.UpdateFieldValidation("ConversionMinValue");
                this.UpdateFieldValidation("Setpoint");
                this.UpdateFieldValidation("IsInputTabNotValid");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the conversion min value.
        /// </summary>
        public string ConversionMinValue
        {
            get
            {
                return this._conversionMinValue;
            }

            set
            {
                // IsValidConversionValueForPid receives both ends, and GetSetPointErrorsFromPid
                // takes them as the scale. A new minimum therefore refreshes the maximum and
                // Setpoint too.
                this._conversionMinValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("ConversionMinValue");
                this.UpdateFieldValidation("ConversionMaxValue");
                this.UpdateFieldValidation("Setpoint");
                this.UpdateFieldValidation("IsInputTabNotValid");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the conversion max value.
        /// </summary>
        public string ConversionMaxValue
        {
            get
            {
                return this._conversionMaxValue;
            }

            set
            {
                // Same dependencies as the minimum: the other end and Setpoint are refreshed
                // because both checks read this value.
                this._conversionMaxValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("ConversionMaxValue");
                this.UpdateFieldValidation("ConversionMinValue");
                this.UpdateFieldValidation("Setpoint");
                this.UpdateFieldValidation("IsInputTabNotValid");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the alarms are activated.
        /// </summary>
        public bool AlarmsActivated
        {
            get
            {
                return this._alarmsActivated;
            }

            set
            {
                // All four alarm checks return empty while alarms are off, so toggling the flag
                // refreshes every one of them and the Input tab flag.
                this._alarmsActivated = value;
                this.OnPropertyChanged("AlarmsActivated");
                this.UpdateFieldValidation("AlarmLowValue");
                this.UpdateFieldValidation("AlarmLowOutput");
                this.UpdateFieldValidation("AlarmHighValue");
                this.UpdateFieldValidation("AlarmHighOutput");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the low alarm value.
        /// </summary>
        public string AlarmLowValue
        {
            get
            {
                return this._alarmLowValue;
            }

            set
            {
                // The low and high values are compared with IsValidMinMaxValuesForPid, and the
                // alarm outputs are compared with the PWM output bit. Each alarm field therefore
                // refreshes the other three.
                this._alarmLowValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("AlarmLowValue");
                this.UpdateFieldValidation("AlarmLowOutput");
                this.UpdateFieldValidation("AlarmHighValue");
                this.UpdateFieldValidation("AlarmHighOutput");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the low alarm output.
        /// </summary>
        public string AlarmLowOutput
        {
            get
            {
                return this._alarmLowOutput;
            }

            set
            {
                // An alarm output is checked against the PWM output bit and against project usage,
                // and the sibling alarm fields are refreshed along with it.
                this._alarmLowOutput = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("AlarmLowOutput");
                this.UpdateFieldValidation("AlarmLowValue");
                this.UpdateFieldValidation("AlarmHighValue");
                this.UpdateFieldValidation("AlarmHighOutput");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the high alarm value.
        /// </summary>
        public string AlarmHighValue
        {
            get
            {
                return this._alarmHighValue;
            }

            set
            {
                this._alarmHighValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("AlarmHighValue");
                this.UpdateFieldValidation("AlarmLowValue");
                this.UpdateFieldValidation("AlarmLowOutput");
                this.UpdateFieldValidation("AlarmHighOutput");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the high alarm output.
        /// </summary>
        public string AlarmHighOutput
        {
            get
            {
                return this._alarmHighOutput;
            }

            set
            {
                this._alarmHighOutput = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("AlarmHighOutput");
                this.UpdateFieldValidation("AlarmLowValue");
                this.UpdateFieldValidation("AlarmLowOutput");
                this.UpdateFieldValidation("AlarmHighValue");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        #endregion

        #region PID tab

        /// <summary>
        /// Gets or sets the setpoint.
        /// </summary>
        public string Setpoint
        {
            get
            {
                return this._setpoint;
            }
            set
            {
                // The setpoint check also depends on ConversionAuthorized and the conversion ends,
                // which refresh Setpoint from their own setters.
                this._setpoint = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("Setpoint");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the corrector type.
        /// </summary>
        public PidCorrectorTypeEnum CorrectorType
        {
            get
            {
                return this._correctorType;
            }
            set
            {
                // Choosing Pi sets DerivativeActionCoefficient to "0" through its setter. The
                // indexer also skips the derivative check for Pi. Other corrector types leave the
                // coefficient unchanged.
                this._correctorType = value;
                this.OnPropertyChanged("CorrectorType");
                this.UpdateFieldValidation("IsPidTabNotValid");

                if (this._correctorType == PidCorrectorTypeEnum.Pi)
                {
                    this.DerivativeActionCoefficient = "0";
                }
            }
        }

        /// <summary>
        /// Gets or sets the proportional coefficient.
        /// </summary>
        public string ProportionalCoefficient
        {
            get
            {
                return this._proportionalCoefficient;
            }
            set
            {
                // The check passes bounds 1 and 10000 together with AtModeAuthorized to
                // GetCoefficientsErrorsFromPid. The AtModeAuthorized setter refreshes this field
                // for that reason.
                this._proportionalCoefficient = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("ProportionalCoefficient");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the integral action coefficient.
        /// </summary>
        public string IntegralActionCoefficient
        {
            get
            {
                return this._integralActionCoefficient;
            }
            set
            {
                // Checked with bounds 0 and 36000 and the AT flag, in the same way as the
                // proportional coefficient.
                this._integralActionCoefficient = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("IntegralActionCoefficient");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the derivative action coefficient.
        /// </summary>
        public string DerivativeActionCoefficient
        {
            get
            {
                return this._derivativeActionCoefficient;
            }
            set
            {
                // Checked with bounds 0 and 10000 only when the corrector is not Pi. For Pi the
                // CorrectorType setter writes "0" here.
                this._derivativeActionCoefficient = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("DerivativeActionCoefficient");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the sampling period.
        /// </summary>
        public string SamplingPeriod
        {
            get
            {
                return this._samplingPeriod;
            }
            set
            {
                // Checked by GetMwxKwOrConstErrorsFromPid with bounds 1 and 10000. No option flag
                // turns this check off.
                this._samplingPeriod = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("SamplingPeriod");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        #endregion

        #region AT tab

        /// <summary>
        /// Gets or sets a boolean value indicating if the AT mode is authorized
        /// </summary>
        public bool AtModeAuthorized
        {
            get
            {
                return this._autoTuningModeAuthorized;
            }
            set
            {
                // Turning AT on forces ActionType to InputHardware, which empties ActionBit for
                // entry. Turning it off leaves ActionType as it was. The coefficient, trigger,
                // dynamic word and range checks all read this flag, so each of them is refreshed
                // below.
                this._autoTuningModeAuthorized = value;

                if (this._autoTuningModeAuthorized)
                {
                    this.ActionType = PidActionTypeEnum.InputHardware;
                }

                this.OnPropertyChanged("AtModeAuthorized");
                this.UpdateFieldValidation("ProportionalCoefficient");
                this.UpdateFieldValidation("IntegralActionCoefficient");
                this.UpdateFieldValidation("DerivativeActionCoefficient");
                this.UpdateFieldValidation("Trigger");
                this.UpdateFieldValidation("CorrectorDynamicWord");
                this.UpdateFieldValidation("MeasureRangeMinValue");
                this.UpdateFieldValidation("MeasureRangeMaxValue");
                this.UpdateFieldValidation("IsPidTabNotValid");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the corrector dynamic word.
        /// </summary>
        public string CorrectorDynamicWord
        {
            get
            {
                return this._correctorDynamicWord;
            }

            set
            {
                // The word is checked against memory words only when AT mode is on and
                // CorrectorDynamic is Word.
                this._correctorDynamicWord = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("CorrectorDynamicWord");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the corrector dynamic.
        /// </summary>
        public PidCorrectorDynamicEnum CorrectorDynamic
        {
            get
            {
                return this._correctorDynamic;
            }
            set
            {
                // Any dynamic other than Word clears the word through the backing field. The value
                // becomes null rather than the empty string its setter would store, and no
                // CorrectorDynamicWord notice is raised here. CleanCurrentViewModel loads the word
                // before the dynamic, so a stored word is kept only when the stored dynamic is
                // Word.
                this._correctorDynamic = value;

                if (this._correctorDynamic != PidCorrectorDynamicEnum.Word)
                {
                    this._correctorDynamicWord = null;
                }

                this.OnPropertyChanged("CorrectorDynamic");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the trigger value.
        /// </summary>
        public string Trigger
        {
            get
            {
                return this._trigger;
            }

            set
            {
                // Validated only in AT mode: first as a digital value, then through
                // IsUsedDigitalInput.
                this._trigger = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("Trigger");
                this.UpdateFieldValidation("IsAtTabNotValid");
            }
        }

        #endregion

        #region Outputs tab

        /// <summary>
        /// Gets or sets the action type.
        /// </summary>
        public PidActionTypeEnum ActionType
        {
            get
            {
                return this._actionType;
            }
            set
            {
                // The early return keeps ActionBit from being rewritten when the same direction is
                // assigned again. Example: a second assignment of OutputsLessThanSetpoint leaves
                // whatever ActionBit holds untouched.
                if (this._actionType == value)
                {
                    return;
                }

                this._actionType = value;

                // The two fixed directions write the constant "0" or "1" into ActionBit.
                // InputHardware empties it so that a bit operand can be entered and checked by the
                // indexer. Any other enum value throws ArgumentOutOfRangeException.
                switch (this._actionType)
                {
                    case PidActionTypeEnum.OutputsLessThanSetpoint:
                        {
                            this.ActionBit = "0";
                            break;
                        }
                    case PidActionTypeEnum.OutputsGreatherThanSetpoint:
                        {
                            this.ActionBit = "1";
                            break;
                        }
                    case PidActionTypeEnum.InputHardware:
                        {
                            this.ActionBit = string.Empty;
                            break;
                        }

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Announced after ActionBit is set, so the Output tab flag is refreshed with the
                // new bit already in place.
                this.OnPropertyChanged("ActionType");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the action bit.
        /// </summary>
        public string ActionBit
        {
            get
            {
                return this._actionBit;
            }
            set
            {
                this._actionBit = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("ActionBit");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the limits mode.
        /// </summary>
        public PidGenericTypeEnum LimitsModeType
        {
            get
            {
                return this._limitsModeType;
            }
            set
            {
                // Only a new value rewrites LimitsBit: Auto writes "1", Inhib writes "0" and
                // Dynamic empties it for entry. The notice and the refresh below run even when the
                // value did not change.
                if (this._limitsModeType != value)
                {
                    this._limitsModeType = value;
                    switch (this._limitsModeType)
                    {
                        case PidGenericTypeEnum.Auto:
                            {
                                this.LimitsBit = "1";
                                break;
                            }
                        case PidGenericTypeEnum.Inhib:
                            {
                                this.LimitsBit = "0";
                                break;
                            }
                        case PidGenericTypeEnum.Dynamic:
                            {
                                this.LimitsBit = string.Empty;
                                break;
                            }
                        default:
                            {
                                throw new ArgumentOutOfRangeException();
                            }
                    }
                }

                this.OnPropertyChanged("LimitsModeType");
                // IsLimiteEnabled is derived from this mode, so it is the property refreshed here.
                this.UpdateFieldValidation("IsLimiteEnabled");
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the limit mode is enabled.
        /// </summary>
        public bool IsLimiteEnabled
        {
            get
            {
                // Auto and Dynamic both count as enabled; only Inhib disables the limits.
                return this.LimitsModeType != PidGenericTypeEnum.Inhib;
            }
        }
        /// <summary>
        /// Gets a boolean value indicating if the manual mode is enabled.
        /// </summary>
        public bool IsManualModeEnabled
        {
            get
            {
                // True for Auto and Dynamic; this is the exact opposite of IsManualModeInhibit.
                return this.ManualModeType != PidGenericTypeEnum.Inhib;
            }
        }
        /// <summary>
        /// Gets a boolean value indicating if the manual mode is inhibit.
        /// </summary>
        public bool IsManualModeInhibit
        {
            get
            {
                // True only for Inhib; it is the complement of IsManualModeEnabled.
                return this.ManualModeType == PidGenericTypeEnum.Inhib;
            }
        }

        /// <summary>
        /// Gets or sets the limits bit.
        /// </summary>
        public string LimitsBit
        {
            get
            {
                return this._limitsBit;
            }
            set
            {
                // Stored as entered. SaveProperties keeps it only in Dynamic mode; Auto and Inhib
                // store the empty string.
                this._limitsBit = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("LimitsBit");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the min limit value.
        /// </summary>
        public string MinLimit
        {
            get
            {
                return this._minLimit;
            }
            set
            {
                // The minimum and maximum are validated together against bounds 1 and 10000, with
                // the same formatted message for both, whenever limits are not inhibited.
                this._minLimit = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("MinLimit");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the max limit value.
        /// </summary>
        public string MaxLimit
        {
            get
            {
                return this._maxLimit;
            }
            set
            {
                this._maxLimit = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("MaxLimit");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the manual mode type.
        /// </summary>
        public PidGenericTypeEnum ManualModeType
        {
            get
            {
                return this._manualModeType;
            }
            set
            {
                // Unlike LimitsModeType, this setter does not rewrite ManualModeBit.
                // SaveProperties decides what is stored: the bit is kept only for Dynamic, and the
                // output is kept for Auto and Dynamic.
                this._manualModeType = value;
                this.OnPropertyChanged("ManualModeType");
                this.UpdateFieldValidation("IsManualModeInhibit");
            }
        }

        /// <summary>
        /// Gets or sets the manual mode bit value.
        /// </summary>
        public string ManualModeBit
        {
            get
            {
                return this._manualModeBit;
            }
            set
            {
                // Its check runs IsValidDigitalValueForPid only in Dynamic mode. In every mode,
                // once a type is chosen, it also asks IsUsedDigitalInput about the value.
                this._manualModeBit = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("ManualModeBit");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the manual mode output value.
        /// </summary>
        public string ManualModeOutput
        {
            get
            {
                return this._manualModeOutput;
            }
            set
            {
                // Checked with bounds 0 and 10000 unless the manual mode is Inhib.
                this._manualModeOutput = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("ManualModeOutput");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the analog output value.
        /// </summary>
        public string AnalogOutput
        {
            get
            {
                return this._analogOutput;
            }
            set
            {
                // Checked first for syntax and then for validity, with no enabling flag, once a
                // type is chosen.
                this._analogOutput = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("AnalogOutput");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }
        /// <summary>
        /// Gets or sets a boolean value indicating if the Pwm output are enabled.
        /// </summary>
        public bool PwmOutputEnabled
        {
            get
            {
                return this._pwmOutputEnabled;
            }
            set
            {
                // Switching PWM on or off changes whether PwmPeriod and PwmOutputBit are checked,
                // so the Output tab flag is refreshed.
                this._pwmOutputEnabled = value;
                this.OnPropertyChanged("PwmOutputEnabled");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }
        /// <summary>
        /// Gets or sets the Pwm period value.
        /// </summary>
        public string PwmPeriod
        {
            get
            {
                return this._pwmPeriod;
            }
            set
            {
                // Checked with bounds 1 and 500 only while PWM output is enabled.
                this._pwmPeriod = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("PwmPeriod");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the Pwm output bit value.
        /// </summary>
        public string PwmOutputBit
        {
            get
            {
                return this._pwmOutputBit;
            }
            set
            {
                // While PWM is enabled, it is checked for sharing with both alarm outputs, for
                // digital output validity, and for usage when it starts with "%Q".
                this._pwmOutputBit = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("PwmOutputBit");
                this.UpdateFieldValidation("IsOutputTabNotValid");
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets a boolean value indicating whether the function block enables the filter input or not.
        /// </summary>
        public bool FilterAuthorized
        {
            get
            {
                return this._filterAuthorized;
            }

            set
            {
                // Refreshes both the Input and PID tab flags after the flag changes.
                this._filterAuthorized = value;
                this.OnPropertyChanged("FilterAuthorized");
                this.UpdateFieldValidation("IsInputTabNotValid");
                this.UpdateFieldValidation("IsPidTabNotValid");
            }
        }

        /// <summary>
        /// Gets or sets the filter value.
        /// </summary>
        public string FilterValue
        {
            get
            {
                return this._filterValue;
            }

            set
            {
                // Checked with bounds 1 and 10000 only while FilterAuthorized is true.
                // SaveProperties stores "" when the filter is off.
                this._filterValue = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                this.OnPropertyChanged("FilterValue");
                this.UpdateFieldValidation("IsInputTabNotValid");
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the project hmi is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Read from the shared application context on every get. Nothing in this class
                // raises a notice when the connection changes.
                return SoMachineBasicContext.Instance.ApplicationContext.IsConnected;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PidAdvancedViewModel"/> class.
        /// </summary>
        /// <param name="pid">The model.</param>
        public PidAdvancedViewModel(Pid pid)
        {
            // The model is kept even when null; the block below is skipped in that case.
            this._pid = pid;
            if (this._pid != null)
            {
                // Going through the Type setter lets the dependent values (AT flag, corrector
                // type, states flag) follow the stored type before anything else is loaded.
                this.Type = pid.Type;
                // Copies the stored values into the fields, but only if Dirty reports true at this
                // point.
                this.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Validates a the Pid function block.
        /// </summary>
        /// <param name="tabIndex">The function block's tab index</param>
        public void Validate(int tabIndex)
        {
            // Tab indexes 0 to 4 are General, Input, PID, AT and Output in that order; each case
            // asks for revalidation through one field of that tab. Any other index does nothing.
            switch (tabIndex)
            {
                case 0: this.UpdateFieldValidation("PidStates");
                    break;
                case 1: this.UpdateFieldValidation("Measurement");
                    break;
                case 2: this.UpdateFieldValidation("Setpoint");
                    break;
                case 3: this.UpdateFieldValidation("CorrectorDynamicWord");
                    break;
                case 4: this.UpdateFieldValidation("ActionBit");
                    break;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the view model is dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                // Reports the base class's Dirty flag; the class has no child view models.
                return this.Dirty;
            }
        }

        /// <summary>
        /// Saves the Pid function block
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // UpdateUsages runs before SaveProperties because it reads the previous operands from
            // the model, which SaveProperties overwrites.
            if (this.IsValid)
            {
                this.UpdateUsages();
            }

            // With type None the indexer reports no errors, so IsValid was true above and
            // UpdateUsages built an empty current list. The fields are then reset, and the valid
            // branch below writes those empty values into the model. Example: saving a configured
            // block after choosing None passes all its previous % operands with an empty current
            // list and stores empty strings in every operand field.
            if (this._type == PidTypeEnum.None)
            {
                this.ResetProperties();
                this.SetClean();
            }

            // When any field has an error, nothing is written to the model and the view model
            // stays dirty. Usages are not updated either.
            if (this.IsValid)
            {
                this.SaveProperties();
                this.SetClean();
            }
        }
        /// <summary>
        /// Resets the Pid function block properties
        /// </summary>
        private void ResetProperties()
        {
            // Order matters where setters cascade. ActionType and LimitsModeType first write "0"
            // into ActionBit and LimitsBit, and the assignments right after them empty those bits
            // again. AtModeAuthorized false leaves ActionType alone, so the explicit ActionType
            // assignment decides it.
            this.WordAddress = string.Empty;
            this.PidStatesEnabled = false;
            this.PidStates = string.Empty;
            this.Measurement = string.Empty;
            this.MeasureRangeAuthorized = false;
            this.MeasureRangeMinValue = string.Empty;
            this.MeasureRangeMaxValue = string.Empty;
            this.ConversionAuthorized = false;
            // A chained assignment runs right to left through each setter, so every field in the
            // chain receives the empty string and raises its own notices.
            this.ConversionMinValue = this.ConversionMaxValue = string.Empty;
            this.FilterAuthorized = false;
            this.FilterValue = "";
            this.AlarmsActivated = false;
            this.AlarmLowValue = this.AlarmLowOutput = this.AlarmHighValue = this.AlarmHighOutput = string.Empty;
            this.Setpoint = string.Empty;
            this.CorrectorType = PidCorrectorTypeEnum.Pid;
            this.ProportionalCoefficient = string.Empty;
            this.IntegralActionCoefficient = string.Empty;
            this.DerivativeActionCoefficient = string.Empty;
            this.SamplingPeriod = string.Empty;
            this.AtModeAuthorized = false;
            // Sets ActionBit to "0" through the ActionType setter, unless the type was already
            // OutputsLessThanSetpoint; the next line empties it in either case.
            this.ActionType = PidActionTypeEnum.OutputsLessThanSetpoint;
            this.ActionBit = string.Empty;
            this.LimitsModeType = PidGenericTypeEnum.Inhib;
            this.MinLimit = this.MaxLimit = this.LimitsBit = string.Empty;
            this.ManualModeType = PidGenericTypeEnum.Inhib;
            this.ManualModeBit = this.ManualModeOutput = string.Empty;
            this.AnalogOutput = string.Empty;
            this.PwmOutputEnabled = false;
            this.PwmPeriod = this.PwmOutputBit = string.Empty;
            // Disable clears the word field to null through the CorrectorDynamic setter; the next
            // line then sets it to the empty string through its own setter.
            this.CorrectorDynamic = PidCorrectorDynamicEnum.Disable;
            this.CorrectorDynamicWord = string.Empty;
            this.Trigger = string.Empty;
        }

        /// <summary>
        /// Save the properties of the Pid function block
        /// </summary>
        private void SaveProperties()
        {
            // Writes every edited field into the model. Values that belong to a disabled option
            // are replaced with empty strings, so the model keeps no operand for a feature that is
            // switched off.
            this._pid.Type = this._type;
            // The word address is stored only for the Pi type; every other type stores the empty
            // string.
            this._pid.WordAddress = this._type == PidTypeEnum.Pi ? this.WordAddress : string.Empty;
            this._pid.PidStatesEnabled = this.PidStatesEnabled;
            // The flag is stored as is, and the states operand only while the flag is on.
            this._pid.PidStates = this.PidStatesEnabled ? this.PidStates : string.Empty;
            this._pid.Measurement = this.Measurement;
            this._pid.ConversionAuthorized = this.ConversionAuthorized;
            if (this.ConversionAuthorized)
            {
                this._pid.ConversionMinValue = this.ConversionMinValue;
                this._pid.ConversionMaxValue = this.ConversionMaxValue;
            }
            else
            {
                this._pid.ConversionMinValue = this._pid.ConversionMaxValue = string.Empty;
            }

            this._pid.FilterAuthorized = this.FilterAuthorized;
            this._pid.FilterValue = this.FilterAuthorized ? this.FilterValue : "";

            this._pid.AlarmsActivated = this.AlarmsActivated;
            if (this.AlarmsActivated)
            {
                this._pid.AlarmLowValue = this.AlarmLowValue;
                this._pid.AlarmLowOutput = this.AlarmLowOutput;
                this._pid.AlarmHighValue = this.AlarmHighValue;
                this._pid.AlarmHighOutput = this.AlarmHighOutput;
            }
            else
            {
                this._pid.AlarmLowValue = this._pid.AlarmLowOutput = this._pid.AlarmHighValue = this._pid.AlarmHighOutput = string.Empty;
            }

            // The derivative coefficient is written for every corrector type; for Pi it is
            // normally "0" from the CorrectorType setter.
            this._pid.Setpoint = this.Setpoint;
            this._pid.CorrectorType = this.CorrectorType;
            this._pid.ProportionalCoefficient = this.ProportionalCoefficient;
            this._pid.IntegralActionCoefficient = this.IntegralActionCoefficient;
            this._pid.DerivativeActionCoefficient = this.DerivativeActionCoefficient;
            this._pid.SamplingPeriod = this.SamplingPeriod;

            // Corrector dynamic and the measure range are written only in AT mode. With AT off,
            // the word, the trigger and the range values are emptied; the stored dynamic and range
            // flag keep their old model values.
            this._pid.AtModeAuthorized = this.AtModeAuthorized;
            if (this.AtModeAuthorized)
            {
                this._pid.CorrectorDynamic = this.CorrectorDynamic;
                this._pid.CorrectorDynamicWord = this.CorrectorDynamicWord;
                this._pid.Trigger = this.Trigger;

                this._pid.MeasureRangeAuthorized = this.MeasureRangeAuthorized;
                if (this.MeasureRangeAuthorized)
                {
                    this._pid.MeasureRangeMinValue = this.MeasureRangeMinValue;
                    this._pid.MeasureRangeMaxValue = this.MeasureRangeMaxValue;
                }
                else
                {
                    this._pid.MeasureRangeMaxValue = string.Empty;
                    this._pid.MeasureRangeMinValue = string.Empty;
                }
            }
            else
            {
                this._pid.CorrectorDynamicWord = this._pid.Trigger = string.Empty;
                this._pid.MeasureRangeMaxValue = this._pid.MeasureRangeMinValue = string.Empty;
            }

            // ActionBit is stored as it stands, so the fixed directions keep the "0" or "1" their
            // setter wrote, and InputHardware keeps the entered operand.
            this._pid.ActionType = this.ActionType;
            this._pid.ActionBit = this.ActionBit;

            this._pid.LimitsModeType = this.LimitsModeType;
            // Dynamic keeps the entered bit. Auto stores an empty bit even though its setter wrote
            // "1", and Inhib empties the bit and both limits. Example: Auto with MinLimit "10"
            // stores LimitsBit "" and MinLimit "10".
            if (this.LimitsModeType != PidGenericTypeEnum.Inhib)
            {
                this._pid.LimitsBit = this.LimitsModeType == PidGenericTypeEnum.Dynamic ? this.LimitsBit : string.Empty;
                this._pid.MinLimit = this.MinLimit;
                this._pid.MaxLimit = this.MaxLimit;
            }
            else
            {
                this._pid.MinLimit = this._pid.MaxLimit = this._pid.LimitsBit = string.Empty;
            }

            this._pid.ManualModeType = this.ManualModeType;
            // Same pattern as the limits: the bit is kept only for Dynamic, the output for Auto
            // and Dynamic, and Inhib empties both.
            if (this.ManualModeType != PidGenericTypeEnum.Inhib)
            {
                this._pid.ManualModeBit = this.ManualModeType == PidGenericTypeEnum.Dynamic ? this.ManualModeBit : string.Empty;
                this._pid.ManualModeOutput = this.ManualModeOutput;
            }
            else
            {
                this._pid.ManualModeBit = this._pid.ManualModeOutput = string.Empty;
            }
            // The analog output has no enabling flag and is written unconditionally.
            this._pid.AnalogOutput = this.AnalogOutput;
            this._pid.PwmOutputEnabled = this.PwmOutputEnabled;
            // Period and output bit are kept only while PWM is enabled.
            if (this.PwmOutputEnabled)
            {
                this._pid.PwmPeriod = this.PwmPeriod;
                this._pid.PwmOutputBit = this.PwmOutputBit;
            }
            else
            {
                this._pid.PwmPeriod = this._pid.PwmOutputBit = string.Empty;
            }
        }

        /// <summary>
        /// Updates the usage of the Pid function block.
        /// </summary>
        private void UpdateUsages()
        {
            // Builds two lists of operands that start with "%": previousUsages from the values
            // stored in the model, and currentUsages from the edited fields, filtered by their
            // option flags and modes. Both lists then go with the block's address to
            // UpdateUsageOfUsedObjects. Constants and empty fields enter neither list, and an
            // operand used by two fields is added twice.
            var previousUsages = new List<string>();
            var currentUsages = new List<string>();

            // Stored values are taken regardless of the flags in the model, because SaveProperties
            // empties the fields of disabled options.
            if (!string.IsNullOrEmpty(this._pid.WordAddress) && this._pid.WordAddress.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.WordAddress);
            }

            if (!string.IsNullOrEmpty(this._pid.PidStates) && this._pid.PidStates.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.PidStates);
            }

            if (!string.IsNullOrEmpty(this._pid.Measurement) && this._pid.Measurement.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.Measurement);
            }

            if (!string.IsNullOrEmpty(this._pid.ConversionMinValue) && this._pid.ConversionMinValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.ConversionMinValue);
            }

            if (!string.IsNullOrEmpty(this._pid.ConversionMaxValue) && this._pid.ConversionMaxValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.ConversionMaxValue);
            }

            if (!string.IsNullOrEmpty(this._pid.FilterValue) && this._pid.FilterValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.FilterValue);
            }

            if (!string.IsNullOrEmpty(this._pid.AlarmLowValue) && this._pid.AlarmLowValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.AlarmLowValue);
            }

            if (!string.IsNullOrEmpty(this._pid.AlarmLowOutput) && this._pid.AlarmLowOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.AlarmLowOutput);
            }

            if (!string.IsNullOrEmpty(this._pid.AlarmHighValue) && this._pid.AlarmHighValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.AlarmHighValue);
            }

            if (!string.IsNullOrEmpty(this._pid.AlarmHighOutput) && this._pid.AlarmHighOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.AlarmHighOutput);
            }

            if (!string.IsNullOrEmpty(this._pid.Setpoint) && this._pid.Setpoint.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.Setpoint);
            }

            if (!string.IsNullOrEmpty(this._pid.ProportionalCoefficient) && this._pid.ProportionalCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.ProportionalCoefficient);
            }

            if (!string.IsNullOrEmpty(this._pid.IntegralActionCoefficient) && this._pid.IntegralActionCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.IntegralActionCoefficient);
            }

            if (!string.IsNullOrEmpty(this._pid.DerivativeActionCoefficient) && this._pid.DerivativeActionCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.DerivativeActionCoefficient);
            }

            if (!string.IsNullOrEmpty(this._pid.SamplingPeriod) && this._pid.SamplingPeriod.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.SamplingPeriod);
            }

            if (!string.IsNullOrEmpty(this._pid.CorrectorDynamicWord) && this._pid.CorrectorDynamicWord.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.CorrectorDynamicWord);
            }

            if (!string.IsNullOrEmpty(this._pid.Trigger) && this._pid.Trigger.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.Trigger);
            }

            if (!string.IsNullOrEmpty(this._pid.ActionBit) && this._pid.ActionBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.ActionBit);
            }

            if (!string.IsNullOrEmpty(this._pid.LimitsBit) && this._pid.LimitsBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.LimitsBit);
            }

            if (!string.IsNullOrEmpty(this._pid.MinLimit) && this._pid.MinLimit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.MinLimit);
            }

            if (!string.IsNullOrEmpty(this._pid.MaxLimit) && this._pid.MaxLimit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.MaxLimit);
            }

            if (!string.IsNullOrEmpty(this._pid.ManualModeBit) && this._pid.ManualModeBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.ManualModeBit);
            }

            if (!string.IsNullOrEmpty(this._pid.ManualModeOutput) && this._pid.ManualModeOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.ManualModeOutput);
            }

            if (!string.IsNullOrEmpty(this._pid.AnalogOutput) && this._pid.AnalogOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.AnalogOutput);
            }

            if (!string.IsNullOrEmpty(this._pid.PwmPeriod) && this._pid.PwmPeriod.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.PwmPeriod);
            }

            if (!string.IsNullOrEmpty(this._pid.PwmOutputBit) && this._pid.PwmOutputBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.PwmOutputBit);
            }

            if (!string.IsNullOrEmpty(this._pid.MeasureRangeMinValue) && this._pid.MeasureRangeMinValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.MeasureRangeMinValue);
            }

            if (!string.IsNullOrEmpty(this._pid.MeasureRangeMaxValue) && this._pid.MeasureRangeMaxValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                previousUsages.Add(this._pid.MeasureRangeMaxValue);
            }

            // Manage the usages based on the view output
            if (this._type != PidTypeEnum.None)
            {
                // With type None this whole block is skipped and currentUsages stays empty. Inside
                // it, the word address counts only for Pi, matching what SaveProperties keeps.
                if (this._type == PidTypeEnum.Pi && !string.IsNullOrEmpty(this.WordAddress) && this.WordAddress.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.WordAddress);
                }

                // Each following condition repeats the option flag that SaveProperties uses, so an
                // operand in a disabled option is not counted even though the field still holds
                // it.
                if (this.PidStatesEnabled && !string.IsNullOrEmpty(this.PidStates) && this.PidStates.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.PidStates);
                }

                if (!string.IsNullOrEmpty(this.Measurement) && this.Measurement.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.Measurement);
                }

                if (this.ConversionAuthorized && !string.IsNullOrEmpty(this.ConversionMinValue) && this.ConversionMinValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.ConversionMinValue);
                }

                if (this.ConversionAuthorized && !string.IsNullOrEmpty(this.ConversionMaxValue) && this.ConversionMaxValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.ConversionMaxValue);
                }

                if (this.FilterAuthorized && !string.IsNullOrEmpty(this.FilterValue) && this.FilterValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.FilterValue);
                }

                if (this.AlarmsActivated && !string.IsNullOrEmpty(this.AlarmLowValue) && this.AlarmLowValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.AlarmLowValue);
                }

                if (this.AlarmsActivated && !string.IsNullOrEmpty(this.AlarmLowOutput) && this.AlarmLowOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.AlarmLowOutput);
                }

                if (this.AlarmsActivated && !string.IsNullOrEmpty(this.AlarmHighValue) && this.AlarmHighValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.AlarmHighValue);
                }

                if (this.AlarmsActivated && !string.IsNullOrEmpty(this.AlarmHighOutput) && this.AlarmHighOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.AlarmHighOutput);
                }

                if (!string.IsNullOrEmpty(this.Setpoint) && this.Setpoint.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.Setpoint);
                }

                if (!string.IsNullOrEmpty(this.ProportionalCoefficient) && this.ProportionalCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.ProportionalCoefficient);
                }

                if (!string.IsNullOrEmpty(this.IntegralActionCoefficient) && this.IntegralActionCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.IntegralActionCoefficient);
                }

                // The derivative coefficient counts only for the Pid corrector type.
                if (this.CorrectorType == PidCorrectorTypeEnum.Pid && !string.IsNullOrEmpty(this.DerivativeActionCoefficient) && this.DerivativeActionCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.DerivativeActionCoefficient);
                }

                if (!string.IsNullOrEmpty(this.SamplingPeriod) && this.SamplingPeriod.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.SamplingPeriod);
                }

                // The dynamic word, the trigger and the range ends count only in AT mode, and the
                // range ends also need MeasureRangeAuthorized, as in SaveProperties.
                if (this.AtModeAuthorized && !string.IsNullOrEmpty(this.CorrectorDynamicWord) && this.CorrectorDynamicWord.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.CorrectorDynamicWord);
                }

                if (this.AtModeAuthorized && !string.IsNullOrEmpty(this.Trigger) && this.Trigger.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.Trigger);
                }

                if (this.AtModeAuthorized && this.MeasureRangeAuthorized && !string.IsNullOrEmpty(this.MeasureRangeMinValue) && this.MeasureRangeMinValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.MeasureRangeMinValue);
                }

                if (this.AtModeAuthorized && this.MeasureRangeAuthorized && !string.IsNullOrEmpty(this.MeasureRangeMaxValue) && this.MeasureRangeMaxValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.MeasureRangeMaxValue);
                }

                // ActionBit counts only for InputHardware. The fixed directions hold "0" or "1",
                // which carry no % prefix anyway.
                if (this.ActionType == PidActionTypeEnum.InputHardware && !string.IsNullOrEmpty(this.ActionBit) && this.ActionBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.ActionBit);
                }

                // LimitsBit counts only in Dynamic mode, while the two limit values count in both
                // Auto and Dynamic.
                if (this.LimitsModeType == PidGenericTypeEnum.Dynamic &&
                    !string.IsNullOrEmpty(this.LimitsBit) &&
                    (this.LimitsBit.StartsWith("%", StringComparison.OrdinalIgnoreCase)))
                {
                    currentUsages.Add(this.LimitsBit);
                }

                if (this.LimitsModeType != PidGenericTypeEnum.Inhib && !string.IsNullOrEmpty(this.MinLimit) && this.MinLimit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.MinLimit);
                }

                if (this.LimitsModeType != PidGenericTypeEnum.Inhib && !string.IsNullOrEmpty(this.MaxLimit) && this.MaxLimit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.MaxLimit);
                }

                // ManualModeBit counts only in Dynamic mode; ManualModeOutput counts whenever the
                // manual mode is not Inhib.
                if (this.ManualModeType == PidGenericTypeEnum.Dynamic &&
                    !string.IsNullOrEmpty(this.ManualModeBit) &&
                    this.ManualModeBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.ManualModeBit);
                }

                if (this.ManualModeType != PidGenericTypeEnum.Inhib && !string.IsNullOrEmpty(this.ManualModeOutput) && this.ManualModeOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.ManualModeOutput);
                }

                if (!string.IsNullOrEmpty(this.AnalogOutput) && this.AnalogOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.AnalogOutput);
                }

                if (this.PwmOutputEnabled && !string.IsNullOrEmpty(this.PwmPeriod) && this.PwmPeriod.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.PwmPeriod);
                }

                if (this.PwmOutputEnabled && !string.IsNullOrEmpty(this.PwmOutputBit) && this.PwmOutputBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    currentUsages.Add(this.PwmOutputBit);
                }
            }

            // The model's Address identifies this block as the owner of both lists.
            SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(currentUsages, previousUsages, this._pid.Address);
        }

        /// <summary>
        /// Cleans the current View Model.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // Reloads only when Dirty is true, so calling this on a clean view model leaves any
            // field values as they are.
            if (this.Dirty)
            {
                // Type is loaded first because its setter forces values on AtModeAuthorized,
                // CorrectorType and PidStatesEnabled; the assignments below then replace them with
                // the stored ones.
                this.Type = this._pid.Type;
                this.WordAddress = this._pid.WordAddress;
                this.PidStatesEnabled = this._pid.PidStatesEnabled;
                this.PidStates = this._pid.PidStates;
                this.Measurement = this._pid.Measurement;
                this.MeasureRangeAuthorized = this._pid.MeasureRangeAuthorized;
                this.MeasureRangeMinValue = this._pid.MeasureRangeMinValue;
                this.MeasureRangeMaxValue = this._pid.MeasureRangeMaxValue;
                this.ConversionAuthorized = this._pid.ConversionAuthorized;
                this.ConversionMinValue = this._pid.ConversionMinValue;
                this.ConversionMaxValue = this._pid.ConversionMaxValue;
                this.FilterAuthorized = this._pid.FilterAuthorized;
                this.FilterValue = this._pid.FilterValue;
                this.AlarmsActivated = this._pid.AlarmsActivated;
                this.AlarmLowValue = this._pid.AlarmLowValue;
                this.AlarmLowOutput = this._pid.AlarmLowOutput;
                this.AlarmHighValue = this._pid.AlarmHighValue;
                this.AlarmHighOutput = this._pid.AlarmHighOutput;
                this.Setpoint = this._pid.Setpoint;
                // CorrectorType comes before the derivative coefficient, so the "0" forced for a
                // Pi corrector gives way to the stored coefficient.
                this.CorrectorType = this._pid.CorrectorType;
                this.ProportionalCoefficient = this._pid.ProportionalCoefficient;
                this.IntegralActionCoefficient = this._pid.IntegralActionCoefficient;
                this.DerivativeActionCoefficient = this._pid.DerivativeActionCoefficient;
                this.SamplingPeriod = this._pid.SamplingPeriod;
                // Loading AT as true moves ActionType to InputHardware; the stored ActionType
                // assigned further down replaces that.
                this.AtModeAuthorized = this._pid.AtModeAuthorized;
                // The word is loaded before the dynamic, so a stored dynamic other than Word
                // clears the word again.
                this.CorrectorDynamicWord = this._pid.CorrectorDynamicWord;
                this.CorrectorDynamic = this._pid.CorrectorDynamic;
                this.Trigger = this._pid.Trigger;
                // ActionType before ActionBit, and LimitsModeType before LimitsBit, so the stored
                // bits replace the "0" or "1" the mode setters write.
                this.ActionType = this._pid.ActionType;
                this.ActionBit = this._pid.ActionBit;
                this.LimitsModeType = this._pid.LimitsModeType;
                this.LimitsBit = this._pid.LimitsBit;
                this.MinLimit = this._pid.MinLimit;
                this.MaxLimit = this._pid.MaxLimit;
                this.ManualModeType = this._pid.ManualModeType;
                this.ManualModeBit = this._pid.ManualModeBit;
                this.ManualModeOutput = this._pid.ManualModeOutput;
                this.AnalogOutput = this._pid.AnalogOutput;
                this.PwmOutputEnabled = this._pid.PwmOutputEnabled;
                this.PwmPeriod = this._pid.PwmPeriod;
                this.PwmOutputBit = this._pid.PwmOutputBit;

                // Marks the fields as matching the model after the reload.
                this.SetClean();
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the current view model is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Runs every field check through Error on each read. It is true when every message
                // is empty, and with type None it is true whatever the fields hold.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The field's name</param>
        /// <returns>The error message</returns>
        public string this[string columnName]
        {
            get
            {
                // With type None every column yields the empty string. Any name not handled in the
                // switch also falls through to the empty string.
                if (this.Type != PidTypeEnum.None)
                {
                    string alarmLowValue;
                    string alarmHighValue;
                    switch (columnName)
                    {
                        case "PidStates":
                            // Fails only while PidStatesEnabled is true and the value is not found
                            // by IsAddressPresentInMemoryWords.
                            return this.PidStatesEnabled && !MappingValidationHelper.IsAddressPresentInMemoryWords(this.PidStates)
                                ? LocalizationResources.InvalidPidStatesForPid
                                : string.Empty;
                        case "WordAddress":
                            // Only the Pi type requires a valid word address; other types report
                            // nothing here.
                            return this.Type == PidTypeEnum.Pi && !MappingValidationHelper.IsValidWordAddressForPid(this.WordAddress)
                                ? LocalizationResources.InvalidWordAddressForPid
                                : string.Empty;
                        case "Measurement":
                            return MappingValidationHelper.GetMeasurementErrorsForPid(this.Measurement);
                        case "ConversionMinValue":
                            // Both ends call one helper with both values; the last argument is
                            // true for the minimum and false for the maximum.
                            return this.ConversionAuthorized && !MappingValidationHelper.IsValidConversionValueForPid(this.ConversionMinValue, this.ConversionMaxValue, true)
                                       ? LocalizationResources.InvalidConversionValueForPid
                                       : string.Empty;
                        case "ConversionMaxValue":
                            return this.ConversionAuthorized && !MappingValidationHelper.IsValidConversionValueForPid(this.ConversionMinValue, this.ConversionMaxValue, false)
                                        ? LocalizationResources.InvalidConversionValueForPid
                                        : string.Empty;
                        case "FilterValue":
                            // The filter value is checked with bounds 1 and 10000 only while the
                            // filter is enabled.
                            return this.FilterAuthorized && !MappingValidationHelper.IsValidFilterValue(this.FilterValue, 1, 10000)
                                        ? LocalizationResources.InvalidFilterValueForPid
                                        : string.Empty;

                        case "AlarmLowValue":
                            if (this.AlarmsActivated)
                            {
                                // First the value is checked against the conversion scale, with
                                // InvalidAlarmValueForPid passed as the message to return. Only if
                                // that passes are the low and high values compared. Example: a
                                // value within scale but a low/high pair rejected by
                                // IsValidMinMaxValuesForPid gives InvalidMinMaxAlarmsForPid.
                                alarmLowValue = MappingValidationHelper.IsValidValueForConversionScaleForPid(this.AlarmLowValue, this.ConversionAuthorized, this.ConversionMinValue, this.ConversionMaxValue, LocalizationResources.InvalidAlarmValueForPid, 1);
                                if (string.IsNullOrEmpty(alarmLowValue))
                                {
                                    if (!MappingValidationHelper.IsValidMinMaxValuesForPid(this.AlarmLowValue, this.AlarmHighValue))
                                    {
                                        alarmLowValue = LocalizationResources.InvalidMinMaxAlarmsForPid;
                                    }
                                }

                                return alarmLowValue;
                            }
                            return string.Empty;
                        case "AlarmHighValue":

                            if (this.AlarmsActivated)
                            {
                                // Same two-step check as the low value, so a failing pair reports
                                // the same message on both alarm values.
                                alarmHighValue = MappingValidationHelper.IsValidValueForConversionScaleForPid(this.AlarmHighValue, this.ConversionAuthorized, this.ConversionMinValue, this.ConversionMaxValue, LocalizationResources.InvalidAlarmValueForPid, 1);
                                if (string.IsNullOrEmpty(alarmHighValue))
                                {
                                    if (!MappingValidationHelper.IsValidMinMaxValuesForPid(this.AlarmLowValue, this.AlarmHighValue))
                                    {
                                        alarmHighValue = LocalizationResources.InvalidMinMaxAlarmsForPid;
                                    }
                                }

                                return alarmHighValue;
                            }
                            return string.Empty;
                        case "AlarmLowOutput":
                            if (this.AlarmsActivated)
                            {
                                // The first failing step wins: sharing with the PWM output bit,
                                // then digital output validity, then, for a value starting with
                                // "%Q", whatever IsUsedDigitalOutput returns. A valid value
                                // without that prefix gives no error.
                                if (MappingValidationHelper.IsOutputShared(this.AlarmLowOutput, new List<string> { this.PwmOutputBit }))
                                {
                                    return LocalizationResources.PidOutputAlreadyUsedInConfiguration;
                                }

                                if (!MappingValidationHelper.IsValidDigitalOutputForPid(this.AlarmLowOutput, SoMachineBasicContext.Instance.CurrentProject))
                                {
                                    return LocalizationResources.InvalidOutputAlarmForPid;
                                }

                                return this.AlarmLowOutput.StartsWith("%Q") ? MappingValidationHelper.IsUsedDigitalOutput(this.AlarmLowOutput, SoMachineBasicContext.Instance.CurrentProject) : string.Empty;
                            }
                            return string.Empty;
                        case "AlarmHighOutput":
                            if (this.AlarmsActivated)
                            {
                                // Same order of steps as the low output, compared against the PWM
                                // output bit.
                                if (MappingValidationHelper.IsOutputShared(this.AlarmHighOutput, new List<string> { this.PwmOutputBit }))
                                {
                                    return LocalizationResources.PidOutputAlreadyUsedInConfiguration;
                                }

                                if (!MappingValidationHelper.IsValidDigitalOutputForPid(this.AlarmHighOutput, SoMachineBasicContext.Instance.CurrentProject))
                                {
                                    return LocalizationResources.InvalidOutputAlarmForPid;
                                }

                                return this.AlarmHighOutput.StartsWith("%Q") ? MappingValidationHelper.IsUsedDigitalOutput(this.AlarmHighOutput, SoMachineBasicContext.Instance.CurrentProject) : string.Empty;
                            }
                            return string.Empty;
                        case "Setpoint":
                            // The setpoint is judged against the conversion scale only when
                            // conversion is authorized; the helper receives the flag and both
                            // ends.
                            return MappingValidationHelper.GetSetPointErrorsFromPid(this.Setpoint, this.ConversionAuthorized, this.ConversionMinValue, this.ConversionMaxValue);
                        case "ProportionalCoefficient":
                            // The AT flag is passed along, so the helper can treat the coefficient
                            // differently in auto-tuning mode.
                            return
                                MappingValidationHelper.GetCoefficientsErrorsFromPid(this.ProportionalCoefficient, 1, 10000, this.AtModeAuthorized);
                        case "IntegralActionCoefficient":
                            return
                                MappingValidationHelper.GetCoefficientsErrorsFromPid(this.IntegralActionCoefficient, 0, 36000, this.AtModeAuthorized);
                        case "DerivativeActionCoefficient":
                            // The corrector is read through its backing field; for Pi the
                            // derivative coefficient is not checked.
                            return this._correctorType == PidCorrectorTypeEnum.Pi
                                            ? string.Empty
                                            : MappingValidationHelper.GetCoefficientsErrorsFromPid(this.DerivativeActionCoefficient, 0, 10000, this.AtModeAuthorized);
                        case "SamplingPeriod":
                            return MappingValidationHelper.GetMwxKwOrConstErrorsFromPid(this.SamplingPeriod, 1, 10000, true);
                        case "CorrectorDynamicWord":
                            // Checked only when AT mode is on and the dynamic comes from a word.
                            return this.AtModeAuthorized && this.CorrectorDynamic == PidCorrectorDynamicEnum.Word && !MappingValidationHelper.IsAddressPresentInMemoryWords(this.CorrectorDynamicWord)
                                ? LocalizationResources.PidMWxError
                                : string.Empty;
                        case "Trigger":
                            // With AT off there is no error. With AT on, an invalid bit gives
                            // InvalidBitValue, and a valid one gives whatever IsUsedDigitalInput
                            // returns.
                            return this.AtModeAuthorized
                                    ? MappingValidationHelper.IsValidDigitalValueForPid(this.Trigger, true)
                                        ? MappingValidationHelper.IsUsedDigitalInput(this.Trigger, SoMachineBasicContext.Instance.CurrentProject)
                                        : LocalizationResources.InvalidBitValue
                                    : string.Empty;
                        case "MeasureRangeMinValue":
                        case "MeasureRangeMaxValue":
                            // Both names share one check and one message, so both range ends show
                            // the error together.
                            return this.AtModeAuthorized && this.MeasureRangeAuthorized
                                    && !MappingValidationHelper.IsValidMeasureRangeValueForPid(this.MeasureRangeMinValue, this.MeasureRangeMaxValue, 1, 10000) ?
                                            LocalizationResources.InvalidMeasureRangeForPid
                                            : string.Empty;
                        case "ActionBit":
                            // For InputHardware, an invalid bit gives PidMxError under
                            // PidAutotuning or PidInverse and PidBitError otherwise. The validity
                            // helper receives the inverse of AtModeAuthorized. In every other
                            // case, including the fixed directions holding "0" or "1", the result
                            // is IsUsedDigitalInput's answer.
                            return this.ActionType == PidActionTypeEnum.InputHardware
                                    && !MappingValidationHelper.IsValidDigitalValueForPid(this.ActionBit, !this.AtModeAuthorized)
                                        ? Type == PidTypeEnum.PidAutotuning || Type == PidTypeEnum.PidInverse
                                        ? LocalizationResources.PidMxError
                                        : LocalizationResources.PidBitError
                                            : MappingValidationHelper.IsUsedDigitalInput(this.ActionBit, SoMachineBasicContext.Instance.CurrentProject);
                        case "LimitsBit":
                            // Validity is tested only in Dynamic mode; otherwise, and for a valid
                            // bit, the usage check's message is returned.
                            return this.LimitsModeType == PidGenericTypeEnum.Dynamic
                                    && !MappingValidationHelper.IsValidDigitalValueForPid(this.LimitsBit, true)
                                    ? LocalizationResources.PidBitError
                                    : MappingValidationHelper.IsUsedDigitalInput(this.LimitsBit, SoMachineBasicContext.Instance.CurrentProject);
                        case "MinLimit":
                            // Both limits are checked together against bounds 1 and 10000; the
                            // message is formatted with those two bounds.
                            return this.LimitsModeType != PidGenericTypeEnum.Inhib
                                    && !MappingValidationHelper.IsValidConversionValueWithRangeForPid(this.MinLimit, this.MaxLimit, true, 1, 10000)
                                        ? string.Format(LocalizationResources.PidMxKwOrConstError, 1, 10000)
                                        : string.Empty;
                        case "MaxLimit":
                            return this.LimitsModeType != PidGenericTypeEnum.Inhib
                                    && !MappingValidationHelper.IsValidConversionValueWithRangeForPid(this.MinLimit, this.MaxLimit, false, 1, 10000)
                                        ? string.Format(LocalizationResources.PidMxKwOrConstError, 1, 10000)
                                        : string.Empty;
                        case "ManualModeBit":
                            // Same shape as LimitsBit: validity only in Dynamic mode, then the
                            // usage check.
                            return this.ManualModeType == PidGenericTypeEnum.Dynamic
                                    && !MappingValidationHelper.IsValidDigitalValueForPid(this.ManualModeBit, true)
                                    ? LocalizationResources.PidBitError
                                    : MappingValidationHelper.IsUsedDigitalInput(this.ManualModeBit, SoMachineBasicContext.Instance.CurrentProject);
                        case "ManualModeOutput":
                            // Checked with bounds 0 and 10000 unless manual mode is inhibited.
                            return this.ManualModeType == PidGenericTypeEnum.Inhib
                                    ? string.Empty
                                    : MappingValidationHelper.GetMwxKwOrConstErrorsFromPid(this.ManualModeOutput, 0, 10000, true);
                        case "AnalogOutput":
                            // Syntax is checked before validity, so a malformed value reports only
                            // the syntax message.
                            if (!MappingValidationHelper.IsValidAnalogOutputSyntaxForPid(this.AnalogOutput))
                            {
                                return LocalizationResources.InvalidAnalogOutputSyntaxForPid;
                            }

                            return MappingValidationHelper.IsValidAnalogOutputForPid(this.AnalogOutput) ? string.Empty : LocalizationResources.InvalidAnalogOutputForPid;
                        case "PwmPeriod":
                            // The period is checked with bounds 1 and 500 only while PWM output is
                            // enabled.
                            return this.PwmOutputEnabled && !MappingValidationHelper.IsValidWordValueForPid(this.PwmPeriod, 1, 500)
                                ? LocalizationResources.InvalidModulationPeriodForPid
                                : string.Empty;
                        case "PwmOutputBit":
                            if (this.PwmOutputEnabled)
                            {
                                // The PWM bit is compared with both alarm outputs, mirroring the
                                // alarm-output checks against it.
                                if (MappingValidationHelper.IsOutputShared(this.PwmOutputBit, new List<string> { this.AlarmLowOutput, this.AlarmHighOutput }))
                                {
                                    return LocalizationResources.PidOutputAlreadyUsedInConfiguration;
                                }

                                if (!MappingValidationHelper.IsValidDigitalOutputForPid(this.PwmOutputBit, SoMachineBasicContext.Instance.CurrentProject))
                                {
                                    return LocalizationResources.InvalidPwmOutputBitForPid;
                                }

                                return this.PwmOutputBit.StartsWith("%Q") ? MappingValidationHelper.IsUsedDigitalOutput(this.PwmOutputBit, SoMachineBasicContext.Instance.CurrentProject) : string.Empty;
                            }
                            return string.Empty;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <returns>The error message</returns>
        public string Error
        {
            get
            {
                // Joins every field message with no separator. IsValid only tests whether the
                // result is empty, so the joined text is not meant for display.
                return this["PidStates"] + this["WordAddress"] + this["Measurement"] + this["MeasureRangeMinValue"] + this["MeasureRangeMaxValue"] + this["FilterValue"]
                       + this["ConversionMinValue"] + this["ConversionMaxValue"] + this["AlarmLowValue"] + this["AlarmHighValue"] + this["AlarmLowOutput"] + this["AlarmHighOutput"]
                       + this["Setpoint"] + this["ProportionalCoefficient"] + this["IntegralActionCoefficient"] + this["DerivativeActionCoefficient"] + this["SamplingPeriod"]
                       + this["CorrectorDynamicWord"] + this["Trigger"]
                       + this["ActionBit"] + this["LimitsBit"] + this["MinLimit"] + this["MaxLimit"] + this["ManualModeBit"] + this["ManualModeOutput"] + this["AnalogOutput"]
                       + this["PwmPeriod"] + this["PwmOutputBit"];
            }
        }

        /// <summary>
        /// Updates and validates the current field's error.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        public void UpdateFieldValidation(string fieldName)
        {
            this.OnCleanPropertyChanged(string.Empty);
        }

        #endregion
    }
}
