using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonControls
{
    /// <summary>
    /// The report data of one PID block: its address and settings, with the localized texts of its choices.
    /// </summary>
    public class ReportPidData
    {
        /// <summary>
        /// Creates the data of <paramref name="pid"/>.
        /// </summary>
        public ReportPidData(Pid pid)
        {
            Address = pid.Address;
            Type = pid.Type;
            CorrectorType = pid.CorrectorType;
            CorrectorDynamic = pid.CorrectorDynamic;
            ActionType = pid.ActionType;
            LimitsModeType = pid.LimitsModeType;
            ManualModeType = pid.ManualModeType;
            AtModeAuthorized = pid.AtModeAuthorized;
            AlarmsActivated = pid.AlarmsActivated;
            PwmOutputEnabled = pid.PwmOutputEnabled;
            ConversionAuthorized = pid.ConversionAuthorized;
            MeasureRangeAuthorized = pid.MeasureRangeAuthorized;
            PidStatesEnabled = pid.PidStatesEnabled;
            FilterAuthorized = pid.FilterAuthorized;
            WordAddress = pid.WordAddress;
            PidStates = pid.PidStates;
            Measurement = pid.Measurement;
            ConversionMinValue = pid.ConversionMinValue;
            ConversionMaxValue = pid.ConversionMaxValue;
            FilterValue = pid.FilterValue;
            AlarmLowValue = pid.AlarmLowValue;
            AlarmLowOutput = pid.AlarmLowOutput;
            AlarmHighValue = pid.AlarmHighValue;
            AlarmHighOutput = pid.AlarmHighOutput;
            Setpoint = pid.Setpoint;
            ProportionalCoefficient = pid.ProportionalCoefficient;
            IntegralActionCoefficient = pid.IntegralActionCoefficient;
            DerivativeActionCoefficient = pid.DerivativeActionCoefficient;
            SamplingPeriod = pid.SamplingPeriod;
            CorrectorDynamicWord = pid.CorrectorDynamicWord;
            MeasureRangeMaxValue = pid.MeasureRangeMaxValue;
            MeasureRangeMinValue = pid.MeasureRangeMinValue;
            ActionBit = pid.ActionBit;
            LimitsBit = pid.LimitsBit;
            MinLimit = pid.MinLimit;
            MaxLimit = pid.MaxLimit;
            ManualModeBit = pid.ManualModeBit;
            ManualModeOutput = pid.ManualModeOutput;
            AnalogOutput = pid.AnalogOutput;
            PwmPeriod = pid.PwmPeriod;
            PwmOutputBit = pid.PwmOutputBit;
            Trigger = pid.Trigger;
            LocalizedType = Type.ToString();
        }

        /// <summary>Gets the PID's address.</summary>
        public string Address { get; private set; }

        /// <summary>Gets the PID's Type.</summary>
        public PidTypeEnum Type { get; private set; }

        /// <summary>Gets the PID's CorrectorType.</summary>
        public PidCorrectorTypeEnum CorrectorType { get; private set; }

        /// <summary>Gets the PID's CorrectorDynamic.</summary>
        public PidCorrectorDynamicEnum CorrectorDynamic { get; private set; }

        /// <summary>Gets the PID's ActionType.</summary>
        public PidActionTypeEnum ActionType { get; private set; }

        /// <summary>Gets the PID's LimitsModeType.</summary>
        public PidGenericTypeEnum LimitsModeType { get; private set; }

        /// <summary>Gets the PID's ManualModeType.</summary>
        public PidGenericTypeEnum ManualModeType { get; private set; }

        /// <summary>Gets the PID's AtModeAuthorized.</summary>
        public bool AtModeAuthorized { get; private set; }

        /// <summary>Gets the PID's AlarmsActivated.</summary>
        public bool AlarmsActivated { get; private set; }

        /// <summary>Gets the PID's PwmOutputEnabled.</summary>
        public bool PwmOutputEnabled { get; private set; }

        /// <summary>Gets the PID's ConversionAuthorized.</summary>
        public bool ConversionAuthorized { get; private set; }

        /// <summary>Gets the PID's MeasureRangeAuthorized.</summary>
        public bool MeasureRangeAuthorized { get; private set; }

        /// <summary>Gets the PID's PidStatesEnabled.</summary>
        public bool PidStatesEnabled { get; private set; }

        /// <summary>Gets the PID's FilterAuthorized.</summary>
        public bool FilterAuthorized { get; private set; }

        /// <summary>Gets the PID's WordAddress.</summary>
        public string WordAddress { get; private set; }

        /// <summary>Gets the PID's PidStates.</summary>
        public string PidStates { get; private set; }

        /// <summary>Gets the PID's Measurement.</summary>
        public string Measurement { get; private set; }

        /// <summary>Gets the PID's ConversionMinValue.</summary>
        public string ConversionMinValue { get; private set; }

        /// <summary>Gets the PID's ConversionMaxValue.</summary>
        public string ConversionMaxValue { get; private set; }

        /// <summary>Gets the PID's FilterValue.</summary>
        public string FilterValue { get; private set; }

        /// <summary>Gets the PID's AlarmLowValue.</summary>
        public string AlarmLowValue { get; private set; }

        /// <summary>Gets the PID's AlarmLowOutput.</summary>
        public string AlarmLowOutput { get; private set; }

        /// <summary>Gets the PID's AlarmHighValue.</summary>
        public string AlarmHighValue { get; private set; }

        /// <summary>Gets the PID's AlarmHighOutput.</summary>
        public string AlarmHighOutput { get; private set; }

        /// <summary>Gets the PID's Setpoint.</summary>
        public string Setpoint { get; private set; }

        /// <summary>Gets the PID's ProportionalCoefficient.</summary>
        public string ProportionalCoefficient { get; private set; }

        /// <summary>Gets the PID's IntegralActionCoefficient.</summary>
        public string IntegralActionCoefficient { get; private set; }

        /// <summary>Gets the PID's DerivativeActionCoefficient.</summary>
        public string DerivativeActionCoefficient { get; private set; }

        /// <summary>Gets the PID's SamplingPeriod.</summary>
        public string SamplingPeriod { get; private set; }

        /// <summary>Gets the PID's CorrectorDynamicWord.</summary>
        public string CorrectorDynamicWord { get; private set; }

        /// <summary>Gets the PID's MeasureRangeMaxValue.</summary>
        public string MeasureRangeMaxValue { get; private set; }

        /// <summary>Gets the PID's MeasureRangeMinValue.</summary>
        public string MeasureRangeMinValue { get; private set; }

        /// <summary>Gets the PID's ActionBit.</summary>
        public string ActionBit { get; private set; }

        /// <summary>Gets the PID's LimitsBit.</summary>
        public string LimitsBit { get; private set; }

        /// <summary>Gets the PID's MinLimit.</summary>
        public string MinLimit { get; private set; }

        /// <summary>Gets the PID's MaxLimit.</summary>
        public string MaxLimit { get; private set; }

        /// <summary>Gets the PID's ManualModeBit.</summary>
        public string ManualModeBit { get; private set; }

        /// <summary>Gets the PID's ManualModeOutput.</summary>
        public string ManualModeOutput { get; private set; }

        /// <summary>Gets the PID's AnalogOutput.</summary>
        public string AnalogOutput { get; private set; }

        /// <summary>Gets the PID's PwmPeriod.</summary>
        public string PwmPeriod { get; private set; }

        /// <summary>Gets the PID's PwmOutputBit.</summary>
        public string PwmOutputBit { get; private set; }

        /// <summary>Gets the PID's Trigger.</summary>
        public string Trigger { get; private set; }

        /// <summary>Gets or sets the localized text of LocalizedType.</summary>
        public string LocalizedType { get; set; }

        /// <summary>Gets or sets the localized text of LocalizedActionType.</summary>
        public string LocalizedActionType { get; set; }

        /// <summary>Gets or sets the localized text of LocalizedCorrectorDynamic.</summary>
        public string LocalizedCorrectorDynamic { get; set; }

        /// <summary>Gets or sets the localized text of LocalizedCorrectorType.</summary>
        public string LocalizedCorrectorType { get; set; }

        /// <summary>Gets or sets the localized text of LocalizedLimitsModeType.</summary>
        public string LocalizedLimitsModeType { get; set; }

        /// <summary>Gets or sets the localized text of LocalizedManualModeType.</summary>
        public string LocalizedManualModeType { get; set; }
    }
}
