/*
 * Reads the event settings of a Twido project from one XML node and applies them to the project
 * descriptor's CPU inputs, high-speed counters and fast task. ParseEventsOfSwObjList runs the
 * parsing steps in a fixed order and calls ManagePriority last, so duplicate priorities are
 * resolved only after every event source has been read. Conversion notes go into the shared static
 * _report list, and the shared _fromUpload flag silences some of them. Inputs 2 to 5 and counter
 * thresholds 0 and 1 of counters 0 and 1 are the only event sources handled here.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        #region Private Methods

        /// <summary>
        /// Maps the numeric VFCType code to a counter type: codes 1–3 and 6–8 map directly, codes
        /// 6–9 also set UseDoubleWord, and any other parsed integer disables the counter. A missing
        /// or non-numeric node leaves the counter unchanged.
        /// </summary>
        private static void SetVfcTypeAccordingTypeCode(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int vfcType;
            if (node["VFCType"] != null && int.TryParse(node["VFCType"].InnerText, out vfcType))
            {
                switch (vfcType)
                {
                    case 1:  highSpeedCounter.Type = HscTypeEnum.UpCounterSegmented;    break;
                    case 2:  highSpeedCounter.Type = HscTypeEnum.UpCounterDirectional;  break;
                    case 3:  highSpeedCounter.Type = HscTypeEnum.QuadratureEncoder;     break;
                    // Code 4 has no direct equivalent, so it becomes a quadrature encoder and the
                    // conversion is reported unless the project comes from an upload.
                    case 4:
                        highSpeedCounter.Type = HscTypeEnum.QuadratureEncoder;
                        if (!_fromUpload)
                        {
                            _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.HscDownCounterConverted, highSpeedCounter.Address, LocalizationResources.TwidoSingleDownCounter, LocalizationResources.M221SingleCounter)));
                        }
                        break;
                    case 5:  highSpeedCounter.Type = HscTypeEnum.FrequencyMeter;        break;
                    case 6:  highSpeedCounter.Type = HscTypeEnum.UpCounterSegmented;    highSpeedCounter.UseDoubleWord = true; break;
                    case 7:  highSpeedCounter.Type = HscTypeEnum.UpCounterDirectional;  highSpeedCounter.UseDoubleWord = true; break;
                    case 8:  highSpeedCounter.Type = HscTypeEnum.QuadratureEncoder;     highSpeedCounter.UseDoubleWord = true; break;
                    // Same conversion as code 4, plus the double-word setting of codes 6–8.
                    case 9:

                        highSpeedCounter.Type = HscTypeEnum.QuadratureEncoder;

                        if (!_fromUpload)
                        {
                            _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.HscDownCounterConverted, highSpeedCounter.Address, LocalizationResources.TwidoSingleDownCounter, LocalizationResources.M221SingleCounter)));
                        }

                        highSpeedCounter.UseDoubleWord = true; break;
                    // Applies to 0, negative numbers and anything above 9.
                    default: highSpeedCounter.Type = HscTypeEnum.Disabled;              break;
                }
            }
        }

        /// <summary>
        /// The period is taken from TimerTrigger both in ParseDigitalInputsTriggerEvents and in
        /// ParsePeriodicEvent, with the same 5–255 rule. ManagePriority must stay last because the
        /// steps before it set the priorities it compares.
        /// </summary>
        private static void ParseEventsOfSwObjList(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            ParseDigitalInputsTriggerEvents(projectDescriptor, node);
            ParseDigitalInputsSubroutineNumber(projectDescriptor, node);
            ParseVfcTriggerEvents(projectDescriptor, node);
            ParseVfcSubroutineNumber(projectDescriptor, node);
            ParseHighPriorityEvent(projectDescriptor, node);
            ParsePriorityEvent(projectDescriptor, node);
            ParsePeriodicEvent(projectDescriptor, node);
            ManagePriority(projectDescriptor);
        }

        /// <summary>
        /// Make sure there is no priority conflict
        /// </summary>
        /// <param name="projectDescriptor"></param>
        private static void ManagePriority(ProjectDescriptor projectDescriptor)
        {
            // Only inputs with a trigger event and thresholds of configured counters that have a
            // trigger event take part. Each object is a dictionary key mapped to its current
            // priority.
            Dictionary<DiscretInput, int> hash1 = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Where(i => i.Deactivation != TriggerEventTypeEnum.None).ToDictionary(i => i, i => i.Priority);
            Dictionary<Threshold, int> hash2 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Where(hsc => hsc.IsConfigured).SelectMany(hsc => hsc.Thresholds.Where(t => t.ThresholdType != TriggerEventTypeEnum.None)).ToDictionary(t => t, t => t.Priority);

            // Keeps repeated values, so a priority shared by two sources appears twice. Later
            // searches treat every value in this list as taken.
            List<int> values = hash1.Values.ToList().Concat(hash2.Values.ToList()).ToList();

            // find duplicate priority value in inputs
            List<int> duplicateList = values.GroupBy(s => s).SelectMany(grp => grp.Skip(1)).Distinct().ToList();

            // Example: priorities [3, 3, 5] give duplicateList [3] and duplicateCount 2. The
            // search below starts at 7, which is free, so one holder keeps 3 and the other gets 7.
            foreach (int duplicate in duplicateList)
            {
                // find all inputs (discrete inputs and/or HSC thresholds) with that same duplicated priority value
                List<DiscretInput> inputs = hash1.Where(d => d.Value.Equals(duplicate)).Select(d => d.Key).ToList();
                List<Threshold> thresholds = hash2.Where(d => d.Value.Equals(duplicate)).Select(d => d.Key).ToList();

                // we should have 1 input for each occurence of duplicated value
                int duplicateCount = inputs.Count() + thresholds.Count();

                // find already used priority values by other inputs
                List<int> usedPriorityValues = new List<int> { duplicate };

                // find available values
                for (int i = 1; i < duplicateCount; i++)
                {
                    // One extra value is found for each holder beyond the first, since the first
                    // keeps the duplicate value itself.
                    int newValue;

                    // Searches from the highest priority, 7, down to 0 for a value used neither by
                    // any source nor already picked in this round.
                    for (newValue = 7; newValue >= 0; newValue--)
                    {
                        if (!values.Contains(newValue) && !usedPriorityValues.Contains(newValue))
                        {
                            break;
                        }
                    }

                    usedPriorityValues.Add(newValue);
                    // Marks the new value as taken, so later duplicate groups do not pick it
                    // again.
                    values.Add(newValue);
                }

                if (usedPriorityValues.Count != duplicateCount)
                {
                    _report.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.PriorityConversionReportError));
                    break;
                }

                // Thresholds take values from the front of the list first, so a threshold keeps
                // the original value before any discrete input does. Each assigned value is
                // removed, so no two holders get the same one.
                foreach (Threshold t in thresholds)
                {
                    int newValue = usedPriorityValues.First();

                    if (t.Priority != newValue)
                    {
                        // The label is built as "TH" plus the threshold index.
                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.PriorityConversionReportMessage, "TH" + t.Index, t.Priority, newValue)));
                        t.Priority = newValue;
                    }

                    usedPriorityValues.RemoveAt(0);
                }

                // Inputs get the values left after the thresholds, in list order. A warning is
                // written only when the value actually changes.
                foreach (DiscretInput di in inputs)
                {
                    int newValue = usedPriorityValues.First();

                    if (di.Priority != newValue)
                    {
                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.PriorityConversionReportMessage, di.Address, di.Priority, newValue)));
                        di.Priority = newValue;
                    }

                    usedPriorityValues.RemoveAt(0);
                }
            }
        }
        
        private static void ParsePeriodicEvent(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // TryParse sets the value to 0 on failure, so both a missing node and unreadable text
            // leave intPeriod at 0.
            int intPeriod = 0;
            int intSubRtNumTimerEvent = -1;

            if (node["TimerTrigger"] != null && 
                int.TryParse(node["TimerTrigger"].InnerText, out intPeriod) && 
                intPeriod >= 5 && 
                intPeriod <= 255)
            {
                // Out-of-range periods leave the existing fast-task period unchanged.
                projectDescriptor.SoftwareConfiguration.FastTask.Period = intPeriod;
            }

            // When TryParse fails it writes 0, which would be a valid subroutine number, so the
            // value is reset to -1. A missing node keeps the initial -1.
            if (node["TimerSubRtnNumber"] != null && !int.TryParse(node["TimerSubRtnNumber"].InnerText, out intSubRtNumTimerEvent))
            {
                intSubRtNumTimerEvent = -1;
            }

            // intPeriod > 0 means TimerTrigger parsed to a positive number, even one outside 5–255
            // that was not applied as the period. Subroutine numbers are limited to 0–63.
            if (intSubRtNumTimerEvent >= 0 &&
                intSubRtNumTimerEvent <= 63 &&
                intPeriod > 0)
            {
                // The third argument tells the lookup whether the project already has periodic
                // POUs.
                Subroutine subroutine = SubRtNumToSrName(projectDescriptor, ConversionHelper.ToUint(intSubRtNumTimerEvent), projectDescriptor.SoftwareConfiguration.PeriodicPous.Any());

                if (subroutine != null)
                {
                    // A free POU is attached to the fast task. Any other subroutine type only has
                    // its name updated in the object linked to it.
                    FreePou fpou = subroutine as FreePou;

                    if (fpou != null)
                    {
                        SubroutineHelper.AssignFreePouToFastTask(fpou, projectDescriptor);
                    }
                    else
                    {
                        SubroutineHelper.UpdateSubroutineNameInLinkedObject(subroutine);
                    }
                }
            }
        }

        private static void ParseDigitalInputsTriggerEvents(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int intFastPeriod;

            // Like ParsePeriodicEvent, this step applies the period only when it lies between 5
            // and 255.
            if (node["TimerTrigger"] != null && int.TryParse(node["TimerTrigger"].InnerText, out intFastPeriod) && intFastPeriod >= 5 && intFastPeriod <= 255)
            {
                projectDescriptor.SoftwareConfiguration.FastTask.Period = intFastPeriod;
            }

            // The index into DigitalInputs matches the number in the node name (Input2Trigger sets
            // DigitalInputs[2]). The Count check skips inputs that this CPU does not have.
            int intInput2; if (node["Input2Trigger"] != null && int.TryParse(node["Input2Trigger"].InnerText, out intInput2) && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 2)
            {
                DiscretInput di = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[2];
                di.Deactivation = GetCorrespondingTriggerEvent(intInput2);

                // An input with a trigger event can no longer also act as the Run/Stop input, so
                // Run/Stop is cleared and the change is reported.
                if (di.RunStop && di.Deactivation != TriggerEventTypeEnum.None)
                {
                    di.RunStop = false;
                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoMultipleConfigInput, di.Address)));
                }
            }

            // Same handling as input 2, for DigitalInputs[3].
            int intInput3; if (node["Input3Trigger"] != null && int.TryParse(node["Input3Trigger"].InnerText, out intInput3) && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 3)
            {
                DiscretInput di = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[3];
                di.Deactivation = GetCorrespondingTriggerEvent(intInput3);

                if (di.RunStop && di.Deactivation != TriggerEventTypeEnum.None)
                {
                    di.RunStop = false;
                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoMultipleConfigInput, di.Address)));
                }
            }

            // Same handling as input 2, for DigitalInputs[4].
            int intInput4; if (node["Input4Trigger"] != null && int.TryParse(node["Input4Trigger"].InnerText, out intInput4) && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 4)
            {
                DiscretInput di = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[4];
                di.Deactivation = GetCorrespondingTriggerEvent(intInput4);

                if (di.RunStop && di.Deactivation != TriggerEventTypeEnum.None)
                {
                    di.RunStop = false;
                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoMultipleConfigInput, di.Address)));
                }
            }

            // Same handling as input 2, for DigitalInputs[5].
            int intInput5; if (node["Input5Trigger"] != null && int.TryParse(node["Input5Trigger"].InnerText, out intInput5) && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 5)
            {
                DiscretInput di = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[5];
                di.Deactivation = GetCorrespondingTriggerEvent(intInput5);

                if (di.RunStop && di.Deactivation != TriggerEventTypeEnum.None)
                {
                    di.RunStop = false;
                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoMultipleConfigInput, di.Address)));
                }
            }
        }

        /// <summary>
        /// Covers the same inputs, 2 to 5, as ParseDigitalInputsTriggerEvents. The node lookup may
        /// be null when the element is absent, and it is passed on as is.
        /// </summary>
        private static void ParseDigitalInputsSubroutineNumber(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            for (int i = 2; i <= 5; i++)
            {
                if (projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > i)
                {
                    // The input address is passed on to ParseEventSubroutine along with the node
                    // and the input.
                    ParseEventSubroutine(projectDescriptor, node[string.Format("Input{0}SubRtnNumber", i)], projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[i], projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[i].Address);
                }
            }
        }

        /// <summary>
        /// Covers at most two counters with two thresholds each. Example: i = 1, j = 0 reads
        /// VFC1TH0SubRtnNumber and passes the label "%HSC1.TH0".
        /// </summary>
        private static void ParseVfcSubroutineNumber(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            for (int i = 0; i < 2; i++)
            {
                if (projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > i)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        // Each count check skips counters or thresholds that this CPU's
                        // configuration does not have.
                        if (projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[i].Thresholds.Count > j)
                        {
                            ParseEventSubroutine(projectDescriptor, node[string.Format("VFC{0}TH{1}SubRtnNumber", i, j)], projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[i].Thresholds[j], string.Format("%HSC{0}.TH{1}", i, j));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
