/*
 * Validates user-entered settings for PLC function blocks and I/O assignments (pulse generators,
 * PTO axes, counters, timers, drum and schedule-block outputs, PID parameters) and reports
 * problems as localized messages. Each method reports in one of three ways: a bool with an out
 * list of messages, a list of messages, or a string in which an empty string means the value is
 * accepted. Most checks look up the address in the project hardware (the CPU, the extension
 * modules and, for some checks, the two cartridges) or in the memory-bit, memory-word and
 * constant-word tables. For table entries, the allocation mode and the forced count decide whether
 * an address counts as present. The composite PTO checks call every sub-check and join their
 * messages, so one call collects all the errors at once. Some methods read the project passed to
 * them, while others read the current project held by the shared context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// All state is static. Results depend on the arguments and on the project reachable at call
    /// time, so the same input can be accepted or rejected as the project's hardware, usages or
    /// allocation settings change.
    /// </summary>
    public static class MappingValidationHelper
    {
        /// <summary>
        /// Captured once when the type is initialized. The memory-bit, memory-word and
        /// constant-word lookups read CurrentProject through this instance, so they use the
        /// context's current project even when the caller was handed a different ProjectDescriptor.
        /// </summary>
        private static readonly ISoMachineBasicContext _projectContext = SoMachineBasicContext.Instance;
        /// <summary>
        /// Resolved through the service locator during static initialization, so the locator must
        /// be able to supply ISoMachineBasicContext before anything in this class is first used.
        /// Only its IsConnected flag is read, in the drum and schedule-block output checks.
        /// </summary>
        private static readonly IApplicationContext ApplicationContext =
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;

        /// <summary>
        /// Returns the InvalidUsedOutputBit message when the address belongs to a digital output
        /// that is marked used and already carries a %PLS or %PWM usage; otherwise it returns an
        /// empty string. CPU outputs are scanned first, then each extension module's outputs, and
        /// cartridge outputs are not scanned. The first output that meets the whole condition
        /// decides the result.
        /// </summary>
        public static string IsValidOutputForPto(string output)
        {
            string errorMessage;

            // Reads the current project through the context singleton rather than through an
            // argument, so the result follows whichever project the context holds.
            foreach (DiscretOutput controllerOutput in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalOutputs)
            {
                if (controllerOutput.Address == output && controllerOutput.Used &&
                    (controllerOutput.Usages.Contains("%PLS") || controllerOutput.Usages.Contains("%PWM")))
                {
                    // When both usages are present, the message names %PLS, because the
                    // conditional tests it first.
                    errorMessage = string.Format(LocalizationResources.InvalidUsedOutputBit, output,
                        controllerOutput.Usages.Contains("%PLS") ? "%PLS" : "%PWM");
                    return errorMessage;
                }
            }

            // Extension outputs get the same test as CPU outputs, so a pulse usage on any module
            // is reported the same way.
            foreach (ModuleExtensionObject moduleExtensionObject in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretOutput controllerOutput in moduleExtensionObject.DigitalOutputs)
                {
                    if (controllerOutput.Address == output && controllerOutput.Used &&
                        (controllerOutput.Usages.Contains("%PLS") || controllerOutput.Usages.Contains("%PWM")))
                    {
                        errorMessage = string.Format(LocalizationResources.InvalidUsedOutputBit, output,
                            controllerOutput.Usages.Contains("%PLS") ? "%PLS" : "%PWM");
                        return errorMessage;
                    }
                }
            }

            // Reached when no scanned output both matches the address and carries a pulse usage.
            // This includes an address that matches no output at all; callers read the empty
            // string as acceptance.
            return string.Empty;
        }

        /// <summary>
        /// Dispatches on the generator type to the matching validator and passes that validator's
        /// message list straight through. A null view model yields false with an empty list, so the
        /// list does not explain every failure. A type not handled by the switch yields true.
        /// </summary>
        public static bool IsValidPulseTrainOutput(PulseGeneratorAdvancedViewModel ptoAdvancedViewModel,
            out List<string> errors)
        {
            // Assigned first so the out parameter is a non-null list on the null path; the
            // validators called below replace it with their own list.
            errors = new List<string>();
            if (ptoAdvancedViewModel == null)
            {
                return false;
            }

            switch (ptoAdvancedViewModel.Type)
            {
                // Each branch hands over only the sub-view-model for its own type, so data in the
                // other sub-models is not examined.
                case PtoTypeEnum.PLS:
                    return IsValidPls(ptoAdvancedViewModel.PlsViewModel, out errors);
                case PtoTypeEnum.PWM:
                    return IsValidPwm(ptoAdvancedViewModel.PwmViewModel, out errors);
                case PtoTypeEnum.PTO:
                    return IsValidPto(ptoAdvancedViewModel.PtoViewModel, out errors);
                case PtoTypeEnum.FREQUENCY_GENERATOR:
                    return IsValidFrequencyGenerator(ptoAdvancedViewModel.FrequencyGeneratorViewModel, out errors);
            }
            return true;
        }

        /// <summary>
        /// Checks a PWM preset against its time base with a coefficient of 1, so the upper bound is
        /// 1, 100, 1000 or 10000 for the 100 µs, 1 ms, 10 ms and 100 ms bases. For example, a
        /// preset of "150" on the 1 ms base fails against the bound 100. The view model must not be
        /// null.
        /// </summary>
        public static bool IsValidPwm(PwmConfigurationViewModel pwmConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            List<string> presetPwmErrors;
            // The preset helper fills its own list. It is copied here only when the preset is
            // rejected, so a valid PWM returns an empty list.
            bool isValidPreset = IsValidPresetForPulseGenerator(pwmConfigurationViewModel.Preset,
                pwmConfigurationViewModel.TimeBase, 1, out presetPwmErrors);

            if (!isValidPreset)
            {
                errors.AddRange(presetPwmErrors);
            }

            return isValidPreset;
        }

        /// <summary>
        /// Same as the PWM check but with a coefficient of 2, which doubles every bound to 2, 200,
        /// 2000 or 20000. A preset of "150" on the 1 ms base passes (150 ≤ 200), while "250" fails
        /// and the message quotes 200. The view model must not be null.
        /// </summary>
        public static bool IsValidPls(PlsConfigurationViewModel plsConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            List<string> presetPwmErrors;
            bool isValidPreset = IsValidPresetForPulseGenerator(plsConfigurationViewModel.Preset,
                plsConfigurationViewModel.TimeBase, 2, out presetPwmErrors);

            if (!isValidPreset) errors.AddRange(presetPwmErrors);

            return isValidPreset;
        }

        /// <summary>
        /// Parses the preset as an int and requires 0 &lt; preset ≤ bound. The bound is coeff times
        /// 1, 100, 1000 or 10000 depending on the time base, or 32767 for a time base not listed in
        /// the switch. Exactly one message is added on failure: RequiredFieldEmpty for null or
        /// empty text, InvalidValue for text that is not an integer, or InvalidPtoPreset carrying
        /// the bound.
        /// </summary>
        public static bool IsValidPresetForPulseGenerator(string preset, PtoTimeBaseEnum timeBase, uint coeff,
            out List<string> errors)
        {
            errors = new List<string>();
            if (string.IsNullOrEmpty(preset))
            {
                errors.Add(LocalizationResources.RequiredFieldEmpty);
                return false;
            }

            int validPreset;
            // int.TryParse with default styles uses the current culture and allows surrounding
            // whitespace and a leading sign, so " 50" is read as 50.
            if (int.TryParse(preset, out validPreset))
            {
                // Default bound, kept only when the time base matches none of the cases below.
                uint presetBound = 32767;
                switch (timeBase)
                {
                    case PtoTimeBaseEnum.PTO_TIME_BASE_100_US:
                        presetBound = coeff;
                        break;
                    case PtoTimeBaseEnum.PTO_TIME_BASE_1_MS:
                        presetBound = coeff*100;
                        break;
                    case PtoTimeBaseEnum.PTO_TIME_BASE_10_MS:
                        presetBound = coeff*1000;
                        break;
                    case PtoTimeBaseEnum.PTO_TIME_BASE_100_MS:
                        presetBound = coeff*10000;
                        break;
                }
                // The int preset and the uint bound are both widened to long for this comparison.
                // Zero and negative presets are rejected along with values above the bound, so "0"
                // or "-5" fail on any time base.
                if (validPreset <= 0 || validPreset > presetBound)
                {
                    errors.Add(String.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidPtoPreset,
                        presetBound));
                    return false;
                }
            }
            else
            {
                // Covers text such as "12a", or a number outside the int range, which int.TryParse
                // rejects.
                errors.Add(LocalizationResources.InvalidValue);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string when the text parses as an int from 0 to 100000. Otherwise it
        /// returns one message: the empty-frequency message for null, empty or whitespace-only
        /// text, the not-a-number message for unparsable text, or the out-of-range message quoting
        /// 0 and 100000. For example, "100000" is accepted and "100001" is rejected.
        /// </summary>
        public static string IsValidFrequencyForFrequencyGenerator(string frequency)
        {
            if (string.IsNullOrWhiteSpace(frequency))
            {
                return CommonLocalizationResources.InvalidSignalFrequencyEmpty;
            }

            int parsingResult;
            if (!int.TryParse(frequency, out parsingResult))
            {
                return CommonLocalizationResources.InvalidSignalFrequencyNotANumber;
            }
            // The range is inclusive at both ends, so 0 is a permitted frequency.
            if ((parsingResult < 0) || (parsingResult > 100000))
            {
                return string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.InvalidSignalFrequencyOutOfRange,
                             0, 100000);
            }
            return string.Empty;
        }

        /// <summary>
        /// Wraps the frequency check into the list-based form used by the other pulse validators. A
        /// null view model gives false with an empty list.
        /// </summary>
        public static bool IsValidFrequencyGenerator(FrequencyGeneratorConfigurationViewModel frequencyGeneratorViewModel, out List<string> errors)
        {
            errors = new List<string>();
            if (frequencyGeneratorViewModel != null)
            {
                string isValidFrequency = IsValidFrequencyForFrequencyGenerator(frequencyGeneratorViewModel.SignalFrequency);
                if (!string.IsNullOrEmpty(isValidFrequency))
                {
                    errors.Add(isValidFrequency);
                }
                // The list holds at most the one frequency message, so this is true exactly when
                // the frequency check returned an empty string.
                return !errors.Any();
            }
            return false;
        }

        /// <summary>
        /// Runs every PTO sub-check (backlash, software low and high limits, motion, I/O mapping)
        /// and gathers all of their messages. Because &amp;= on bool evaluates its right side even
        /// when the left is already false, a failing early check does not skip the later ones. The
        /// caller therefore receives every problem at once. A null view model returns false with an
        /// empty list.
        /// </summary>
        public static bool IsValidPto(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            bool isValidPto = true;

            if (ptoConfigurationViewModel == null)
            {
                return false;
            }

			// Reused as the out target for each sub-check. Every call assigns a fresh list, so
			// each AddRange appends only that call's messages.
			List<string> errorsListString;
			isValidPto &= IsValidPtoBacklashCompensation(ptoConfigurationViewModel, out errorsListString);
			errors.AddRange(errorsListString);

			isValidPto &= IsValidPtoSoftwareLowLimit(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPto &= IsValidPtoSoftwareHighLimit(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPto &= IsValidPtoMotion(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPto &= IsValidPtoMapping(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

            return isValidPto;
        }

        /// <summary>
        /// Applies only when compensation is enabled: the text must then be present and parse as a
        /// ushort, from 0 to 65535. A disabled compensation is valid whatever the text holds.
        /// </summary>
        public static bool IsValidPtoBacklashCompensation(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            if (ptoConfigurationViewModel.BacklashCompensationEnable)
            {
                if (string.IsNullOrEmpty((ptoConfigurationViewModel.BacklashCompensation)))
                {
                    errors.Add(LocalizationResources.RequiredFieldEmpty);
                    return false;
                }
                ushort value;
                // ushort.TryParse rejects negatives and values above 65535, so "-1" and "70000"
                // both produce the IntegerRangeErrorMsg message quoting 0 and 65535.
                if (!ushort.TryParse(ptoConfigurationViewModel.BacklashCompensation, out value))
                {
                    errors.Add(string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, ushort.MaxValue));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reports the low-limit side of the pair check. When software limits are enabled and the
        /// low limit is not strictly below the high limit, or either text is not an int, the
        /// message names the low limit and quotes the high limit's raw text. The high-limit check
        /// tests the same condition, so one bad pair produces two messages in the PTO result, one
        /// from each side.
        /// </summary>
        public static bool IsValidPtoSoftwareLowLimit(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();

            // Skipped entirely when software limits are disabled, whatever the limit fields
            // contain.
            if (ptoConfigurationViewModel.SoftwareLimitsEnable && !IsValidSoftwareLowHighLimits(ptoConfigurationViewModel.SoftwareLowLimit, ptoConfigurationViewModel.SoftwareHighLimit))
            {
                errors.Add(string.Format(CommonLocalizationResources.NotGreaterParameterValueError, CommonLocalizationResources.PtoSwLowLimit, CommonLocalizationResources.PtoSwHighLimit, "(" + ptoConfigurationViewModel.SoftwareHighLimit + ")"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirror of the low-limit check with the roles swapped: the message names the high limit
        /// and quotes the low-limit text. With low "100" and high "100", both methods fail because
        /// equal limits are not allowed.
        /// </summary>
        public static bool IsValidPtoSoftwareHighLimit(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();

            if (ptoConfigurationViewModel.SoftwareLimitsEnable && !IsValidSoftwareLowHighLimits(ptoConfigurationViewModel.SoftwareLowLimit, ptoConfigurationViewModel.SoftwareHighLimit))
            {
                errors.Add(string.Format(CommonLocalizationResources.NotGreaterParameterValueError, CommonLocalizationResources.PtoSwHighLimit, CommonLocalizationResources.PtoSwLowLimit, "(" + ptoConfigurationViewModel.SoftwareLowLimit + ")"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when both texts parse as int and low &lt; high. For example, "-10" and "10"
        /// pass, "10" and "5" fail, and an empty text on either side fails.
        /// </summary>
        private static bool IsValidSoftwareLowHighLimits(string softwareLowLimit, string softwareHighLimit)
        {
            int low, high;

            return ((int.TryParse(softwareLowLimit, out low)) && (int.TryParse(softwareHighLimit, out high)) && (low < high));
        }

        /// <summary>
        /// Combines the six velocity and acceleration checks with the same &amp;= pattern as the
        /// PTO check, so all motion messages are collected. The start and stop checks re-run the
        /// maximum-velocity check. An out-of-range maximum therefore appears three times in the
        /// list: once from its own check and once inside each of the two dependent checks.
        /// </summary>
        public static bool IsValidPtoMotion(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            bool isValidPtoMotion = true;

			List<string> errorsListString;
			isValidPtoMotion &= IsValidPtoMaximumVelocity(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMotion &= IsValidPtoStartVelocity(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMotion &= IsValidPtoStopVelocity(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMotion &= IsValidPtoMaximumAcceleration(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMotion &= IsValidPtoMaximumDeceleration(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMotion &= IsValidPtoFastStopDeceleration(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

            return isValidPtoMotion;
        }

        /// <summary>
        /// Accepts a maximum velocity from 0 to 100000 inclusive. The range message gets the label,
        /// 0 and 100000, with null where the start and stop checks pass the current maximum in
        /// parentheses.
        /// </summary>
        public static bool IsValidPtoMaximumVelocity(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();

            if (ptoConfigurationViewModel.MaximumVelocity < 0 || ptoConfigurationViewModel.MaximumVelocity >
                 100000)
            {
                errors.Add(string.Format(CommonLocalizationResources.OutOfRangeParameterValueError1,
                    CommonLocalizationResources.PtoMaxVelocity, 0u, null, 100000u, null));
                return false;
            }
            return true;
        }

        public static bool IsValidPtoStartVelocity(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            // The maximum is checked first because the start velocity's range depends on it. This
            // call replaces errors, so on failure the list already holds the maximum-velocity
            // message before the ImpossibleParameterValueValidation message is appended.
            if (IsValidPtoMaximumVelocity(ptoConfigurationViewModel, out errors))
            {
                // With a maximum of 5000, a start velocity from 0 to 5000 passes and 6000 fails;
                // the message quotes the maximum as "(5000)".
                if (ptoConfigurationViewModel.StartVelocity < 0 ||
                    ptoConfigurationViewModel.StartVelocity > ptoConfigurationViewModel.MaximumVelocity)
                {
                    errors.Add(string.Format(CommonLocalizationResources.OutOfRangeParameterValueError1,
                        CommonLocalizationResources.PtoStartVelocity, 0u, null, CommonLocalizationResources.PtoMaxVelocity,
                        "(" + ptoConfigurationViewModel.MaximumVelocity + ")"));
                    return false;
                }
            }
            else
            {
                // Taken when the maximum itself is out of range, which leaves no usable upper
                // bound for the start velocity.
                errors.Add(string.Format(LocalizationResources.ImpossibleParameterValueValidation,
                    CommonLocalizationResources.PtoStartVelocity, CommonLocalizationResources.PtoMaxVelocity));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same rule as the start velocity, applied to the stop velocity. The value must lie
        /// between 0 and a valid maximum velocity, and an invalid maximum yields both the maximum's
        /// message and the ImpossibleParameterValueValidation message.
        /// </summary>
        public static bool IsValidPtoStopVelocity(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            if (IsValidPtoMaximumVelocity(ptoConfigurationViewModel, out errors))
            {
                if (ptoConfigurationViewModel.StopVelocity < 0 ||
                    ptoConfigurationViewModel.StopVelocity > ptoConfigurationViewModel.MaximumVelocity)
                {
                    errors.Add(string.Format(CommonLocalizationResources.OutOfRangeParameterValueError1,
                        CommonLocalizationResources.PtoStopVelocity, 0u, null, CommonLocalizationResources.PtoMaxVelocity,
                        "(" + ptoConfigurationViewModel.MaximumVelocity + ")"));
                    return false;
                }
            }
            else
            {
                errors.Add(string.Format(LocalizationResources.ImpossibleParameterValueValidation,
                    CommonLocalizationResources.PtoStopVelocity, CommonLocalizationResources.PtoMaxVelocity));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts 1 to 100000. Zero is rejected here, unlike the maximum velocity, which allows 0.
        /// </summary>
        public static bool IsValidPtoMaximumAcceleration(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();

            if (ptoConfigurationViewModel.MaximumAcceleration < 1 || ptoConfigurationViewModel.MaximumAcceleration >
                 100000)
            {
                errors.Add(string.Format(CommonLocalizationResources.OutOfRangeParameterValueError1,
                    CommonLocalizationResources.PtoMaxAcceleration, 1u, null, 100000u, null));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same 1 to 100000 range, applied to the maximum deceleration. The fast-stop check uses
        /// this value as its upper bound.
        /// </summary>
        public static bool IsValidPtoMaximumDeceleration(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();

            if (ptoConfigurationViewModel.MaximumDeceleration < 1 || ptoConfigurationViewModel.MaximumDeceleration >
                 100000)
            {
                errors.Add(string.Format(CommonLocalizationResources.OutOfRangeParameterValueError1,
                    CommonLocalizationResources.PtoMaxDeceleration, 1u, null, 100000u, null));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The fast-stop deceleration must lie between 1 and the maximum deceleration, which is
        /// used as given without being range-checked here. With a maximum of 500, a fast stop of
        /// 600 fails and the message shows "(500)".
        /// </summary>
        public static bool IsValidPtoFastStopDeceleration(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            if (ptoConfigurationViewModel.FastStopDeceleration < 1 ||
                        ptoConfigurationViewModel.FastStopDeceleration > ptoConfigurationViewModel.MaximumDeceleration)
            {
                errors.Add(string.Format(CommonLocalizationResources.OutOfRangeParameterValueError1,
                    CommonLocalizationResources.PtoFastStopDeceleration, 1u, null, CommonLocalizationResources.PtoMaxDeceleration,
                    "(" + ptoConfigurationViewModel.MaximumDeceleration + ")"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the five assigned I/O points in order: two reserved outputs, then the reference,
        /// Z-phase and probe inputs. Every message is kept, and each point is judged on its own.
        /// </summary>
        public static bool IsValidPtoMapping(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            errors = new List<string>();
            bool isValidPtoMapping = true;

			List<string> errorsListString;
			isValidPtoMapping &= IsValidPtoFirstOutputMapping(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMapping &= IsValidPtoSecoundOutputMapping(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMapping &= IsValidPtoRefInputMapping(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMapping &= IsValidPtoZPhaseInputMapping(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

			isValidPtoMapping &= IsValidPtoProbeInputMapping(ptoConfigurationViewModel, out errorsListString);
            errors.AddRange(errorsListString);

            return isValidPtoMapping;
        }

        /// <summary>
        /// Each of these five wrappers picks one assigned I/O from the view model and hands it to
        /// the shared mapping check, so the same rule applies to all of them.
        /// </summary>
        public static bool IsValidPtoFirstOutputMapping(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            return IsValidPtoIoMapping(ptoConfigurationViewModel.FirstReservedOutput, out errors);
        }

        public static bool IsValidPtoSecoundOutputMapping(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            return IsValidPtoIoMapping(ptoConfigurationViewModel.SecondReservedOutput, out errors);
        }

        public static bool IsValidPtoRefInputMapping(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            return IsValidPtoIoMapping(ptoConfigurationViewModel.RefInput, out errors);
        }

        public static bool IsValidPtoZPhaseInputMapping(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            return IsValidPtoIoMapping(ptoConfigurationViewModel.ZPhaseInput, out errors);
        }

        public static bool IsValidPtoProbeInputMapping(PtoConfigurationViewModel ptoConfigurationViewModel, out List<string> errors)
        {
            return IsValidPtoIoMapping(ptoConfigurationViewModel.ProbeInput, out errors);
        }

        /// <summary>
        /// An assignment is valid when it is null, reports itself available, or has no underlying
        /// discrete I/O; any other assignment fails. The message lists the usages recorded on that
        /// I/O other than this assignment's own description.
        /// </summary>
        private static bool IsValidPtoIoMapping(AssignedIo assignedIo, out List<string> errors)
        {
            errors = new List<string>();

            if (assignedIo == null || assignedIo.IsAvailable || assignedIo.GetDiscretIo() == null)
                return true;
            
            var plcObject = assignedIo.GetDiscretIo();

            // The input or output template is chosen by the runtime type of the assignment.
            var error = assignedIo is AssignedInput
                ? LocalizationResources.InputAlreadyUsedBy
                : LocalizationResources.OutputAlreadyUsedBy;
            // Except removes this assignment's own usage description and also drops duplicate
            // entries. Usages ["A", "A", "B"] with own description "B" become ["A"].
            var usages = plcObject.Usages.Except(new[] {assignedIo.UsageDescription}).ToList();
            // Several remaining usages are joined with ", ", and a single one is inserted as is.
            if (usages.Count > 1)
                errors.Add(string.Format(error, assignedIo.Address, string.Join(", ", usages)));
            else 
                errors.Add(string.Format(error, assignedIo.Address, usages.First()));

            return false;
        }

        public static bool IsValidSMSIdxStr(int idxStr, out List<string> errors)
        {
            errors = new List<string> { "" };
            return true;
        }

        /// <summary>
        /// Returns an empty list when the preset fits the counter width, otherwise one message
        /// quoting the limit. In single-word mode the limit is 65535, so 70000 is rejected with
        /// 65535 in the message.
        /// </summary>
        public static List<string> IsValidPresetForHsc(bool doubleWord, uint preset)
        {
            var errors = new List<string>();
            if (!doubleWord && (preset > ushort.MaxValue))
            {
                errors.Add(string.Format(LocalizationResources.InvalidPreset, ushort.MaxValue));
            }
            else if (doubleWord && (preset > uint.MaxValue))
            {
                errors.Add(string.Format(LocalizationResources.InvalidPreset, uint.MaxValue));
            }
            return errors;
        }

        /// <summary>
        /// Same width rule as the HSC preset, applied to a threshold. The threshold index goes into
        /// the message, so with index 1 and 70000 in single-word mode the message names threshold 1
        /// and 65535.
        /// </summary>
        public static List<string> IsValidThresholdForHsc(int index, bool doubleWord, uint threshold)
        {
            var errors = new List<string>();
            if (!doubleWord && (threshold > ushort.MaxValue))
            {
                errors.Add(string.Format(LocalizationResources.InvalidHscThreshold, index, ushort.MaxValue));
            }
            else if (doubleWord && (threshold > uint.MaxValue))
            {
                errors.Add(string.Format(LocalizationResources.InvalidHscThreshold, index, uint.MaxValue));
            }
            return errors;
        }

        /// <summary>
        /// Accepts presets up to 9999 and returns an empty string. A larger value such as 10000
        /// gets the InvalidPreset message quoting 9999, formatted with the UI culture.
        /// </summary>
        public static string IsValidCounter(uint preset)
        {
            string validationResult = string.Empty;

            if ((preset < 0) || (preset > 9999))
            {
                validationResult= String.Format(CultureInfo.CurrentUICulture, LocalizationResources.InvalidPreset, 9999);
            }
            return validationResult;
        }

        public static string IsValidFastCounter(uint preset)
        {
            string validationResult = string.Empty;

            if ((preset < 0) || (preset > uint.MaxValue))
            {
                validationResult = String.Format(CultureInfo.CurrentUICulture, LocalizationResources.InvalidPreset, uint.MaxValue);

            }
            return validationResult;
        }

        /// <summary>
        /// Takes a ulong so that values above the 32-bit range can be rejected. In double-word mode
        /// the bound is 4294967295, so 5000000000 fails; in single-word mode it is 65535, so 70000
        /// fails. An empty string means accepted.
        /// </summary>
        public static string IsFastCounterValid(ulong preset, bool useDoubleWord)
        {
            string validationResult = string.Empty;

            if (useDoubleWord && preset > uint.MaxValue)
            {
                validationResult = String.Format(CultureInfo.CurrentUICulture, LocalizationResources.InvalidPreset, uint.MaxValue);
            }
            else if (!useDoubleWord && preset > ushort.MaxValue)
            {
                validationResult = String.Format(CultureInfo.CurrentUICulture, LocalizationResources.InvalidPreset, ushort.MaxValue);
            }
            return validationResult;
        }


        /// <summary>
        /// Same 0 to 9999 rule and message as the counter preset check, applied to a timer preset.
        /// </summary>
        public static string IsValidTimer(uint preset)
        {
            string validationResult = string.Empty;

            if ((preset < 0) || (preset > 9999))
            {
                validationResult = String.Format(CultureInfo.CurrentUICulture, LocalizationResources.InvalidPreset, 9999);

            }
            return validationResult;
        }

        /// <summary>
        /// Checks an address chosen as a drum output. A memory-bit address is judged by allocation.
        /// Otherwise the first digital output with that address on the CPU, the extensions,
        /// cartridge 1 or cartridge 2, searched in that order, decides. An output with no usages,
        /// or whose usages IoUsageHelper.UsageContainsOnly accepts, is valid; any other output
        /// gives OutputAlreadyUsedTemplate. An empty string means accepted.
        /// </summary>
        public static string IsValidOutputForDrum(string output, ProjectDescriptor project, bool isProjectOpening)
        {
            // A null or empty address is a format error here, while the configuration variant
            // below treats it as valid.
            if (string.IsNullOrEmpty(output))
            {
                return LocalizationResources.InvalidOutputBitFormat;
            }

            // An address found among the memory bits is settled inside this block and never
            // reaches the output scan.
            if (project.SoftwareConfiguration.MemoryBits.Any(bit => bit.Address == output))
            {
                MemoryBit memoryBit = project.SoftwareConfiguration.MemoryBits.First(bit => bit.Address == output);

                // Offline, or while isProjectOpening is set, only the allocation settings count.
                // Automatic allocation accepts any listed bit, and manual allocation accepts a bit
                // whose index is below the forced count: a forced count of 100 accepts index 99
                // but not 100.
                if (!ApplicationContext.IsConnected || isProjectOpening)
                {
                    if (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.AUTOMATIC_ALLOCATION ||
                       (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.MANUAL_ALLOCATION &&
                        project.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount > memoryBit.Index))
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // Online, automatic allocation accepts only bits up to the highest index of a
                    // used bit. With used bits at indexes 3 and 7, indexMax is 7, so index 5
                    // passes and index 8 fails. With no used bit, indexMax stays -1 and no bit
                    // passes under automatic allocation.
                    int indexMax = -1;
                    if (project.SoftwareConfiguration.MemoryBits.Any(m => m.Used))
                    {
                        indexMax = (from m in project.SoftwareConfiguration.MemoryBits where m.Used select m.Index)
                            .OrderByDescending(i => i).First();
                    }

                    // Manual allocation keeps the same index-below-forced-count rule as offline,
                    // whatever bits are used.
                    if (
                        (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation ==
                         AllocationModeEnum.AUTOMATIC_ALLOCATION && indexMax >= memoryBit.Index) ||
                        (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation ==
                         AllocationModeEnum.MANUAL_ALLOCATION &&
                         project.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount > memoryBit.Index))
                    {
                        return string.Empty;
                    }
                }
                // Reached when the bit is listed but lies outside the allocated range for the
                // current mode and connection state.
                return string.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, output);
            }

            // Matches on the exact address text. The first output with a matching address settles
            // the result, even if a later module holds an output with the same address.
            foreach (DiscretOutput discretOutput in project.HardwareConfiguration.Plc.Cpu.DigitalOutputs)
            {
                if (discretOutput.Address == output)
                {
                    // An output with no recorded usages is free. Otherwise
                    // IoUsageHelper.UsageContainsOnly, given the user-logic usage and the
                    // drum-controller operand type, decides whether the output is accepted.
                    if (!discretOutput.Usages.Any() ||
                        IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> {CommonLocalizationResources.UserLogicUsage},
                            new List<SimpleOperandType> {SimpleOperandType.DrumControllerFunctionBlock}, true, true))
                    {
                        return string.Empty;
                    }
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                }
            }

            // Extension outputs are searched module by module after the CPU, with the same
            // acceptance rule.
            foreach (ModuleExtensionObject extension in project.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretOutput discretOutput in extension.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }
            // Each cartridge is scanned only when it is present.
            if (project.HardwareConfiguration.Plc.Cartridge1 != null)
            {
                foreach (DiscretOutput discretOutput in project.HardwareConfiguration.Plc.Cartridge1.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            if (project.HardwareConfiguration.Plc.Cartridge2 != null)
            {
                foreach (DiscretOutput discretOutput in project.HardwareConfiguration.Plc.Cartridge2.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            // Reached only when no memory bit or output has this address. The patterns are
            // anchored only at the start: %Q, digits, any one character and digits, or %M and
            // digits. Text that begins that way gets InexistantOutputBitFormat, and anything else
            // gets InvalidOutputBitFormat.
            return Regex.IsMatch(output, "^%Q\\d+.\\d+") || Regex.IsMatch(output, "^%M\\d+")
                ? LocalizationResources.InexistantOutputBitFormat
                : LocalizationResources.InvalidOutputBitFormat;
        }

        /// <summary>
        /// Same rules, order and messages as the drum output check, with one difference: a null or
        /// empty address returns an empty string, so an unset output is accepted instead of being
        /// reported as a format error.
        /// </summary>
        public static string IsValidConfigurationForDrum(string output, ProjectDescriptor project, bool isProjectOpening)
        {
            if (string.IsNullOrEmpty(output))
            {
                return string.Empty;
            }

            // Memory-bit allocation is judged exactly as in the drum output check: offline or
            // while opening by mode and forced count, and online also against the highest used bit
            // index.
            if (project.SoftwareConfiguration.MemoryBits.Any(bit => bit.Address == output))
            {
                MemoryBit memoryBit = project.SoftwareConfiguration.MemoryBits.First(bit => bit.Address == output);

                if (!ApplicationContext.IsConnected || isProjectOpening)
                {
                    if (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.AUTOMATIC_ALLOCATION ||
                       (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.MANUAL_ALLOCATION &&
                        project.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount > memoryBit.Index))
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // indexMax stays -1 when no memory bit is used, so every bit fails the
                    // automatic-allocation branch while connected.
                    int indexMax = -1;
                    if (project.SoftwareConfiguration.MemoryBits.Any(m => m.Used))
                    {
                        indexMax = (from m in project.SoftwareConfiguration.MemoryBits where m.Used select m.Index)
                            .OrderByDescending(i => i).First();
                    }

                    if (
                        (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation ==
                         AllocationModeEnum.AUTOMATIC_ALLOCATION && indexMax >= memoryBit.Index) ||
                        (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation ==
                         AllocationModeEnum.MANUAL_ALLOCATION &&
                         project.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount > memoryBit.Index))
                    {
                        return string.Empty;
                    }
                }
                return string.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, output);
            }

            // The hardware scan follows the same CPU, extension, cartridge 1, cartridge 2 order,
            // and the first address match decides.
            foreach (DiscretOutput discretOutput in project.HardwareConfiguration.Plc.Cpu.DigitalOutputs)
            {
                if (discretOutput.Address == output)
                {
                    if (!discretOutput.Usages.Any() ||
                        IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                            new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                    {
                        return string.Empty;
                    }
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                }
            }

            foreach (ModuleExtensionObject extension in project.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretOutput discretOutput in extension.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }
            if (project.HardwareConfiguration.Plc.Cartridge1 != null)
            {
                foreach (DiscretOutput discretOutput in project.HardwareConfiguration.Plc.Cartridge1.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            if (project.HardwareConfiguration.Plc.Cartridge2 != null)
            {
                foreach (DiscretOutput discretOutput in project.HardwareConfiguration.Plc.Cartridge2.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            // Addresses that start like %Q or %M addresses but matched nothing get
            // InexistantOutputBitFormat; all others get InvalidOutputBitFormat.
            return Regex.IsMatch(output, "^%Q\\d+.\\d+") || Regex.IsMatch(output, "^%M\\d+")
                ? LocalizationResources.InexistantOutputBitFormat
                : LocalizationResources.InvalidOutputBitFormat;
        }

        /// <summary>
        /// Applies the drum output rules to a schedule-block output, including the drum-controller
        /// operand type given to IoUsageHelper. The project comes first in the argument list,
        /// unlike in the drum methods, and a null or empty output is a format error.
        /// </summary>
        public static string IsValidOutputForScheduleBlock(ProjectDescriptor project, string output, bool isProjectOpening)
        {
            if (string.IsNullOrEmpty(output))
            {
                return LocalizationResources.InvalidOutputBitFormat;
            }

            if (project.SoftwareConfiguration.MemoryBits.Any(bit => bit.Address == output))
            {
                MemoryBit memoryBit = project.SoftwareConfiguration.MemoryBits.First(bit => bit.Address == output);

                // The connection state comes from the shared application context. isProjectOpening
                // forces the offline, allocation-only rule even when connected.
                if (!ApplicationContext.IsConnected || isProjectOpening)
                {
                    if (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.AUTOMATIC_ALLOCATION ||
                       (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation == AllocationModeEnum.MANUAL_ALLOCATION &&
                        project.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount > memoryBit.Index))
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // Same online rule as the drum checks: under automatic allocation, used
                    // indexes 2 and 4 accept a bit at index 4 and reject one at index 5.
                    int indexMax = -1;
                    if (project.SoftwareConfiguration.MemoryBits.Any(m => m.Used))
                    {
                        indexMax = (from m in project.SoftwareConfiguration.MemoryBits where m.Used select m.Index)
                            .OrderByDescending(i => i).First();
                    }

                    if (
                        (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation ==
                         AllocationModeEnum.AUTOMATIC_ALLOCATION && indexMax >= memoryBit.Index) ||
                        (project.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation ==
                         AllocationModeEnum.MANUAL_ALLOCATION &&
                         project.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount > memoryBit.Index))
                    {
                        return string.Empty;
                    }
                }
                return string.Format(CommonLocalizationResources.LadderOperatorNonAllocatedDescriptor, output);
            }

            // Holds the PLC entity for the scans below, which run CPU, extensions, then the
            // optional cartridges.
            PlcEntity plc = project.HardwareConfiguration.Plc;
            foreach (DiscretOutput discretOutput in plc.Cpu.DigitalOutputs)
            {
                if (discretOutput.Address == output)
                {
                    if (!discretOutput.Usages.Any() ||
                        IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                            new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                    {
                        return string.Empty;
                    }
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                }
            }

            foreach (ModuleExtensionObject extension in plc.Extensions)
            {
                foreach (DiscretOutput discretOutput in extension.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            if (plc.Cartridge1 != null)
            {
                foreach (DiscretOutput discretOutput in plc.Cartridge1.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            if (plc.Cartridge2 != null)
            {
                foreach (DiscretOutput discretOutput in plc.Cartridge2.DigitalOutputs)
                {
                    if (discretOutput.Address == output)
                    {
                        if (!discretOutput.Usages.Any() ||
                            IoUsageHelper.UsageContainsOnly(discretOutput.Usages, new List<string> { CommonLocalizationResources.UserLogicUsage },
                                new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true))
                        {
                            return string.Empty;
                        }
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutputAlreadyUsedTemplate, output);
                    }
                }
            }

            return Regex.IsMatch(output, "^%Q\\d+.\\d+") || Regex.IsMatch(output, "^%M\\d+")
                ? LocalizationResources.InexistantOutputBitFormat
                : LocalizationResources.InvalidOutputBitFormat;
        }

        /// <summary>
        /// Rejects a digital input of the current project that is marked used and either has no
        /// recorded usage or is held by PID or by the event usage; any other combination of usages
        /// passes. CPU inputs are scanned before extension inputs, and the first input meeting the
        /// condition decides. An empty string means accepted.
        /// </summary>
        public static string IsUsedDigitalInput(string input)
        {
            foreach (DiscretInput iOPlcObject in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs)
            {
                // A used input with an empty usage list is also rejected; its message is then
                // formatted with an empty usage name.
                if (iOPlcObject.Address == input && iOPlcObject.Used &&
                    (iOPlcObject.Usages.Count == 0 || iOPlcObject.Usages.Contains("PID") ||
                     iOPlcObject.Usages.Contains(CommonLocalizationResources.EventUsage)))
                {
                    string usage;
                    // PID takes precedence over the event usage when an input carries both, so the
                    // message names only one usage.
                    if (iOPlcObject.Usages.Contains("PID"))
                    {
                        usage = "PID";
                    }
                    else if (iOPlcObject.Usages.Contains(CommonLocalizationResources.EventUsage))
                    {
                        usage = CommonLocalizationResources.EventUsage;
                    }
                    else
                    {
                        usage = string.Empty;
                    }
                    return string.Format(LocalizationResources.InvalidUsedInput, input, usage);
                }
            }

            // Extension inputs are held to the same rule; cartridge inputs are not scanned by this
            // check.
            foreach (ModuleExtensionObject moduleExtensionObject in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretInput iOPlcObject in moduleExtensionObject.DigitalInputs)
                {
                    if (iOPlcObject.Address == input && iOPlcObject.Used &&
                        (iOPlcObject.Usages.Count == 0 || iOPlcObject.Usages.Contains("PID") ||
                         iOPlcObject.Usages.Contains(CommonLocalizationResources.EventUsage)))
                    {
                        string usage;
                        if (iOPlcObject.Usages.Contains("PID"))
                        {
                            usage = "PID";
                        }
                        else if (iOPlcObject.Usages.Contains(CommonLocalizationResources.EventUsage))
                        {
                            usage = CommonLocalizationResources.EventUsage;
                        }
                        else
                        {
                            usage = string.Empty;
                        }
                        return string.Format(LocalizationResources.InvalidUsedInput, input, usage);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks a digital output of the given project by asking IoUsageHelper.GetInvalidUsage for
        /// a description of any disallowed usage, with user logic and the drum-controller operand
        /// type passed as the permitted set. A non-empty description becomes the InvalidUsedOutput
        /// message. An address match without an error does not stop the scan, which goes on through
        /// all CPU and extension outputs.
        /// </summary>
        public static string IsUsedDigitalOutput(string output, ProjectDescriptor project)
        {
            foreach (DiscretOutput controllerOutput in project.HardwareConfiguration.Plc.Cpu.DigitalOutputs)
            {
                if (controllerOutput.Address == output)
                {
                    string error = IoUsageHelper.GetInvalidUsage(controllerOutput.Usages,
                        new List<string> { CommonLocalizationResources.UserLogicUsage },
                        new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return string.Format(LocalizationResources.InvalidUsedOutput, output, error);
                    }
                }
            }

            // Extension outputs are tested the same way, after all CPU outputs.
            foreach (ModuleExtensionObject moduleExtensionObject in project.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretOutput controllerOutput in moduleExtensionObject.DigitalOutputs)
                {
                    if (controllerOutput.Address == output)
                    {
                        string validationResult = IoUsageHelper.GetInvalidUsage(controllerOutput.Usages,
                            new List<string> { CommonLocalizationResources.UserLogicUsage },
                            new List<SimpleOperandType> { SimpleOperandType.DrumControllerFunctionBlock }, true, true);
                        if (!string.IsNullOrEmpty(validationResult))
                        {
                            return string.Format(LocalizationResources.InvalidUsedOutput, output, validationResult);
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Input counterpart of the output usage check. The latched, filtering, event and
        /// user-logic usages are passed as the permitted set, and no operand types are given. The
        /// address passed in is compared with input addresses, and the first input whose usages
        /// produce a description is reported. Cartridge inputs are not scanned.
        /// </summary>
        public static string IsUsedDigitalInput(string output, ProjectDescriptor project)
        {
            foreach (DiscretInput discretInput in project.HardwareConfiguration.Plc.Cpu.DigitalInputs)
            {
                if (discretInput.Address == output)
                {
                    string error = IoUsageHelper.GetInvalidUsage(discretInput.Usages,
                        new List<string>
                        {
                            CommonLocalizationResources.LatchedUsage,
                            CommonLocalizationResources.FilteringUsage,
                            CommonLocalizationResources.EventUsage,
                            CommonLocalizationResources.UserLogicUsage
                        }, null, true, false);
                    if (!string.IsNullOrEmpty(error))
                    {
                        return string.Format(LocalizationResources.InvalidUsedInput, output, error);
                    }
                }
            }

            // Extension inputs follow the CPU inputs with the same permitted usages.
            foreach (ModuleExtensionObject moduleExtensionObject in project.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretInput discretInput in moduleExtensionObject.DigitalInputs)
                {
                    if (discretInput.Address == output)
                    {
                        string validationResult = IoUsageHelper.GetInvalidUsage(discretInput.Usages,
                            new List<string>
                            {
                                CommonLocalizationResources.LatchedUsage,
                                CommonLocalizationResources.FilteringUsage,
                                CommonLocalizationResources.EventUsage,
                                CommonLocalizationResources.UserLogicUsage
                            }, null, true, false);
                        if (!string.IsNullOrEmpty(validationResult))
                        {
                            return string.Format(LocalizationResources.InvalidUsedInput, output, validationResult);
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Rejects an input of the current project that is used and already carries the event
        /// usage, checking the CPU and then the extension modules. An unused input, or one with any
        /// other usages, passes with an empty string.
        /// </summary>
        public static string IsValidInputForHsc(string input)
        {
            foreach (DiscretInput iOPlcObject in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs)
            {
                if (iOPlcObject.Address == input && iOPlcObject.Used &&
                    iOPlcObject.Usages.Contains(CommonLocalizationResources.EventUsage))
                {
                    string errorMessage = string.Format(LocalizationResources.InvalidUsedInput, input,
                        CommonLocalizationResources.EventUsage);
                    return errorMessage;
                }
            }

            foreach (ModuleExtensionObject moduleExtensionObject in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                foreach (DiscretInput iOPlcObject in moduleExtensionObject.DigitalInputs)
                {
                    if (iOPlcObject.Address == input && iOPlcObject.Used &&
                        iOPlcObject.Usages.Contains(CommonLocalizationResources.EventUsage))
                    {
                        string errorMessage = string.Format(LocalizationResources.InvalidUsedInput, input,
                            CommonLocalizationResources.EventUsage);
                        return errorMessage;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A PID word parameter is valid when it names an allocated memory word. An allocated
        /// constant word is also valid, but only if the project's management level supports
        /// constants in PID.
        /// </summary>
        public static bool IsValidWordAddressForPid(string wordAddress)
        {
            // Because && stops on false, the constant-word lookup runs only when
            // Supports.SupportsConstantInPid accepts the current project's management level.
            return IsAddressPresentInMemoryWords(wordAddress) || ((Supports.SupportsConstantInPid(_projectContext.CurrentProject.ManagementLevel) && IsAddressPresentInConstantWords(wordAddress)));
        }

        /// <summary>
        /// Accepts a PID measurement that is an allocated memory word or the address of an analog
        /// input on the CPU, either cartridge or any extension; otherwise returns
        /// InvalidMeasurementForPid. The checks run in that order and stop at the first hit.
        /// </summary>
        public static string GetMeasurementErrorsForPid(string measurement)
        {
            // Mw addressing
            if (IsAddressPresentInMemoryWords(measurement))
            {
                return string.Empty;
            }

            // Iw
            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogInputs.Any(analogInput => analogInput.Address == measurement))
            {
                return string.Empty;
            }

            // Cartridge
            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null && SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge1.AnalogInputs.Any(analogIntput => analogIntput.Address == measurement))
            {
                return string.Empty;
            }

            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null && SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge2.AnalogInputs.Any(analogIntput => analogIntput.Address == measurement))
            {
                return string.Empty;
            }

            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.Any(extension => extension.AnalogInputs.Any(analogInput => analogInput.Address == measurement)))
            {
                return string.Empty;
            }

            return LocalizationResources.InvalidMeasurementForPid;
        }

        /// <summary>
        /// Checks one side of a PID conversion pair: the min side when testMin is true, the max
        /// side when it is false. An allocated memory or constant word is accepted outright. A
        /// numeric side must parse as a short, lie in [minRange, maxRange] and be strictly below
        /// (min side) or above (max side) the other side. Text that is neither fails.
        /// </summary>
        public static bool IsValidConversionValueWithRangeForPid(string conversionMinValue, string conversionMaxValue, bool testMin, int minRange, int maxRange)
        {
            // testMinValue holds the side under test, min or max according to testMin, and
            // otherValue holds the opposite side.
            string testMinValue = testMin ? conversionMinValue : conversionMaxValue;
            string otherValue = !testMin ? conversionMinValue : conversionMaxValue;

            // An allocated word address passes without any ordering or range check.
            if (IsAddressPresentInMemoryWords(testMinValue) || IsAddressPresentInConstantWords(testMinValue))
            {
                return true;
            }

            short conversionValue;
            if (short.TryParse(testMinValue, out conversionValue))
            {
                short otherConversionValue;
                if (short.TryParse(otherValue, out otherConversionValue))
                {
                    // Example with minRange 0 and maxRange 1000: min "10" with max "100" passes on
                    // both sides; min "100" with max "100" fails on both sides because equality is
                    // not allowed; min "-5" fails the range.
                    return testMin
                        ? conversionValue < otherConversionValue && conversionValue <= maxRange &&
                          !(conversionValue < minRange)
                        : conversionValue > otherConversionValue && conversionValue <= maxRange &&
                          !(conversionValue < minRange);
                }
                // The other side is not a short, so no ordering can be compared and the tested
                // value is accepted once it parses, with no range check.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same as the ranged variant but without range bounds. A word address passes, and a short
        /// passes when the other side is non-numeric. Otherwise the value must be strictly less
        /// than (min side) or greater than (max side) the other value. Text outside -32768..32767
        /// fails to parse and is rejected.
        /// </summary>
        public static bool IsValidConversionValueForPid(string conversionMinValue, string conversionMaxValue, bool testMin)
        {
            string testMinValue = testMin ? conversionMinValue : conversionMaxValue;
            string otherValue = !testMin ? conversionMinValue : conversionMaxValue;

            if (IsAddressPresentInMemoryWords(testMinValue) || IsAddressPresentInConstantWords(testMinValue))
            {
                return true;
            }

            short conversionValue;
            if (short.TryParse(testMinValue, out conversionValue))
            {
                short otherConversionValue;
                if (short.TryParse(otherValue, out otherConversionValue))
                {
                    return testMin
                        ? conversionValue < otherConversionValue
                        : conversionValue > otherConversionValue;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts a PID measurement range when each side is either an allocated memory word or a
        /// short within its bound (min side ≥ min, max side ≤ max). When both sides are numbers,
        /// the min must also be below the max. For min 0 and max 10000, "0"/"10000" passes,
        /// "500"/"500" fails, and "-1"/"100" fails the lower bound.
        /// </summary>
        public static bool IsValidMeasureRangeValueForPid(string measureRangeMinValue, string measureRangeMaxValue, int min, int max)
        {
            // False if min value > max value
            bool isMinOk = false;
            bool isMaxOk = false;
            // -1 marks a side that was not parsed. It survives only when that side was taken as a
            // memory word, since any TryParse call overwrites it.
            short minValue = -1;
            short maxValue = -1;

            if (IsAddressPresentInMemoryWords(measureRangeMinValue))
            {
                isMinOk = true;
            }
            else if (short.TryParse(measureRangeMinValue, out minValue) && minValue >= min)
            {
                isMinOk = true;
            }

            if (IsAddressPresentInMemoryWords(measureRangeMaxValue))
            {
                isMaxOk = true;
            }
            else if (short.TryParse(measureRangeMaxValue, out maxValue) && maxValue <= max)
            {
                isMaxOk = true;
            }

            // The ordering test is skipped when either value is still -1, so a memory-word side is
            // never compared with a numeric side.
            if (!(minValue == -1 || maxValue == -1) && minValue >= maxValue)
                return false;

            return isMinOk && isMaxOk;
        }

        /// <summary>
        /// Accepts an allocated memory or constant word, or any text that parses as a 16-bit short;
        /// no range is applied.
        /// </summary>
        public static bool IsValidConversionValueForPid(string value)
        {
            if (IsAddressPresentInMemoryWords(value) || IsAddressPresentInConstantWords(value))
            {
                return true;
            }

            short limitValue;
            if (short.TryParse(value, out limitValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts when either side is an allocated memory or constant word; otherwise compares the
        /// two texts as shorts, with equal values accepted. A text that fails to parse leaves 0
        /// through TryParse, so "abc" with "5" passes as 0 ≤ 5, and "7" with "abc" fails as 7 &gt;
        /// 0.
        /// </summary>
        public static bool IsValidMinMaxValuesForPid(string min, string max)
        {
            // One word address on either side is enough to skip the numeric comparison entirely.
            if (IsAddressPresentInMemoryWords(min) || IsAddressPresentInConstantWords(min) || IsAddressPresentInMemoryWords(max) || IsAddressPresentInConstantWords(max))
            {
                return true;
            }

            short minValue;
            short.TryParse(min, out minValue);

            short maxValue;
            short.TryParse(max, out maxValue);

            return minValue <= maxValue;
        }

        /// <summary>
        /// Returns an error message for a PID value, or an empty string. With conversion
        /// authorized, a numeric value must lie within whichever of min and max parse as shorts,
        /// and the message reports the bounds in force, filling a missing bound with the short
        /// limit. Without conversion, the value must lie in [defaultMin, 10000]. errorMessage is a
        /// format string that receives the two bounds as arguments.
        /// </summary>
        public static string IsValidValueForConversionScaleForPid(string value, bool conversionAuthorized,
            string min, string max, string errorMessage, int defaultMin = 0)
        {
            // Allocated word addresses skip all range checks.
            if (IsAddressPresentInMemoryWords(value) || IsAddressPresentInConstantWords(value))
            {
                return string.Empty;
            }
            short valueInt;
            var valueIsValidInt = short.TryParse(value, out valueInt);

            if (conversionAuthorized)
            {
                short minInt, maxInt;
                var minExist = short.TryParse(min, out minInt);
                var maxExist = short.TryParse(max, out maxInt);

                // Both bounds present: with min "0" and max "100", both "150" and "x" are rejected
                // with the message quoting 0 and 100.
                if (minExist && maxExist && (!valueIsValidInt || valueInt < minInt || valueInt > maxInt))
                {
                    return string.Format(errorMessage, min, max);
                }
                // Only min present: the value must be ≥ min and is reported as min to 32767. With
                // min "10", "5" fails and the message shows 10 and 32767.
                if (minExist && (!valueIsValidInt || valueInt < minInt))
                {
                    return string.Format(errorMessage, min, short.MaxValue);
                }
                // Only max present: the value must be ≤ max and is reported as -32768 to max.
                if (maxExist && (!valueIsValidInt || valueInt > maxInt))
                {
                    return string.Format(errorMessage, short.MinValue, max);
                }
                // Neither bound parses: any short is accepted, and unparsable text is reported
                // against the full short range.
                if (!valueIsValidInt)
                {
                    return string.Format(errorMessage, short.MinValue, short.MaxValue);
                }
            }
            else
            {
                // Without conversion the scale is fixed at defaultMin..10000. With the default of
                // 0, both "10001" and "-1" fail.
                if (!valueIsValidInt || valueInt < defaultMin || valueInt > 10000)
                {
                    return string.Format(errorMessage, defaultMin, 10000);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Accepts an allocated memory bit, looked up in the context's current project, or a
        /// digital output address on the given project's CPU or extension modules. Cartridge
        /// outputs are not included.
        /// </summary>
        public static bool IsValidDigitalOutputForPid(string value, ProjectDescriptor project)
        {
            if (IsAddressPresentInMemoryBit(value))
            {
                return true;
            }

            if (project.HardwareConfiguration.Plc.Cpu.DigitalOutputs.Any(digitalOutput => digitalOutput.Address == value))
                return true;

            // Module extension
            return project.HardwareConfiguration.Plc.Extensions.Any(extension => extension.DigitalOutputs.Any(digitalOutput => digitalOutput.Address == value));
        }

        /// <summary>
        /// Accepts an allocated memory bit. When allowDigitalIntput is true it also accepts any
        /// digital input address on the current project's CPU or extension modules.
        /// </summary>
        public static bool IsValidDigitalValueForPid(string value, bool allowDigitalIntput = true)
        {
            if (IsAddressPresentInMemoryBit(value))
            {
                return true;
            }

            // With digital inputs disallowed, a value that is not a memory bit fails here, before
            // any hardware lookup.
            if (!allowDigitalIntput)
                return false;

            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs.Any(digitalIntput => digitalIntput.Address == value))
                return true;

            // Module extension
            return SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.Any(extension => extension.DigitalInputs.Any(digitalOutput => digitalOutput.Address == value));
        }

        /// <summary>
        /// Accepts an allocated memory word, or a short within [filterValueMin, filterValueMax]
        /// inclusive; with 0..255, "255" passes and "256" fails. Constant words are not accepted
        /// here.
        /// </summary>
        public static bool IsValidFilterValue(string value, int filterValueMin, int filterValueMax)
        {
            if (IsAddressPresentInMemoryWords(value))
            {
                return true;
            }

            short counterValue;
            bool wordIsValid = short.TryParse(value, out counterValue);

            return wordIsValid && counterValue >= filterValueMin && !(counterValue > filterValueMax);
        }

        /// <summary>
        /// Checks only the shape of the text, not whether the address exists. The patterns are not
        /// anchored, so they match anywhere: "MW" followed by a digit, or "QW", a digit, any single
        /// character and a digit. "%MW3" and "%QW1.2" both match, and lowercase text does not.
        /// </summary>
        public static bool IsValidAnalogOutputSyntaxForPid(string output)
        {
            return Regex.Match(output, "MW([0-9])").Success ||
                   Regex.Match(output, "QW([0-9]).([0-9])").Success;
        }
        /// <summary>
        /// Existence counterpart of the syntax test: accepts an allocated memory word or an analog
        /// output address on the CPU, either cartridge or any extension, stopping at the first hit.
        /// </summary>
        public static bool IsValidAnalogOutputForPid(string output)
        {
            // Mw addressing
            if (IsAddressPresentInMemoryWords(output))
            {
                return true;
            }

            // Qw
            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogOutputs.Any(analogOutput => analogOutput.Address == output))
            {
                return true;
            }

            // Cartridge
            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null &&
                SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge1.AnalogOutputs.Any(analogOutput => analogOutput.Address == output))
            {
                return true;
            }

            if (SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null &&
                SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cartridge2.AnalogOutputs.Any(analogOutput => analogOutput.Address == output))
            {
                return true;
            }

            return SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions.Any(extension => extension.AnalogOutputs.Any(analogOutput => analogOutput.Address == output));
        }

        /// <summary>
        /// Accepts an allocated memory or constant word, or an unsigned 16-bit number within [min,
        /// max]. Negative text fails to parse as a ushort, so "-1" is rejected even when min is 0.
        /// </summary>
        public static bool IsValidWordValueForPid(string value, ushort min, ushort max)
        {
            if (IsAddressPresentInMemoryWords(value) || IsAddressPresentInConstantWords(value))
            {
                return true;
            }

            ushort counterValue;
            bool wordIsValid = ushort.TryParse(value, out counterValue);

            return wordIsValid && counterValue >= min && !(counterValue > max);
        }

        /// <summary>
        /// A memory word counts as present only if its address is listed and it is allocated. Under
        /// automatic allocation every listed word is allocated; under manual allocation only words
        /// whose index is below the forced count are. With a forced count of 50, index 49 is
        /// present and index 50 is not, and any other allocation mode gives false. Reads the
        /// context's current project, not a project passed to the caller.
        /// </summary>
        public static bool IsAddressPresentInMemoryWords(string address)
        {
            // FirstOrDefault takes the first word with this exact address; an address that matches
            // no word gives null and therefore false.
            MemoryWord wordAddress =
                _projectContext.CurrentProject.SoftwareConfiguration.MemoryWords.FirstOrDefault(word => word.Address == address);

            // Mw addressing
            if (wordAddress != null)
            {
                AllocationModeEnum mode =
                    _projectContext.CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation;
                int forcedCount =
                    _projectContext.CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount;

                return mode == AllocationModeEnum.AUTOMATIC_ALLOCATION ||
                       (mode == AllocationModeEnum.MANUAL_ALLOCATION && wordAddress.Index < forcedCount);
            }
            return false;
        }

        /// <summary>
        /// Same allocation rule as for memory words, applied to memory bits with their own
        /// allocation settings; used by the PID digital checks.
        /// </summary>
        public static bool IsAddressPresentInMemoryBit(string address)
        {
            MemoryBit bitAddress =
                _projectContext.CurrentProject.SoftwareConfiguration.MemoryBits.FirstOrDefault(bit => bit.Address == address);

            // Mx addressing
            if (bitAddress != null)
            {
                AllocationModeEnum mode =
                    _projectContext.CurrentProject.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation;
                int forcedCount =
                    _projectContext.CurrentProject.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount;

                return mode == AllocationModeEnum.AUTOMATIC_ALLOCATION ||
                       (mode == AllocationModeEnum.MANUAL_ALLOCATION && bitAddress.Index < forcedCount);
            }
            return false;
        }

        /// <summary>
        /// Constant-word counterpart of the memory-word check, using the constant-word allocation
        /// settings. It is private, so it is reached only through the PID checks in this class.
        /// </summary>
        private static bool IsAddressPresentInConstantWords(string address)
        {
            ConstantWord constantWord =
                _projectContext.CurrentProject.SoftwareConfiguration.ConstantWords.FirstOrDefault(word => word.Address == address);

            if (constantWord != null)
            {
                AllocationModeEnum mode =
                    _projectContext.CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation.Allocation;
                int forcedCount =
                    _projectContext.CurrentProject.SoftwareConfiguration.ConstantWordsMemoryAllocation.ForcedCount;

                return mode == AllocationModeEnum.AUTOMATIC_ALLOCATION ||
                       (mode == AllocationModeEnum.MANUAL_ALLOCATION && constantWord.Index < forcedCount);
            }
            return false;
        }

        /// <summary>
        /// Validates a day for a month numbered 1 to 12. Months 1, 3, 5, 7, 8, 10 and 12 allow 31
        /// days; months 4, 6, 9 and 11 allow 30; February allows 29 regardless of year. Month 0 or
        /// 13 returns false.
        /// </summary>
        public static bool IsValidDateCombination(int month, int day)
        {
            switch (month)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    return day > 0 && day < 32;
                case 4:
                case 6:
                case 9:
                case 11:
                    return day > 0 && day < 31;
                case 2:
                    // day < 30 lets February 29 through for every year.
                    return day > 0 && day < 30;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns a range message for a PID setpoint, or an empty string. A numeric setpoint is
        /// checked against the conversion bounds that parse when conversion is authorized, with a
        /// missing bound replaced by the short limit, or against 0..10000 when it is not. A
        /// non-numeric setpoint must be an allocated memory or constant word. Otherwise the
        /// PidMxKwOrConstError message quotes the conversion bounds or 0 and 10000.
        /// </summary>
        public static string GetSetPointErrorsFromPid(string setpoint, bool conversionAuthorized,
            string conversionMinValue, string conversionMaxValue)
        {
            // Test value format
            int setPointValue = 0;

            int conversionMinValueParsed = 0,
                conversionMaxValueParsed = 0;

            // A bound exists only when its text is non-empty and parses as an int; otherwise its
            // parsed value stays 0 and the checks below ignore it.
            bool conversionMinValueExist = !string.IsNullOrEmpty(conversionMinValue) &&
                                        int.TryParse(conversionMinValue, out conversionMinValueParsed);

            bool conversionMaxValueExist = !string.IsNullOrEmpty(conversionMaxValue) &&
                                        int.TryParse(conversionMaxValue, out conversionMaxValueParsed);

            // int rather than short is used, so values outside the short range still parse and can
            // be reported against the short limits below.
            bool setpointValueValid = !string.IsNullOrEmpty(setpoint) &&
                                        int.TryParse(setpoint, out setPointValue);

            if (setpointValueValid)
            {
                if (conversionAuthorized)
                {
                    // With bounds "100" and "500" and setpoint "50", the message shows 100 and
                    // 500. With only "100" present, the upper figure shown is 32767.
                    if (conversionMinValueExist && setPointValue < conversionMinValueParsed)
                    {
                        return string.Format(LocalizationResources.SetPointRangeError, conversionMinValueParsed,
                            conversionMaxValueExist ? conversionMaxValueParsed : (int) short.MaxValue);
                    }
                    if (conversionMaxValueExist && setPointValue > conversionMaxValueParsed)
                    {
                        return string.Format(LocalizationResources.SetPointRangeError,
                            conversionMinValueExist ? conversionMinValueParsed : (int) short.MinValue,
                            conversionMaxValueParsed);
                    }
                    // Without a min bound the short limits still apply: setpoint "-40000" parses
                    // as an int but lies below -32768 and is reported.
                    if (!conversionMinValueExist && setPointValue < short.MinValue)
                    {
                        return string.Format(LocalizationResources.SetPointRangeError, short.MinValue,
                            conversionMaxValueExist ? conversionMaxValueParsed : (int) short.MaxValue);
                    }
                    if (!conversionMaxValueExist && setPointValue > short.MaxValue)
                    {
                        return string.Format(LocalizationResources.SetPointRangeError,
                            conversionMinValueExist ? conversionMinValueParsed : (int) short.MinValue, short.MaxValue);
                    }
                }
                else
                {
                    // Without conversion, the setpoint must be between 0 and 10000 inclusive.
                    if (setPointValue > 10000 ||
                        setPointValue < 0)
                    {
                        return string.Format(LocalizationResources.SetPointRangeError,
                            0, 10000);
                    }
                }
            }
            else if (!(IsAddressPresentInMemoryWords(setpoint) || IsAddressPresentInConstantWords(setpoint)))
            {
                if (conversionAuthorized)
                {
                    // Both bounds are parsed again here. If either fails, the message falls back
                    // to 0 and 10000 even though conversion is authorized.
                    if (int.TryParse(conversionMinValue, out conversionMinValueParsed) &&
                        int.TryParse(conversionMaxValue, out conversionMaxValueParsed))
                    {
                        return string.Format(LocalizationResources.PidMxKwOrConstError, conversionMinValueParsed,
                            conversionMaxValueParsed);
                    }
                    else
                    {
                        return string.Format(LocalizationResources.PidMxKwOrConstError,
                            0, 10000);
                    }
                }
                else
                {
                    return string.Format(LocalizationResources.PidMxKwOrConstError,
                        0, 10000);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Validates a PID coefficient. When atEnabled is true, only an allocated memory word is
        /// accepted, and numbers are rejected with PidMWxError. When it is false, a number must lie
        /// in [min, max], and non-numeric text must be an allocated memory or constant word.
        /// </summary>
        public static string GetCoefficientsErrorsFromPid(string stringValue, int min, int max, bool atEnabled)
        {
            // Test value format
            int setPointValue;

            // The numeric branch runs only when atEnabled is false. When it is true, even a
            // numeric value falls to the next branch, so "5" is rejected.
            if (!atEnabled && !string.IsNullOrEmpty(stringValue) &&
                       int.TryParse(stringValue, out setPointValue))
            {
                if (setPointValue > max || setPointValue < min)
                {
                    return string.Format(LocalizationResources.PidMxKwOrConstError, min, max);
                }
            }

            else if (atEnabled)
            {
                // Constant words are not accepted in this mode, unlike on the path where atEnabled
                // is false.
                if (!IsAddressPresentInMemoryWords(stringValue))
                {
                    return LocalizationResources.PidMWxError;
                }
            }
            else if (!(IsAddressPresentInMemoryWords(stringValue) || IsAddressPresentInConstantWords(stringValue)))
            {
                return string.Format(LocalizationResources.PidMxKwOrConstError, min, max);
            }
            return string.Empty;
        }

        /// <summary>
        /// Validates the value given as samplingPeriod. A number must lie in [min, max] inclusive:
        /// with 10..1000, "5" fails and "10" passes. Non-numeric text must be an allocated memory
        /// word, or an allocated constant word when allowConstants is true. The same
        /// PidMxKwOrConstError message quoting min and max covers both failures.
        /// </summary>
        public static string GetMwxKwOrConstErrorsFromPid(string samplingPeriod, int min, int max, bool allowConstants = true)
        {
            // Test value format
            int samplingPeriodValue;

            // Null or empty text skips the numeric branch and is then judged as a word address,
            // which it cannot match, so it gets the error message.
            if (!string.IsNullOrEmpty(samplingPeriod) &&
                int.TryParse(samplingPeriod, out samplingPeriodValue))
            {
                if (samplingPeriodValue > max || samplingPeriodValue < min)
                {
                    return string.Format(LocalizationResources.PidMxKwOrConstError, min, max);
                }
            }
            else if (!(IsAddressPresentInMemoryWords(samplingPeriod)
                || (IsAddressPresentInConstantWords(samplingPeriod) && allowConstants)))
            {
                return string.Format(LocalizationResources.PidMxKwOrConstError, min, max);
            }
            return string.Empty;
        }

        /// <summary>
        /// True when any non-null, non-empty entry equals outputToCheck by ordinal, case-sensitive
        /// comparison, so "%Q0.1" and "%q0.1" differ. The sequence must not be null, and if it
        /// contains outputToCheck itself the result is true.
        /// </summary>
        public static bool IsOutputShared(string outputToCheck, IEnumerable<string> otherOutput)
        {
            return otherOutput.Any(output => !string.IsNullOrEmpty(output) && output.Equals(outputToCheck));
        }
    }
}
