/*
 * Reads settings from the nodes of a Twido project's XML and writes them into the software and
 * hardware configuration held by a ProjectDescriptor: schedule block start and end dates and
 * weekdays, motion task tables, PID controllers and frequency generator channels. Each entry point
 * checks that the node exists and that its index falls inside the matching list before changing
 * anything. Motion task tables and pulse train channels are updated in place, while a PID is
 * rebuilt as a new object and then stored over the list entry. PID parsing runs through a fixed
 * sequence of section parsers that share one Pid object, and later sections read flags that
 * earlier ones set. The static _report list gathers user warnings and the static _fromUpload flag
 * changes how some PID values are read.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// TwidoProjectHelper helper class
    /// </summary>
    public partial class TwidoProjectHelper
    {
        #region Methods

        #region Parse Schedule Block

        /// <summary>
        /// Parse start date for ScheduleBlock
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="scheduleBlock">The ScheduleBlock object</param>
        private static void ParseStartDateForScheduleBlock(XmlNode node, ScheduleBlock scheduleBlock)
        {
            // Each date field is optional and is applied on its own, so a missing or unusable
            // element leaves that part of StartDate as it was. Month is applied before day, so the
            // day is checked against the month just set.
            if (node["SchStartMonth"] != null)
            {
                int month;
                // The text is parsed as decimal and then re-read by formatting it as hex and
                // parsing that as decimal, so its hex digits become the value: "18" gives 18,
                // formatted "12", giving month 12. If the hex form has letters, for example 26
                // formatted "1A", or the text is negative, the second parse fails and the month is
                // skipped.
                if (int.TryParse(node["SchStartMonth"].InnerText, out month) && int.TryParse(month.ToString("X"), out month))
                {
                    // check value is coherent with current day value
                    if (MappingValidationHelper.IsValidDateCombination(month, scheduleBlock.StartDate.Day))
                    {
                        // Shifting by the difference moves StartDate to the target month in the
                        // same year without rebuilding the DateTime; with the current month 3 and
                        // a parsed month of 12 it adds 9 months.
                        scheduleBlock.StartDate = scheduleBlock.StartDate.AddMonths(month - scheduleBlock.StartDate.Month);
                    }
                }
            }

            if (node["SchStartDay"] != null)
            {
                int day;
                if (int.TryParse(node["SchStartDay"].InnerText, out day) && int.TryParse(day.ToString("X"), out day))
                {
                    // check value is coherent with current month
                    if (MappingValidationHelper.IsValidDateCombination(scheduleBlock.StartDate.Month, day))
                    {
                        // The difference in days moves the date to the target day within the same
                        // month, such as day 20 to day 5 by adding -15.
                        scheduleBlock.StartDate = scheduleBlock.StartDate.AddDays(day - scheduleBlock.StartDate.Day);
                    }
                }
            }

            if (node["SchStartTimeHr"] != null)
            {
                int hour;
                // The same hex re-read applies, and the result must then lie in 0 to 23; because
                // the shift is the difference in hours, the date stays on the same day.
                if (int.TryParse(node["SchStartTimeHr"].InnerText, out hour) &&
                    int.TryParse(hour.ToString("X"), out hour) && hour >= 0 && hour < 24)
                {
                    scheduleBlock.StartDate = scheduleBlock.StartDate.AddHours(hour - scheduleBlock.StartDate.Hour);
                }
            }

            if (node["SchStartTimeMn"] != null)
            {
                int mins;
                // Minutes use the same hex re-read and must lie in 0 to 59 before the shift by the
                // difference in minutes.
                if (int.TryParse(node["SchStartTimeMn"].InnerText, out mins) &&
                    int.TryParse(mins.ToString("X"), out mins) && mins >= 0 && mins < 60)
                {
                    scheduleBlock.StartDate = scheduleBlock.StartDate.AddMinutes(mins - scheduleBlock.StartDate.Minute);
                }
            }
        }

        /// <summary>
        /// Parse end date for ScheduleBlock
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="scheduleBlock">The ScheduleBlock object</param>
        private static void ParseEndDateForScheduleBlock(XmlNode node, ScheduleBlock scheduleBlock)
        {
            // Mirrors the start date parsing for EndDate: each element is optional, month comes
            // before day, and a value that fails parsing, the hex re-read or the range check
            // leaves that part of EndDate unchanged.
            if (node["SchEndMonth"] != null)
            {
                int month;
                // As for the start month, "11" parses to 11, is formatted as "B" and then fails
                // the decimal parse, so the month is left as it was, while "16" gives "10" and
                // month 10.
                if (int.TryParse(node["SchEndMonth"].InnerText, out month) && int.TryParse(month.ToString("X"), out month))
                {
                    // check value is coherent with current day value
                    if (MappingValidationHelper.IsValidDateCombination(month, scheduleBlock.EndDate.Day))
                    {
                        scheduleBlock.EndDate = scheduleBlock.EndDate.AddMonths(month - scheduleBlock.EndDate.Month);
                    }
                }
            }

            if (node["SchEndDay"] != null)
            {
                int day;
                if (int.TryParse(node["SchEndDay"].InnerText, out day) && int.TryParse(day.ToString("X"), out day))
                {
                    // check value is coherent with current month
                    if (MappingValidationHelper.IsValidDateCombination(scheduleBlock.EndDate.Month, day))
                    {
                        // The day is checked against the end month that may just have been changed
                        // above, then reached by adding the difference in days.
                        scheduleBlock.EndDate = scheduleBlock.EndDate.AddDays(day - scheduleBlock.EndDate.Day);
                    }
                }
            }

            if (node["SchEndTimeHr"] != null)
            {
                int hour;
                // Hours outside 0 to 23 after the hex re-read are ignored, leaving EndDate.Hour as
                // it was.
                if (int.TryParse(node["SchEndTimeHr"].InnerText, out hour) &&
                    int.TryParse(hour.ToString("X"), out hour) && hour >= 0 && hour < 24)
                {
                    scheduleBlock.EndDate = scheduleBlock.EndDate.AddHours(hour - scheduleBlock.EndDate.Hour);
                }
            }

            if (node["SchEndTimeMn"] != null)
            {
                int mins;
                if (int.TryParse(node["SchEndTimeMn"].InnerText, out mins) &&
                    int.TryParse(mins.ToString("X"), out mins) && mins >= 0 && mins < 60)
                {
                    scheduleBlock.EndDate = scheduleBlock.EndDate.AddMinutes(mins - scheduleBlock.EndDate.Minute);
                }
            }
        }

        /// <summary>
        /// Parse days activation for SchedukleBlock
        /// </summary>
        /// <param name="scheduleBlock">The ScheduleBlock object</param>
        /// <param name="days">The days for activation</param>
        private static void ParseDaysActivationForSchedukleBlock(ScheduleBlock scheduleBlock, int days)
        {
            // Reads the low seven bits of days, bit 0 for Monday through bit 6 for Sunday; for
            // days = 65 (bits 0 and 6) only Monday and Sunday become true. All seven flags are
            // overwritten, and bits above 6 are ignored.
            for (int day = 0; day < 7; day++)
            {
                // Shifts the wanted bit down to position 0 and masks it, so result is 0 or 1.
                int result = (days >> day) & 0x1;

                switch (day)
                {
                    case 0:
                        scheduleBlock.Monday = result != 0 ? true : false;
                        break;
                    case 1:
                        scheduleBlock.Tuesday = result != 0 ? true : false;
                        break;
                    case 2:
                        scheduleBlock.Wednesday = result != 0 ? true : false;
                        break;
                    case 3:
                        scheduleBlock.Thursday = result != 0 ? true : false;
                        break;
                    case 4:
                        scheduleBlock.Friday = result != 0 ? true : false;
                        break;
                    case 5:
                        scheduleBlock.Saturday = result != 0 ? true : false;
                        break;
                    case 6:
                        scheduleBlock.Sunday = result != 0 ? true : false;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Parse MotionTaskTable objects
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="projectDescriptor">The ProjectDescriptor object</param>
        private static void ParseMotionTaskTable(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // A missing node or index element ends parsing with no change to the project.
            if (node == null || node["MotionTaskTableIndex"] == null)
            {
                return;
            }

            int motionTaskTableIndex;
            int motionTaskTableLineNumber;

            // The update is skipped if either number does not parse, the line number element is
            // missing, the index is outside the existing MotionTaskTables list or the line number
            // is 0; only the value 0 is rejected for the line number.
            if (!int.TryParse(node["MotionTaskTableIndex"].InnerText, out motionTaskTableIndex) ||
                node["MotionTaskTableLineNumber"] == null ||
                !int.TryParse(node["MotionTaskTableLineNumber"].InnerText, out motionTaskTableLineNumber) ||
                motionTaskTableIndex < 0 ||
                motionTaskTableIndex >= projectDescriptor.SoftwareConfiguration.MotionTaskTables.Count ||
                motionTaskTableLineNumber == 0)
            {
                return;
            }

            // The table already in the list is updated in place, so fields whose elements are
            // absent keep their earlier values.
            MotionTaskTable mtt = projectDescriptor.SoftwareConfiguration.MotionTaskTables[motionTaskTableIndex];

            if (node["MotionTaskTableProbeEventFirst"] != null)
            {
                mtt.FirstPosition = node["MotionTaskTableProbeEventFirst"].InnerText;
            }
            if (node["MotionTaskTableProbeEventLast"] != null)
            {
                mtt.LastPosition = node["MotionTaskTableProbeEventLast"].InnerText;
            }
            if (node["MotionTaskTableProbeEventWindowOnly"] != null)
            {
                // Only the exact text "1" turns window-only probing on; any other text, such as
                // "true", turns it off.
                mtt.ProbeEventWindowOnly = node["MotionTaskTableProbeEventWindowOnly"].InnerText == "1";
            }
            // Marked as configured once the index and line number checks pass, whether or not any
            // probe element was present.
            mtt.IsConfigured = true;
        }

        /// <summary>
        /// Parse PID objects
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="projectDescriptor">The ProjectDescriptor object</param>
        private static void ParsePid(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // The PID is only parsed when the node has an index that parses and falls inside the
            // existing Pids list.
            if (node == null || node["PIDIndex"] == null)
            {
                return;
            }

            int pidIndex;
            if (!int.TryParse(node["PIDIndex"].InnerText, out pidIndex) || pidIndex < 0 || pidIndex >= projectDescriptor.SoftwareConfiguration.Pids.Count)
            {
                return;
            }

            // A fresh Pid keeps only the address and index of the existing entry; every other
            // setting comes from this node or from the defaults of Pid, so earlier values of the
            // entry are not carried over.
            var pid = new Pid()
            {
                Address = projectDescriptor.SoftwareConfiguration.Pids[pidIndex].Address,
                Index = pidIndex
            };

            // Order matters: the general section sets Type, which the AT section tests, and the
            // general section sets the measure range before the AT section may replace it.
            var generalResult = ParseGeneralPropertiesForPid(node, pid);
            // The parser call sits on the left of &&, so each section is parsed even after an
            // earlier section returned false; generalResult only becomes false if some section
            // returned false.
            generalResult = ParseInputPropertiesForPid(node, pid) && generalResult;
            generalResult = ParseAtPropertiesForPid(node, pid) && generalResult;
            generalResult = ParsePidPropertiesForPid(node, pid) && generalResult;
            generalResult = ParseActionPropertiesForPid(node, pid) && generalResult;
            generalResult = ParseLimitsPropertiesForPid(node, pid) && generalResult;
            generalResult = ParseManualModePropertiesForPid(node, pid) && generalResult;
            generalResult = ParsePwmOutputPropertiesForPid(node, pid) && generalResult;

            // A numerical output starting with "%QW" has its rack index removed by
            // TopologicalAdressingHelper; any other text is stored as written.
            if (node["NumericalOutput"] != null)
            {
                var value = node["NumericalOutput"].InnerText;
                if (value.StartsWith("%QW", StringComparison.Ordinal))
                    {
                        value = TopologicalAdressingHelper.RemoveRackIndex(value);
                    }
                pid.AnalogOutput = value;
            }

            // Replaces the list entry with the new object.
            projectDescriptor.SoftwareConfiguration.Pids[pidIndex] = pid;
        }

        /// <summary>
        /// Parse general properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParseGeneralPropertiesForPid(XmlNode node, Pid pid)
        {
            // "PID" and "PI" both give a plain Pid type and differ only in corrector type; the two
            // auto-tuning modes and any other text also add a warning to the shared _report list,
            // formatted with the PID address.
            if (node["OperationMode"] != null)
            {
                switch (node["OperationMode"].InnerText)
                {
                    case "PID":
                        pid.Type = PidTypeEnum.Pid;
                        pid.CorrectorType = PidCorrectorTypeEnum.Pid;
                        break;
                    case "PI":
                        pid.Type = PidTypeEnum.Pid;
                        pid.CorrectorType = PidCorrectorTypeEnum.PI;
                        break;
                    case "ATPID":
                        pid.Type = PidTypeEnum.AutoTuningPid;
                        _report.Add(new ReportMessage(
                            DeviceMessageLevel.Warning,
                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.PIDatWarning,
                                pid.Address), true));
                        break;
                    case "AT":
                        pid.Type = PidTypeEnum.AutoTuning;
                        _report.Add(new ReportMessage(
                            DeviceMessageLevel.Warning,
                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.PIDatWarning,
                                pid.Address), true));
                        break;
                    default:
                        // Any operation mode text other than the four known names is kept as the
                        // address of a word that sets the mode.
                        pid.Type = PidTypeEnum.OperationModeWord;
                        pid.WordAddress = node["OperationMode"].InnerText;
                        _report.Add(new ReportMessage(
                            DeviceMessageLevel.Warning,
                            string.Format(CultureInfo.CurrentCulture, LocalizationResources.PIDatWarning,
                                pid.Address), true));
                        break;
                }
            }

            // The text "NOT_CONFIG" marks the state word as unused, leaving PidStatesEnabled and
            // PidStates with their defaults.
            if (node["PidStateWord"] != null && node["PidStateWord"].InnerText != "NOT_CONFIG")
            {
                pid.PidStatesEnabled = true;
                pid.PidStates = node["PidStateWord"].InnerText;
            }

            if (node["ProcessVariableRangeMin"] != null)
            {
                int v;
                // Only text that parses as the integer 0 disables the measure range; any other
                // text, such as "100" or a non-integer like "%MW10", enables it and is stored
                // unchanged.
                if (int.TryParse(node["ProcessVariableRangeMin"].InnerText, out v) && v == 0)
                {
                    pid.MeasureRangeAuthorized = false;
                }
                else
                {
                    pid.MeasureRangeAuthorized = true;
                    pid.MeasureRangeMinValue = node["ProcessVariableRangeMin"].InnerText;
                }
            }

            if (node["ProcessVariableRangeMax"] != null)
            {
                // The maximum is stored only when the range is enabled, which relies on the
                // minimum having been handled first, or on the Pid default if the minimum element
                // is missing.
                if (pid.MeasureRangeAuthorized)
                {
                    pid.MeasureRangeMaxValue = node["ProcessVariableRangeMax"].InnerText;
                }
            }

            if (node["FilterTime"] != null)
            {
                int v;
                // Same rule as the range minimum: an integer 0 turns the filter off, and any other
                // text turns it on and is kept as the filter value.
                if (int.TryParse(node["FilterTime"].InnerText, out v) && v == 0)
                {
                    pid.FilterAuthorized = false;
                }
                else
                {
                    pid.FilterAuthorized = true;
                    pid.FilterValue = node["FilterTime"].InnerText;
                }
            }

            // This section has no required element, so it reports success in every case.
            return true;
        }

        /// <summary>
        /// Parse input properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParseInputPropertiesForPid(XmlNode node, Pid pid)
        {
            if (node["ProcessVariable"] != null)
            {
                var value = node["ProcessVariable"].InnerText;
                // A measurement starting with "%IW" has its rack index removed; other text is
                // stored unchanged.
                if (value.StartsWith("%IW", StringComparison.Ordinal))
                    {
                        value = TopologicalAdressingHelper.RemoveRackIndex(value);
                    }
                pid.Measurement = value;
            }

            var conversion = false;
            if (node["ConversionEnable"] != null)
            {
                // bool.TryParse accepts only "true" or "false" in any letter case, so text such as
                // "1" leaves conversion false.
                bool.TryParse(node["ConversionEnable"].InnerText, out conversion);
            }

            if (conversion)
            {
                // Conversion is enabled only when both bounds are present; with only one of them
                // the conversion settings stay at their defaults.
                if (node["MinConversion"] != null && node["MaxConversion"] != null)
                {
                    pid.ConversionAuthorized = true;
                    pid.ConversionMinValue = node["MinConversion"].InnerText;
                    pid.ConversionMaxValue = node["MaxConversion"].InnerText;
                }
            }

            var alarmsEnable = false;
            if (node["AlarmsEnable"] != null)
            {
                bool.TryParse(node["AlarmsEnable"].InnerText, out alarmsEnable);
            }

            // With alarms disabled, the thresholds and alarm outputs below are not read, and the
            // section still reports success.
            if (!alarmsEnable)
            {
                return true;
            }

            // Thresholds are enabled only as a pair, while each alarm output below is read on its
            // own even if the thresholds are missing.
            if (node["LowAlarm"] != null && node["HighAlarm"] != null)
            {
                pid.AlarmsActivated = true;
                pid.AlarmLowValue = node["LowAlarm"].InnerText;
                pid.AlarmHighValue = node["HighAlarm"].InnerText;
            }

            if (node["LowAlarmOutput"] != null)
            {
                // Unlike the other addresses here, alarm outputs always go through
                // RemoveRackIndex, whatever their prefix.
                var value = TopologicalAdressingHelper.RemoveRackIndex(node["LowAlarmOutput"].InnerText);
                pid.AlarmLowOutput = value;
            }

            if (node["HighAlarmOutput"] != null)
            {
                var value = TopologicalAdressingHelper.RemoveRackIndex(node["HighAlarmOutput"].InnerText);
                pid.AlarmHighOutput = value;
            }

            return true;
        }

        /// <summary>
        /// Parse AT properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParseAtPropertiesForPid(XmlNode node, Pid pid)
        {
            var atEnable = false;
            // AtModeAuthorized changes only when the element holds a valid boolean; otherwise it
            // keeps the default of the new Pid.
            if (node["ATenable"] != null && bool.TryParse(node["ATenable"].InnerText, out atEnable))
            {
                pid.AtModeAuthorized = atEnable;
            }

            // This relies on ParseGeneralPropertiesForPid having set Type: for the plain PID and
            // PI modes, or when auto-tuning is not allowed, no AT setting is read.
            if (pid.Type == PidTypeEnum.Pid || !pid.AtModeAuthorized)
            {
                return true;
            }

            int v;
            if (node["ATCorrectorDynamic"] != null && node["ATCorrectorDynamic"]["Flag"] != null &&
                int.TryParse(node["ATCorrectorDynamic"]["Flag"].InnerText, out v))
            {
                // Flag values 1, 3, 4 and 5 select a corrector dynamic; any other number, such as
                // 2, leaves CorrectorDynamic unchanged.
                switch (v)
                {
                    case 1:
                        pid.CorrectorDynamic = PidCorrectorDynamicEnum.Slow;
                        break;
                    case 3:
                        pid.CorrectorDynamic = PidCorrectorDynamicEnum.Adapt;
                        break;
                    case 4:
                        pid.CorrectorDynamic = PidCorrectorDynamicEnum.Medium;
                        break;
                    case 5:
                        pid.CorrectorDynamic = PidCorrectorDynamicEnum.Fast;
                        break;
                }
            }

            if (node["ATCorrectorDynamic"] != null && node["ATCorrectorDynamic"]["Val"] != null)
            {
                pid.CorrectorDynamicWord = node["ATCorrectorDynamic"]["Val"].InnerText;
            }

            // Outside an upload, the AT setpoint replaces the measure range set by the general
            // section, with "1" as minimum and the setpoint text as maximum.
            if (!_fromUpload && node["ATsetpoint"] != null)
            {
                pid.MeasureRangeAuthorized = true;
                pid.MeasureRangeMinValue = "1";
                pid.MeasureRangeMaxValue = node["ATsetpoint"].InnerText;
            }

            // The trigger is taken from the Val child of ATTrigger; if Val is missing, Trigger is
            // left unset.
            if (node["ATTrigger"] != null)
            {
                if (node["ATTrigger"] != null && node["ATTrigger"]["Val"] != null)
                {
                    pid.Trigger = node["ATTrigger"]["Val"].InnerText;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Parse PID properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParsePidPropertiesForPid(XmlNode node, Pid pid)
        {
            // The setpoint is stored before the required coefficient check, so it is kept even
            // when this section returns false.
            if (node["SetPoint"] != null)
            {
                pid.Setpoint = node["SetPoint"].InnerText;
            }

            // Kp, Ti and Td are all required; if any is missing, no coefficient is set and the
            // section returns false.
            if (node["Kp"] == null || node["Ti"] == null || node["Td"] == null)
            {
                return false;
            }

            int kp;
            string proportionalCoefficient;
            // During an upload the Kp text is stored as read; otherwise an integer Kp is scaled by
            // 0.1 when the result is whole.
            if (_fromUpload)
            {
                proportionalCoefficient = node["Kp"].InnerText;
            }
            else
            {
                // If the text is not an integer, for example "2.5", kp becomes 0 and the raw text
                // is kept below.
                int.TryParse(node["Kp"].InnerText, out kp);
                var dividedValue = kp * 0.1;
                bool isModuloZero = dividedValue % 1 == 0;
                // For "50" the product 5 has no fractional part, so "5" is stored; "55" gives 5.5
                // and "0" is excluded, so both keep their raw text.
                if (isModuloZero && kp != 0)
                {
                    proportionalCoefficient = (kp * 0.1).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    proportionalCoefficient = node["Kp"].InnerText;
                }
            }

            pid.ProportionalCoefficient = proportionalCoefficient;
            // Ti, Td and the optional sampling period are stored as raw text with no scaling.
            pid.IntegralActionCoefficient = node["Ti"].InnerText;
            pid.DerivativeActionCoefficient = node["Td"].InnerText;
            if (node["SamplingPeriod"] != null)
            {
                pid.SamplingPeriod = node["SamplingPeriod"].InnerText;
            }

            return true;
        }

        /// <summary>
        /// Parse action properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParseActionPropertiesForPid(XmlNode node, Pid pid)
        {
            // The Flag child is required; without it the action type stays at its default and the
            // section returns false.
            if (node["Action"] == null || node["Action"]["Flag"] == null)
            {
                return false;
            }

            switch (node["Action"]["Flag"].InnerText)
            {
                case "0":
                    pid.ActionType = PidActionTypeEnum.Standard;
                    break;
                case "1":
                    pid.ActionType = PidActionTypeEnum.Inverse;
                    break;
                case "2":
                // Flags 2, 3 and 4 all mean the action is chosen by a digital input; its address
                // comes from Val, with the rack index removed when it starts with "%I".
                case "3":
                case "4":
                    pid.ActionType = PidActionTypeEnum.ControlledByDI;
                    // A missing Val leaves ActionBit unset but the section still reports success;
                    // unknown flag values likewise leave ActionType unchanged and return true.
                    if (node["Action"]["Val"] != null)
                    {
                        var value = node["Action"]["Val"].InnerText;
                        if (value.StartsWith("%I", StringComparison.Ordinal))
                        {
                            value = TopologicalAdressingHelper.RemoveRackIndex(value);
                        }
                        pid.ActionBit = value;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Parse limits properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParseLimitsPropertiesForPid(XmlNode node, Pid pid)
        {
            // The Flag child is required for limits; without it nothing is set and the section
            // returns false.
            if (node["LimitsEnable"] == null || node["LimitsEnable"]["Flag"] == null)
            {
                return false;
            }

            switch (node["LimitsEnable"]["Flag"].InnerText)
            {
                case "0":
                    pid.LimitsModeType = PidGenericTypeEnum.Off;
                    break;
                case "1":
                    pid.LimitsModeType = PidGenericTypeEnum.On;
                    break;
                case "2":
                case "3":
                case "4":
                    pid.LimitsModeType = PidGenericTypeEnum.ControlledByDI;
                    // LimitsModeType is already set to ControlledByDI when a missing Val ends the
                    // section with false, so the mode is kept without an input bit or limit
                    // values.
                    if (node["LimitsEnable"]["Val"] == null)
                    {
                        return false;
                    }
                    var value = node["LimitsEnable"]["Val"].InnerText;
                    if (value.StartsWith("%I", StringComparison.Ordinal))
                    {
                        value = TopologicalAdressingHelper.RemoveRackIndex(value);
                    }
                    pid.LimitsBit = value;
                    break;
                default:
                    // An unknown flag returns success without reading the limit values and leaves
                    // LimitsModeType unchanged.
                    return true;
            }

            // When limits are on or driven by an input, LimitsMin and LimitsMax are read when
            // present.
            if (pid.LimitsModeType != PidGenericTypeEnum.Off)
            {
                if (node["LimitsMin"] != null)
                {
                    pid.MinLimit = node["LimitsMin"].InnerText;
                }
                if (node["LimitsMax"] != null)
                {
                    pid.MaxLimit = node["LimitsMax"].InnerText;
                }
            }

            return true;
        }

        /// <summary>
        /// Parse manual mode properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParseManualModePropertiesForPid(XmlNode node, Pid pid)
        {
            // Manual mode is stricter than limits: an unknown flag, a missing Val in input mode or
            // a missing output all make the section return false.
            if (node["ManualModeEnable"] == null || node["ManualModeEnable"]["Flag"] == null)
            {
                return false;
            }

            switch (node["ManualModeEnable"]["Flag"].InnerText)
            {
                case "0":
                    pid.ManualModeType = PidGenericTypeEnum.Off;
                    break;
                case "1":
                    pid.ManualModeType = PidGenericTypeEnum.On;
                    break;
                case "2":
                case "3":
                case "4":
                    pid.ManualModeType = PidGenericTypeEnum.ControlledByDI;
                    // The mode is set to ControlledByDI before this check, so on failure it is
                    // kept without a bit address.
                    if (node["ManualModeEnable"]["Val"] == null)
                    {
                        return false;
                    }
                    var value = node["ManualModeEnable"]["Val"].InnerText;
                    if (value.StartsWith("%I", StringComparison.Ordinal))
                    {
                        value = TopologicalAdressingHelper.RemoveRackIndex(value);
                    }
                    pid.ManualModeBit = value;
                    break;
                default:
                    return false;
            }

            if (pid.ManualModeType != PidGenericTypeEnum.Off)
            {
                // In any mode other than Off, manual mode needs an output value, stored as raw
                // text with no rack index removal.
                if (node["ManualModeOutput"] == null)
                {
                    return false;
                }
                pid.ManualModeOutput = node["ManualModeOutput"].InnerText;
            }

            return true;
        }

        /// <summary>
        /// Parse Pwm output properties for PID
        /// </summary>
        /// <param name="node">The XmlNode</param>
        /// <param name="pid">The PID</param>
        /// <returns>True if OK</returns>
        private static bool ParsePwmOutputPropertiesForPid(XmlNode node, Pid pid)
        {
            var pwOuputEnable = false;
            // PwmOutputEnabled changes only when the element holds a valid boolean, so invalid or
            // missing text keeps the default of the new Pid.
            if (node["PWMOutputEnable"] != null && bool.TryParse(node["PWMOutputEnable"].InnerText, out pwOuputEnable))
            {
                pid.PwmOutputEnabled = pwOuputEnable;
            }

            if (!pid.PwmOutputEnabled)
            {
                return true;
            }

            // Once PWM is enabled, both period and output are required; if either is missing,
            // neither is stored and the section returns false.
            if (node["PWMPeriod"] == null || node["PWMOutput"] == null)
            {
                return false;
            }

            var value = node["PWMOutput"].InnerText;

            // An output starting with "%Q" has its rack index removed before it is stored as the
            // PWM bit.
            if (value.StartsWith("%Q", StringComparison.Ordinal))
            {
                value = TopologicalAdressingHelper.RemoveRackIndex(value);
            }

            pid.PwmPeriod = node["PWMPeriod"].InnerText;
            pid.PwmOutputBit = value;
            return true;
        }

        /// <summary>
        /// Parse FrequencyGenerator for ProjectDescriptor
        /// </summary>
        /// <param name="projectDescriptor">The ProjectDescriptor object</param>
        /// <param name="node">The XmlNode</param>
        private static void ParseFrequencyGenerator(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            if (node == null || node["Index"] == null)
            {
                return;
            }

            int index;
            // Only channels already present in the CPU's PulseTrainOutputs list can be set; an
            // index that does not parse or falls outside it changes nothing.
            if (!int.TryParse(node["Index"].InnerText, out index) || index < 0 || index >= projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs.Count)
            {
                return;
            }

            // The existing channel object is changed in place, so settings not written here keep
            // their earlier values.
            var ptoChannel = projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs[index];
            ptoChannel.Type = PtoTypeEnum.FG;
            ptoChannel.UseDoubleWord = false;
            // The address template chosen for the FG type and the CPU's technical configuration is
            // filled by string.Format with the channel index as argument {0}.
            ptoChannel.Address = string.Format(Controllers.ModuleEditor.PlcHelper.GetAddressTemplateAccordingPtoType(ptoChannel.Type, projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration, index), index);

            int frequency;
            // The frequency is optional and must be an integer; otherwise SignalFrequency keeps
            // its earlier value.
            if (node["Frequency"] != null && int.TryParse(node["Frequency"].InnerText, out frequency))
            {
                ptoChannel.SignalFrequency = frequency;
            }
        }
        #endregion
    }
}
