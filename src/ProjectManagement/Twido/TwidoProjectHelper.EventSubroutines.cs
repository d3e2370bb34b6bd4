/*
 * Imports event settings from a Twido XML project into the project descriptor: which subroutine
 * each discrete input or counter threshold triggers, the trigger type of each counter threshold,
 * and which single input or threshold gets high priority. ParseEventSubroutine resolves a
 * subroutine number through SubRtNumToSrName and records each claim in the shared _usedSubroutines
 * map, so a number is linked to only one object and later claims add a warning to _report instead.
 * A threshold is linked only if its ThresholdType, which ParseVfcTriggerEvents writes, is not None
 * when ParseEventSubroutine reads it.
 */
using System;
using System.Linq;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        #region Private Methods

        /// <summary>
        /// Returns the subroutine with the given number
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="srNumber">The subroutine number.</param>
        /// <param name="isFastTask">Is fast task</param>
        /// <returns>The corresponding subroutine</returns>
        private static Subroutine SubRtNumToSrName(ProjectDescriptor projectDescriptor, uint srNumber, bool isFastTask)
        {
            // Event POUs are concatenated before free POUs, so if both hold the same Number the
            // event POU is returned; null when nothing matches.
            if (isFastTask == false)
                return projectDescriptor.SoftwareConfiguration.EventPous.Cast<Subroutine>().Concat(projectDescriptor.SoftwareConfiguration.FreePous.Cast<Subroutine>()).FirstOrDefault(s => s.Number == srNumber);

            // For the fast task the number is ignored and the first periodic POU is returned, or
            // null when there is none.
            return projectDescriptor.SoftwareConfiguration.PeriodicPous.FirstOrDefault();
        }

        /// <summary>
        /// Manage Event subroutines assignation from Xml project tag.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="nodeSource">The node corresponding to the subroutine number to assign.</param>
        /// <param name="sourceObject">The objet thar can potentiel have a linked event subroutine.</param>
        /// <param name="usingObjectAddress">The using object address.</param>
        private static void ParseEventSubroutine(ProjectDescriptor projectDescriptor, XmlNode nodeSource, BaseEntity sourceObject, string usingObjectAddress)
        {
            uint sourceValue;
            // Each cast yields null when sourceObject is of another type, which skips the matching
            // branch below; the discrete-input branch is tested first.
            DiscretInput discretObject = sourceObject as DiscretInput;
            Threshold    thresholdObject = sourceObject as Threshold;
            // Nothing happens when the node is missing or its text is not an unsigned integer, for
            // example "-1" or "abc".
            if (nodeSource != null && uint.TryParse(nodeSource.InnerText, out sourceValue))
            {
                // Event links always use the non-fast lookup, so periodic POUs are never chosen
                // here.
                Subroutine selectedSubroutine = SubRtNumToSrName(projectDescriptor, sourceValue, false);
                if (selectedSubroutine != null)
                {
                    // A discrete input takes part only when its Deactivation value, read as a
                    // trigger event type, is not None; otherwise the number in the node is
                    // ignored.
                    if (discretObject != null && (TriggerEventTypeEnum)discretObject.Deactivation != TriggerEventTypeEnum.None)
                    {
                        // _usedSubroutines persists across calls, so the first object to claim a
                        // number keeps it; for example, if the input at address A claims 3 and a
                        // threshold at B later also names 3, B gets no link and a warning naming A
                        // and B is reported.
                        if (!_usedSubroutines.ContainsKey(sourceValue))
                        {
                            _usedSubroutines.Add(sourceValue, usingObjectAddress);
                            // The object stores the subroutine's Name, not the parsed number.
                            discretObject.SubroutineNumber = selectedSubroutine.Name;
                            
                            // The non-fast lookup draws only from the event and free POU lists;
                            // free POUs are linked through SubroutineHelper with the descriptor,
                            // event POUs get the address written straight into LinkedEvent.
                            if (selectedSubroutine is FreePou)
                            {
                                SubroutineHelper.SetSubroutineLinkedEvent(selectedSubroutine as FreePou, usingObjectAddress, projectDescriptor);
                            }
                            else
                            {
                                (selectedSubroutine as EventPou).LinkedEvent = usingObjectAddress;
                            }
                        }
                        else
                        {
                            // Format arguments are the subroutine name, the address that claimed
                            // it first, and the current object's address.
                            _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.DuplicateFreepouAssignation, selectedSubroutine.Name, _usedSubroutines[sourceValue], usingObjectAddress), true));
                        }
                    }
                    else if (thresholdObject != null && (TriggerEventTypeEnum)thresholdObject.ThresholdType != TriggerEventTypeEnum.None)
                    {
                        // Same claim-and-link steps as the discrete-input branch, gated on
                        // ThresholdType instead of Deactivation.
                        if (!_usedSubroutines.ContainsKey(sourceValue))
                        {
                            _usedSubroutines.Add(sourceValue, usingObjectAddress);
                            thresholdObject.SubroutineNumber = selectedSubroutine.Name;
                            
                            if (selectedSubroutine is FreePou)
                            {
                                SubroutineHelper.SetSubroutineLinkedEvent(selectedSubroutine as FreePou, usingObjectAddress, projectDescriptor);
                            }
                            else
                            {
                                (selectedSubroutine as EventPou).LinkedEvent = usingObjectAddress;
                            }
                        }
                        else
                        {
                            _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.DuplicateFreepouAssignation, selectedSubroutine.Name, _usedSubroutines[sourceValue], usingObjectAddress), true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to import event trigger on VFCs.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="node">The node.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "impossible to defactorize")]
        private static void ParseVfcTriggerEvents(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int sourceValue;
            // Each of four optional elements maps to one fixed threshold: VFC<c>TH<t>Trigger sets
            // HighSpeedCounters[c].Thresholds[t]. A missing element, non-integer text, or too few
            // counters or thresholds leaves that threshold unchanged, and the four blocks do not
            // depend on each other.
            if (node["VFC0TH0Trigger"] != null && int.TryParse(node["VFC0TH0Trigger"].InnerText, out sourceValue))
            {
                if (projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 0 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds.Count > 0)
                {
                    // The raw integer is turned into a trigger event type by
                    // GetCorrespondingTriggerEvent.
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[0].ThresholdType =
                        GetCorrespondingTriggerEvent(sourceValue);
                }
            }

            if (node["VFC0TH1Trigger"] != null && int.TryParse(node["VFC0TH1Trigger"].InnerText, out sourceValue))
            {
                if (projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 0 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds.Count > 1)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[1].ThresholdType =
                        GetCorrespondingTriggerEvent(sourceValue);
                }
            }

            if (node["VFC1TH0Trigger"] != null && int.TryParse(node["VFC1TH0Trigger"].InnerText, out sourceValue))
            {
                if (projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 1 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds.Count > 0)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[0].ThresholdType =
                        GetCorrespondingTriggerEvent(sourceValue);
                }
            }

            if (node["VFC1TH1Trigger"] != null && int.TryParse(node["VFC1TH1Trigger"].InnerText, out sourceValue))
            {
                if (projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 1 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds.Count > 1)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[1].ThresholdType =
                        GetCorrespondingTriggerEvent(sourceValue);
                }
            }
        }

        /// <summary>
        /// Method to import the high priority event input number
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="node">The node.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "impossible to defactorize")]
        private static void ParseHighPriorityEvent(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int valueFromXml;
            // Priority is only ever set to 0 here; other inputs and thresholds keep whatever
            // priority they had.
            if (node["HighPriorityEvent"] != null && int.TryParse(node["HighPriorityEvent"].InnerText, out valueFromXml))
            {
                // Convert.ToInt32 reparses text that TryParse has just accepted, so sourceValue
                // equals valueFromXml.
                int sourceValue = Convert.ToInt32(node["HighPriorityEvent"].InnerText);
                // A value below 6 that is a valid index is used directly as the index into DigitalInputs.
                if (sourceValue >= 0 && sourceValue < 6 && sourceValue < projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[sourceValue].Priority = 0;

                // Values 2 to 5 point at the same digital input as the direct index above; 6 to 9
                // select counter thresholds in the order counter 0 threshold 0, counter 0
                // threshold 1, counter 1 threshold 0, counter 1 threshold 1. For example, 8 skips
                // the index step (8 is not below 6) and, if counter 1 has a threshold, sets
                // HighSpeedCounters[1].Thresholds[0].Priority to 0. Values 0 and 1 reach only the
                // index step; negatives and values above 9 change nothing.
                if (valueFromXml == 2 && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 2)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[2].Priority = 0;
                }
                else if (valueFromXml == 3 && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 3)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[3].Priority = 0;
                }
                else if (valueFromXml == 4 && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 4)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[4].Priority = 0;
                }
                else if (valueFromXml == 5 && projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs.Count > 5)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[5].Priority = 0;
                }
                else if (valueFromXml == 6 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 0 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds.Count > 0)
                {
                    // Each threshold branch checks the counter count and that counter's threshold
                    // count before indexing, so a CPU with fewer counters or thresholds simply
                    // ignores the value.
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[0].Priority = 0;
                }
                else if (valueFromXml == 7 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 0 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds.Count > 1)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[1].Priority = 0;
                }
                else if (valueFromXml == 8 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 1 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds.Count > 0)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[0].Priority = 0;
                }
                else if (valueFromXml == 9 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count > 1 && projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds.Count > 1)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[1].Priority = 0;
                }
            }
        }

        #endregion
    }
}
