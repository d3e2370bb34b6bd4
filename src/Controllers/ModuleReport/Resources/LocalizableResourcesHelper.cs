/*
 * Turns internal identifiers into the localized labels shown in the report. It covers program tree
 * property names, high speed counter dedicated inputs and pulse I/O ids. All three methods are
 * static, stateless and only read `LocalizationResources`. An identifier that no rule recognises
 * gives an empty string rather than an exception, so callers get a blank label.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Resources
{
    /// <summary>
    /// Helper class for translation. Some constant resources need to be
    /// translated with specific behavior, see those special private methods below.
    /// </summary>
    public class LocalizableResourcesHelper
    {
        #region SysProperty

        /// <summary>
        /// Builds a label from the tree item type first and then the property name. Only Drum,
        /// ScheduleBlock and PID items produce text; any other type returns an empty string.
        /// </summary>
        public static string ConvertPropertyNameToLocalizableRessources(
            ProgramTreeItemType treeItemType, string propertyName = null)
        {
            if (treeItemType == ProgramTreeItemType.Drum)
            {
                // The switch has only a default branch, so every drum property name takes the same
                // path.
                switch (propertyName)
                {
                    default:
                        // Appends the property name directly to the bit label with no separator,
                        // so "3" becomes the bit label followed by "3". A null name formats as
                        // empty, leaving the bit label alone.
                        return string.Format(
                            "{0}{1}", LocalizationResources.lblBit, propertyName);
                }
            }

            if (treeItemType == ProgramTreeItemType.ScheduleBlock)
            {
                // Schedule blocks ignore `propertyName`; every property gets the output-bit
                // header.
                return LocalizationResources.headerOutputBit;
            }

            if (treeItemType == ProgramTreeItemType.PID)
            {
                // PID labels take the form "tab / field", naming the settings tab first and then
                // the field on it. A null or unlisted name matches no case and falls through to
                // the empty result below.
                switch (propertyName)
                {
                    // Properties on the General tab.
                    case "PidStates":
                        return string.Format("{0} / {1}", LocalizationResources.tabGeneral, LocalizationResources.lblPidStates);
                    case "WordAddress":
                        return string.Format("{0} / {1}", LocalizationResources.tabGeneral, LocalizationResources.lblWordAddress);

                    // Properties on the Input tab, covering the measure, the conversion range, the
                    // filter and the alarm thresholds and outputs.
                    case "Measurement":
                        return string.Format("{0} / {1}", LocalizationResources.tabInput, LocalizationResources.lblMeasure);
                    case "ConversionMinValue":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabInput, LocalizationResources.lblConversion, LocalizationResources.lblMin);
                    case "ConversionMaxValue":
                        return string.Format("{0} / {1}  {2}", LocalizationResources.tabInput, LocalizationResources.lblConversion, LocalizationResources.lblMax);
                    case "FilterValue":
                        return string.Format("{0} / {1}", LocalizationResources.tabInput, LocalizationResources.lblFilter);
                    case "AlarmLowValue":
                        return string.Format("{0} / {1}  {2}", LocalizationResources.tabInput, LocalizationResources.lblAuthorize, LocalizationResources.lblLow);
                    case "AlarmHighValue":
                        return string.Format("{0} / {1}  {2}", LocalizationResources.tabInput, LocalizationResources.lblAuthorize, LocalizationResources.lblHigh);
                    case "AlarmLowOutput":
                        return string.Format("{0} / {1} {2}  {3}", LocalizationResources.tabInput, LocalizationResources.lblAuthorize, LocalizationResources.lblLow, LocalizationResources.lblOutput);
                    case "AlarmHighOutput":
                        return string.Format("{0} / {1} {2}  {3}", LocalizationResources.tabInput, LocalizationResources.lblAuthorize, LocalizationResources.lblHigh, LocalizationResources.lblOutput);

                    // Properties on the PID tab, covering the setpoint, the three coefficients and
                    // the sampling period.
                    case "Setpoint":
                        return string.Format("{0} / {1}", LocalizationResources.tabPid, LocalizationResources.lblSetpoint);
                    case "ProportionalCoefficient":
                        return string.Format("{0} / {1}", LocalizationResources.tabPid, LocalizationResources.lblProportionalCoefficient);
                    case "IntegralActionCoefficient":
                        return string.Format("{0} / {1}", LocalizationResources.tabPid, LocalizationResources.lblIntegralCoefficient);
                    case "DerivativeActionCoefficient":
                        return string.Format("{0} / {1}", LocalizationResources.tabPid, LocalizationResources.lblDerivativeCoefficient);
                    case "SamplingPeriod":
                        return string.Format("{0} / {1}", LocalizationResources.tabPid, LocalizationResources.lblSamplingPeriod);

                    // Properties on the At tab, covering the measure range, the dynamic corrector
                    // and the trigger.
                    case "MeasureRangeMinValue":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabAt, LocalizationResources.lblMeasureRange, LocalizationResources.lblMin);
                    case "MeasureRangeMaxValue":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabAt, LocalizationResources.lblMeasureRange, LocalizationResources.lblMax);
                    case "CorrectorDynamicWord":
                        return string.Format("{0} / {1}", LocalizationResources.tabAt, LocalizationResources.lblCorrectorDynamic);
                    case "Trigger":
                        return string.Format("{0} / {1}", LocalizationResources.tabAt, LocalizationResources.lblAtTrigger);

                    // Properties on the Output tab, covering the action bit and the limits.
                    case "ActionBit":
                        return string.Format("{0} / {1}", LocalizationResources.tabOutput, LocalizationResources.lblAction);
                    case "MinLimit":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblLimits, LocalizationResources.lblMin);
                    case "LimitsBit":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblLimits, LocalizationResources.lblBit);
                    case "MaxLimit":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblLimits, LocalizationResources.lblMax);

                    // Manual mode and the analog and PWM outputs are also labelled under the
                    // Output tab.
                    case "ManualModeBit":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblManualMode, LocalizationResources.lblBit);
                    case "ManualModeOutput":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblManualMode, LocalizationResources.lblOutput);
                    case "AnalogOutput":
                        return string.Format("{0} / {1}", LocalizationResources.tabOutput, LocalizationResources.lblOutputAnalog);
                    case "PwmPeriod":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblOutputPwm, LocalizationResources.lblPeriod01s);
                    case "PwmOutputBit":
                        return string.Format("{0} / {1} {2}", LocalizationResources.tabOutput, LocalizationResources.lblOutputPwm, LocalizationResources.lblOutput);
                }
            }
            // Reached for unhandled item types and for PID property names with no case.
            return string.Empty;
        }

        #endregion

        #region Hsc

        //Dedicated front panel inputs for high speed counters configuration

        /// <summary>
        /// Input 0 :
        /// HSC_Catch           vs HSC_Catch
        /// HSC_CountUp         vs HSC_CountUp
        /// HSC_Phase_A         vs HSC_Phase_A
        /// PTO_QuadratureA     vs PTO_Pulse
        /// HSC_CW_A            vs HSC_CW_A
        /// Input 1 :
        /// HSC_Preset          vs HSC_Preset
        /// HSC_CountDown       vs HSC_CountDown
        /// HSC_Phase_B         vs HSC_Phase_B
        /// PTO_QuadratureB     vs PTO_DirectoryUp_Down
        /// HSC_CCW_A           vs HSC_CCW_A
        /// </summary>
        public static string HscInputName(
            HscTypeEnum type, int hscIndex, uint dedicatedInputIndex, bool isActivated = true)
        {
            // Stays empty when no rule below matches. For example, type Pto with counter index 2
            // and any input returns "".
            string inputName = string.Empty;

            // The preset and catch inputs are chosen from the counter and input indexes alone,
            // before the type is looked at. Counter 0 uses inputs 2 and 3, and counter 1 uses
            // inputs 1 and 0.
            if ((hscIndex == 0 && dedicatedInputIndex == 2) ||
                (hscIndex == 1 && dedicatedInputIndex == 1))
            {
                // When `isActivated` is false, the input is labelled as a normal input instead of
                // preset or catch.
                inputName = string.Format(
                    isActivated
                    ? LocalizationResources.lblDedicatedInputPreset
                    : LocalizationResources.lblDedicatedInputNormal);
            }
            else if ((hscIndex == 0 && dedicatedInputIndex == 3) ||
                (hscIndex == 1 && dedicatedInputIndex == 0))
            {
                inputName = string.Format(
                    isActivated
                    ? LocalizationResources.lblDedicatedInputCatch
                    : LocalizationResources.lblDedicatedInputNormal);
            }

            // The type-specific cases run second and can overwrite the name set above. For
            // counters 0 and 1, only the PulseAB case touches inputs 2 and 3 of counter 0 or
            // inputs 0 and 1 of counter 1.
            switch (type)
            {
                case HscTypeEnum.Pto:
                    // Counter 0 uses inputs 0 and 1 for pulse and direction, and counter 1 uses
                    // inputs 2 and 3.
                    if ((hscIndex == 0 && dedicatedInputIndex == 0) ||
                        (hscIndex == 1 && dedicatedInputIndex == 2))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputPulse);
                    }

                    else if ((hscIndex == 0 && dedicatedInputIndex == 1) ||
                        (hscIndex == 1 && dedicatedInputIndex == 3))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputUpDown);
                    }

                    break;
                // The three multi-wire types share one mapping, naming phase A and phase B on the
                // same input pairs as Pto.
                case HscTypeEnum.PtoFourWire:
                case HscTypeEnum.PtoFiveWire:
                case HscTypeEnum.PtoFourteenWire:
                    if ((hscIndex == 0 && dedicatedInputIndex == 0) ||
                        (hscIndex == 1 && dedicatedInputIndex == 2))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputPulsePhaseA);
                    }

                    else if ((hscIndex == 0 && dedicatedInputIndex == 1) ||
                        (hscIndex == 1 && dedicatedInputIndex == 3))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputPulsePhaseB);
                    }

                    break;
                // This is the only case that also covers counters 2 and 3: counter 2 uses input 1
                // and counter 3 uses input 3. Counters 2 and 3 get no preset or catch name above.
                case HscTypeEnum.PtoPulse:
                    if ((hscIndex == 0 && dedicatedInputIndex == 0) ||
                        (hscIndex == 1 && dedicatedInputIndex == 2) ||
                        (hscIndex == 2 && dedicatedInputIndex == 1) ||
                        (hscIndex == 3 && dedicatedInputIndex == 3))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputPulse);
                    }
                    break;
                // Any input that is not a pulse input is forced to the normal label here. For
                // example, counter 0 input 2 gives the normal label instead of preset.
                case HscTypeEnum.PtoFourteenWirePulseAB:
                    if ((hscIndex == 0 && dedicatedInputIndex == 0) ||
                        (hscIndex == 1 && dedicatedInputIndex == 2))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputPulse);
                    }
                    else
                    {
                        inputName = LocalizationResources.lblDedicatedInputNormal;
                    }
                    break;
                // Clockwise and counter-clockwise outputs reuse the Pto input pairs, with label 1
                // on the first input and label 2 on the second.
                case HscTypeEnum.PtoOutCwCcw:
                    if ((hscIndex == 0 && dedicatedInputIndex == 0) ||
                        (hscIndex == 1 && dedicatedInputIndex == 2))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputCwCcw1);
                    }
                    else if ((hscIndex == 0 && dedicatedInputIndex == 1) ||
                        (hscIndex == 1 && dedicatedInputIndex == 3))
                    {
                        inputName = string.Format(
                            LocalizationResources.lblDedicatedInputCwCcw2);
                    }
                    break;
                // An unlisted counter type keeps the preset or catch name chosen above.
                default:
                    break;

            }

            // Returns the type-specific name if one matched, otherwise the preset, catch or normal
            // name, otherwise "". For example, (PtoFourWire, 0, 3, false) gives the normal label,
            // and (Pto, 1, 2) gives the pulse label.
            return inputName;
        }


        #endregion


        #region Pulse IO

        /// <summary>
        /// The label depends on the id alone; `type` only appears in the output labels.
        /// </summary>
        public static string PulseIoDescription(PtoTypeEnum type, string id)
        {
            // A null id matches no case and gives the empty default.
            switch (id)
            {
                case "PlsOutput":
                case "PwmOutput":
                case "PtoPulseDirectionFirstOutput":
                case "PtoPulseDirectionSecondOutput":
                    // The four pulse-output ids share one label, into which the `PtoTypeEnum`
                    // value is formatted through its `ToString` name.
                    return string.Format(LocalizationResources.lblOutputWithParam, type);
                case "PtoProbeInput":
                    // The probe and reference inputs have fixed labels whatever the PTO type.
                    return LocalizationResources.lblProbeInput;
                case "PtoRefInput":
                    return LocalizationResources.lblRefInput;
                default:
                    // Unknown ids give an empty label, matching how
                    // `ConvertPropertyNameToLocalizableRessources` handles unknown names.
                    return string.Empty;
            }
        }

        #endregion
    }
}
