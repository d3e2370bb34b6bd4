/*
 * Records which PLC objects are referenced and by what, by adding or removing usage strings on
 * them, and checks usage lists against allowed sets. The digital input and output methods attach
 * localized feature labels to the object itself. The schedule block, drum, PID and fast counter
 * methods resolve each referenced address through PlcObjects.GetPlcObject and add or remove the
 * referencing block's Address on the object found, with one bool choosing add or remove. The
 * lookup uses the block's current fields, so a remove call must see the same configuration as the
 * matching add to undo it. UsageContainsOnly and GetInvalidUsage apply one shared acceptance test
 * to such lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public class IoUsageHelper
    {

        #region public methods

        /// <summary>
        /// Adds one localized label for each active feature: filtering of 3 or 12 ms, a
        /// deactivation event other than None, latching, and run/stop. It only adds, so labels of
        /// features that are now turned off are not cleared here; a null input is ignored.
        /// </summary>
        public static void UpdateDiscretInputUsages(DiscretInput digitalInput)
        {
            if(digitalInput == null)
            {
                return;
            }

            // Other filtering values add no filtering label, including the 0 ms that
            // UpdateFastCounterUsages forces.
            if(digitalInput.Filtering == Filterings.Filter_3_ms || digitalInput.Filtering == Filterings.Filter_12_ms)
            {
                digitalInput.AddUsage(Common.CommonResources.LocalizationResources.FilteringUsage);
            }

            if(digitalInput.Deactivation != TriggerEventTypeEnum.None)
            {
                digitalInput.AddUsage(Common.CommonResources.LocalizationResources.EventUsage);
            }

            if(digitalInput.Latched)
            {
                digitalInput.AddUsage(Common.CommonResources.LocalizationResources.LatchedUsage);
            }

            if(digitalInput.RunStop)
            {
                digitalInput.AddUsage(Common.CommonResources.LocalizationResources.RunStopUsage);
            }
        }

        /// <summary>
        /// Gives an output whose Status flag is set the alarm label. Like the input method, it
        /// never removes a label, and a null output is ignored.
        /// </summary>
        public static void UpdateDiscretOutputUsages(DiscretOutput digitalOutput)
        {
            if(digitalOutput == null)
            {
                return;
            }

            if(digitalOutput.Status)
            {
                digitalOutput.AddUsage(Common.CommonResources.LocalizationResources.AlarmUsage);
            }
        }

        /// <summary>
        /// Ties a configured schedule block to its output bit. The block gets the
        /// auto-configuration label and the object at OutputBit gets the block's Address; both are
        /// removed instead when addUsage is false.
        /// </summary>
        public static void UpdateScheduleBlockUsages(ScheduleBlock scheduleBlock, PlcObjects objectsHelper, bool addUsage)
        {
            // An unconfigured block returns here in both directions, so a block must still be
            // marked Configured when it is removed for its usages to be taken off.
            if(scheduleBlock == null || objectsHelper == null || !scheduleBlock.Configured)
            {
                return;
            }

            if(scheduleBlock.Configured)
            {
                if(addUsage)
                {
                    scheduleBlock.AddUsage(Common.CommonResources.LocalizationResources.AutoConfigurationUsage);
                }
                else
                {
                    scheduleBlock.RemoveUsage(Common.CommonResources.LocalizationResources.AutoConfigurationUsage);
                }
            }

            // If OutputBit doesn't resolve to an object, only the block's own label changes.
            var outputBit = objectsHelper.GetPlcObject(scheduleBlock.OutputBit, false, true);
            if(outputBit != null)
            {
                if(addUsage)
                {
                    outputBit.AddUsage(scheduleBlock.Address);
                }
                else
                {
                    outputBit.RemoveUsage(scheduleBlock.Address);
                }
            }
        }

        /// <summary>
        /// Adds or removes the drum's Address on the object named by each bit's Outputs. Bits whose
        /// address doesn't resolve are skipped, and an empty Bits list changes nothing.
        /// </summary>
        public static void UpdateDrumUsages(Drum drum, PlcObjects objectsHelper, bool addUsage)
        {
            if(drum == null || objectsHelper == null)
            {
                return;
            }

            foreach(var bitForDrum in drum.Bits)
            {
                var outputBit = objectsHelper.GetPlcObject(bitForDrum.Outputs, false, true);
                if(outputBit != null)
                {
                    if(addUsage)
                    {
                        outputBit.AddUsage(drum.Address);
                    }
                    else
                    {
                        outputBit.RemoveUsage(drum.Address);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every PID field that holds an address, depending on which features the PID
        /// enables, then adds or removes the PID's Address on each object found.
        /// </summary>
        public static void UpdatePidUsages(Pid pid, PlcObjects objectsHelper, bool addUsage)
        {
            if(pid == null || objectsHelper == null)
            {
                return;
            }

            // Only values beginning with % are collected and the others are skipped. For example,
            // a StandardTimeCycle PID with WordAddress %MW10, Measurement %IW0, Setpoint 50 and
            // its other fields empty yields [%MW10, %IW0], because 50 has no %.
            var usageCandidateAddresses = new List<string>();

            // An ObserverOnly PID collects nothing, so the loop below neither adds nor removes
            // anything for it.
            if (pid.Type != PidTypeEnum.ObserverOnly)
            {
                // WordAddress counts only for the StandardTimeCycle type.
                if(pid.Type == PidTypeEnum.StandardTimeCycle && !string.IsNullOrEmpty(pid.WordAddress) && pid.WordAddress.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.WordAddress);
                }

                if(pid.PidStatesEnabled && !string.IsNullOrEmpty(pid.PidStates) && pid.PidStates.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.PidStates);
                }

                if (!string.IsNullOrEmpty(pid.Measurement) && pid.Measurement.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.Measurement);
                }

                // Both conversion bounds depend on ConversionAuthorized, just as the four alarm
                // fields below depend on AlarmsActivated.
                if(pid.ConversionAuthorized && !string.IsNullOrEmpty(pid.ConversionMinValue) && pid.ConversionMinValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.ConversionMinValue);
                }

                if(pid.ConversionAuthorized && !string.IsNullOrEmpty(pid.ConversionMaxValue) && pid.ConversionMaxValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.ConversionMaxValue);
                }

                if(pid.FilterAuthorized && !string.IsNullOrEmpty(pid.FilterValue) && pid.FilterValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.FilterValue);
                }

                if (pid.AlarmsActivated && !string.IsNullOrEmpty(pid.AlarmLowValue) && pid.AlarmLowValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.AlarmLowValue);
                }

                if (pid.AlarmsActivated && !string.IsNullOrEmpty(pid.AlarmLowOutput) && pid.AlarmLowOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.AlarmLowOutput);
                }

                if (pid.AlarmsActivated && !string.IsNullOrEmpty(pid.AlarmHighValue) && pid.AlarmHighValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.AlarmHighValue);
                }

                if (pid.AlarmsActivated && !string.IsNullOrEmpty(pid.AlarmHighOutput) && pid.AlarmHighOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.AlarmHighOutput);
                }

                if (!string.IsNullOrEmpty(pid.Setpoint) && pid.Setpoint.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.Setpoint);
                }

                if (!string.IsNullOrEmpty(pid.ProportionalCoefficient) && pid.ProportionalCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.ProportionalCoefficient);
                }

                if (!string.IsNullOrEmpty(pid.IntegralActionCoefficient) && pid.IntegralActionCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.IntegralActionCoefficient);
                }

                if(pid.CorrectorType == PidCorrectorTypeEnum.DerivativeAction && !string.IsNullOrEmpty(pid.DerivativeActionCoefficient) && pid.DerivativeActionCoefficient.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.DerivativeActionCoefficient);
                }

                if (!string.IsNullOrEmpty(pid.SamplingPeriod) && pid.SamplingPeriod.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.SamplingPeriod);
                }

                if(pid.AtModeAuthorized && !string.IsNullOrEmpty(pid.CorrectorDynamicWord) && pid.CorrectorDynamicWord.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.CorrectorDynamicWord);
                }

                if(pid.AtModeAuthorized && !string.IsNullOrEmpty(pid.Trigger) && pid.Trigger.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.Trigger);
                }

                if(pid.AtModeAuthorized && !string.IsNullOrEmpty(pid.MeasureRangeMaxValue) && pid.MeasureRangeMaxValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.MeasureRangeMaxValue);
                }

                if (pid.AtModeAuthorized && !string.IsNullOrEmpty(pid.MeasureRangeMinValue) && pid.MeasureRangeMinValue.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.MeasureRangeMinValue);
                }

                if(pid.ActionType == PidActionTypeEnum.ManagementByBit && !string.IsNullOrEmpty(pid.ActionBit) && pid.ActionBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.ActionBit);
                }

                // The limits bit counts only under ManagementByBit, while MinLimit and MaxLimit
                // count under any mode other than Deactivated. The manual-mode bit and output
                // below follow the same split.
                if(pid.LimitsModeType == PidGenericTypeEnum.ManagementByBit && !string.IsNullOrEmpty(pid.LimitsBit) && pid.LimitsBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.LimitsBit);
                }

                if(pid.LimitsModeType != PidGenericTypeEnum.Deactivated && !string.IsNullOrEmpty(pid.MinLimit) && pid.MinLimit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.MinLimit);
                }

                if (pid.LimitsModeType != PidGenericTypeEnum.Deactivated && !string.IsNullOrEmpty(pid.MaxLimit) && pid.MaxLimit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.MaxLimit);
                }

                if(pid.ManualModeType == PidGenericTypeEnum.ManagementByBit && !string.IsNullOrEmpty(pid.ManualModeBit) && pid.ManualModeBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.ManualModeBit);
                }

                if (pid.ManualModeType != PidGenericTypeEnum.Deactivated && !string.IsNullOrEmpty(pid.ManualModeOutput) && pid.ManualModeOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.ManualModeOutput);
                }

                if (!string.IsNullOrEmpty(pid.AnalogOutput) && pid.AnalogOutput.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.AnalogOutput);
                }

                if (pid.PwmOutputEnabled && !string.IsNullOrEmpty(pid.PwmPeriod) && pid.PwmPeriod.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.PwmPeriod);
                }

                if (pid.PwmOutputEnabled && !string.IsNullOrEmpty(pid.PwmOutputBit) && pid.PwmOutputBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                {
                    usageCandidateAddresses.Add(pid.PwmOutputBit);
                }
            }

            // The list isn't deduplicated. An address named in two fields is passed twice, so
            // AddUsage or RemoveUsage receives the PID's Address twice for that object.
            foreach (var usageCandidateAddress in usageCandidateAddresses)
            {
                var plcObject = objectsHelper.GetPlcObject(usageCandidateAddress, false, true);
                if (plcObject != null)
                {
                    if (addUsage)
                    {
                        plcObject.AddUsage(pid.Address);
                    }
                    else
                    {
                        plcObject.RemoveUsage(pid.Address);
                    }
                }
            }
        }

        /// <summary>
        /// Binds a fast counter to its input, which must resolve to a DiscretInput; an object of
        /// any other type, or no object, leaves everything unchanged.
        /// </summary>
        public static void UpdateFastCounterUsages(FastCounter fastCounter, PlcObjects objectsHelper, bool addUsage)
        {
            if (fastCounter == null || objectsHelper == null)
            {
                return;
            }

            var input = objectsHelper.GetPlcObject(fastCounter.Input, false, true) as DiscretInput;
            if (input != null)
            {
                if (addUsage)
                {
                    // Removing first means that an add call for a counter that is no longer
                    // configured drops the earlier usage instead of keeping it.
                    input.RemoveUsage(fastCounter.Address);

                    if (fastCounter.IsConfigured)
                    {
                        input.AddUsage(fastCounter.Address);

                        // A counted input is forced to 0 ms filtering and loses its filtering
                        // label, undoing what UpdateDiscretInputUsages adds for 3 or 12 ms. The
                        // check matches any usage that contains the label text, not only an exact
                        // match.
                        input.Filtering = Filterings.Filter_0_ms;
                        if(input.Usages.Any(u => u.Contains(Common.CommonResources.LocalizationResources.FilteringUsage)))
                        {
                            input.RemoveUsage(Common.CommonResources.LocalizationResources.FilteringUsage);
                        }
                    }
                }
                else
                {
                    input.RemoveUsage(fastCounter.Address);
                }
            }
        }

        public static void UpdateDataLoggingBlockUsages(DataLoggingBlock dataLoggingBlock, PlcObjects objectsHelper, bool addUsage)
        {
        }

        /// <summary>
        /// Returns true when usagesToTest is null or when every usage passes at least one rule: it
        /// is listed in allowedUsages, its operand type is in allowedObjectTypes, it starts with
        /// PID when allowPid is set, or it starts with %SCH when allowScheduleBlocks is set. An
        /// empty list returns true. For example, [%SCH0, PID2] with only allowScheduleBlocks set
        /// fails on PID2. The prefix checks are case-sensitive.
        /// </summary>
        public static bool UsageContainsOnly(IEnumerable<string> usagesToTest, IEnumerable<string> allowedUsages = null, IEnumerable<SimpleOperandType> allowedObjectTypes = null, bool allowPid = false, bool allowScheduleBlocks = false)
        {
            return usagesToTest == null || usagesToTest.All(usage =>
            (allowedUsages != null && allowedUsages.Contains(usage)) ||
            (allowedObjectTypes != null && allowedObjectTypes.Contains(usage.ItsOperandType())) ||
            (allowPid && usage.StartsWith("PID")) ||
            (allowScheduleBlocks && usage.StartsWith("%SCH")));
        }

        /// <summary>
        /// Returns the first usage that fails the same rules as UsageContainsOnly, or null when
        /// none fails; null entries are skipped. Keep the two predicates identical so that the
        /// reported usage matches a false result.
        /// </summary>
        public static string GetInvalidUsage(IEnumerable<string> usagesToTest, IEnumerable<string> allowedUsages = null, IEnumerable<SimpleOperandType> allowedObjectTypes = null, bool allowPid = false, bool allowScheduleBlocks = false)
        {
            return usagesToTest.FirstOrDefault(usage =>
            usage != null && !((allowedUsages != null && allowedUsages.Contains(usage)) ||
            (allowedObjectTypes != null && allowedObjectTypes.Contains(usage.ItsOperandType())) ||
            (allowPid && usage.StartsWith("PID")) ||
            (allowScheduleBlocks && usage.StartsWith("%SCH"))));
        }
        #endregion
    }
}
