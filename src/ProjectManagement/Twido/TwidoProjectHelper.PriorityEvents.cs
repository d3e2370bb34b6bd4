/*
 * Copies interrupt-event settings from one XML node of a project file onto the project
 * descriptor's CPU model: priorities and edge triggers for digital inputs 2 to 5, and trigger
 * type, priority and linked subroutine for thresholds 0 and 1 of the high-speed counters. Static
 * flags that the code reads but does not set here, such as the per-counter threshold flags and
 * _fromUpload, decide which counter a key updates and how numeric trigger codes are read. Triggers
 * are applied before subroutines are linked, because linking needs a threshold whose trigger is
 * not None. Helpers also encode a file as Base64 text and fill function-block parameters from XML
 * child elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using System;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Each setting is an optional child element of the node; a missing element leaves the
        /// model value as it was. Numeric text goes through Int32.Parse or UInt32.Parse, so text
        /// that is not a number throws instead of being skipped.
        /// </summary>
        private static void ParsePriorityEvent(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // A priority of 15 is never written, so the input keeps whatever priority it already
            // had. For example, Input2Priority text "3" sets DigitalInputs[2].Priority to 3, while
            // "15" changes nothing.
            if (node["Input2Priority"] != null)
            {
                if (Int32.Parse(node["Input2Priority"].InnerText) != 15)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[2].Priority = Int32.Parse(node["Input2Priority"].InnerText);
                }
            }

            if (node["Input3Priority"] != null)
            {
                if (Int32.Parse(node["Input3Priority"].InnerText) != 15)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[3].Priority = Int32.Parse(node["Input3Priority"].InnerText);
                }
            }

            if (node["Input4Priority"] != null)
            {
                if (Int32.Parse(node["Input4Priority"].InnerText) != 15)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[4].Priority = Int32.Parse(node["Input4Priority"].InnerText);
                }
            }

            if (node["Input5Priority"] != null)
            {
                if (Int32.Parse(node["Input5Priority"].InnerText) != 15)
                {
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[5].Priority = Int32.Parse(node["Input5Priority"].InnerText);
                }
            }

            // The trigger is written whenever the element exists; empty text becomes
            // TriggerEventTypeEnum.None and replaces any earlier value.
            if (node["Input2Trigger"] != null)
                projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[2].Deactivation = TwidoProjectHelper.ParseTriggerValue(node["Input2Trigger"].InnerText);
            if (node["Input3Trigger"] != null)
                projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[3].Deactivation = TwidoProjectHelper.ParseTriggerValue(node["Input3Trigger"].InnerText);
            if (node["Input4Trigger"] != null)
                projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[4].Deactivation = TwidoProjectHelper.ParseTriggerValue(node["Input4Trigger"].InnerText);
            if (node["Input5Trigger"] != null)
                projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs[5].Deactivation = TwidoProjectHelper.ParseTriggerValue(node["Input5Trigger"].InnerText);

            // The XML has keys only for HSC0 and HSC1, but each key can land on one of two
            // counters: HSC0 keys go to counter 0 or counter 2, and HSC1 keys go to counter 1 or
            // counter 3.
            if (node["HSC0TH0Trigger"] != null)
            {
                // The flag for the lower counter is checked first, so when both flags are set,
                // counter 0 is updated and counter 2 is left alone. When neither flag is set, the
                // value is dropped.
                if (_hsc0Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[0].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC0TH0Trigger"].InnerText);
                else if (_hsc2Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[2].Thresholds[0].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC0TH0Trigger"].InnerText);
            }

            if (node["HSC0TH1Trigger"] != null)
            {
                if (_hsc0Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[1].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC0TH1Trigger"].InnerText);
                else if (_hsc2Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[2].Thresholds[1].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC0TH1Trigger"].InnerText);
            }

            if (node["HSC1TH0Trigger"] != null)
            {
                if (_hsc1Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[0].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC1TH0Trigger"].InnerText);
                else if (_hsc3Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[3].Thresholds[0].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC1TH0Trigger"].InnerText);
            }

            if (node["HSC1TH1Trigger"] != null)
            {
                if (_hsc1Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[1].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC1TH1Trigger"].InnerText);
                else if (_hsc3Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[3].Thresholds[1].ThresholdType = TwidoProjectHelper.ParseTriggerValue(node["HSC1TH1Trigger"].InnerText);
            }

            // This is the same skip-on-15 rule as for the digital inputs, combined with the same
            // counter choice as the trigger blocks above. The && short-circuits, so the text is
            // parsed only when the element exists.
            if (node["HSC0TH0Priority"] != null && int.Parse(node["HSC0TH0Priority"].InnerText) != 15)
            {
                if (_hsc0Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[0].Priority = int.Parse(node["HSC0TH0Priority"].InnerText);
                else if (_hsc2Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[2].Thresholds[0].Priority = int.Parse(node["HSC0TH0Priority"].InnerText);
            }

            if (node["HSC0TH1Priority"] != null && int.Parse(node["HSC0TH1Priority"].InnerText) != 15)
            {
                if (_hsc0Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0].Thresholds[1].Priority = int.Parse(node["HSC0TH1Priority"].InnerText);
                else if (_hsc2Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[2].Thresholds[1].Priority = int.Parse(node["HSC0TH1Priority"].InnerText);
            }

            if (node["HSC1TH0Priority"] != null && int.Parse(node["HSC1TH0Priority"].InnerText) != 15)
            {
                if (_hsc1Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[0].Priority = int.Parse(node["HSC1TH0Priority"].InnerText);
                else if (_hsc3Th0Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[3].Thresholds[0].Priority = int.Parse(node["HSC1TH0Priority"].InnerText);
            }

            if (node["HSC1TH1Priority"] != null && int.Parse(node["HSC1TH1Priority"].InnerText) != 15)
            {
                if (_hsc1Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1].Thresholds[1].Priority = int.Parse(node["HSC1TH1Priority"].InnerText);
                else if (_hsc3Th1Enabled)
                    projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[3].Thresholds[1].Priority = int.Parse(node["HSC1TH1Priority"].InnerText);
            }

            // These four blocks must stay after the trigger blocks. The ThresholdType checks below
            // read the trigger that was just parsed, and a threshold with no trigger gets no
            // subroutine.
            if (node["HSC0TH0SubRtnNumber"] != null)
            {
                // uint.Parse throws on negative or non-numeric text.
                uint subRoutineNumber = uint.Parse(node["HSC0TH0SubRtnNumber"].InnerText);
                // The subroutine is looked up before the enabled flags are checked. A null result,
                // meaning no subroutine matched the number, makes both branches below do nothing.
                Subroutine subRoutine = SubRtNumToSrName(projectDescriptor, subRoutineNumber, false);
                if (_hsc0Th0Enabled)
                {
                    // Despite its name, HSC1 here holds counter 0. The same naming is reused in
                    // the blocks below for counters 0 and 1, and HSC2 for counters 2 and 3.
                    var HSC1 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0];
                    // All three conditions must hold: the counter exists, its threshold has a
                    // trigger other than None, and a subroutine was found. Otherwise neither side
                    // of the link is written.
                    if (HSC1 != null && HSC1.Thresholds[0].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null)  //HSC has an logic/condition
                    {
                        // The link is kept on both sides. The threshold stores the subroutine's
                        // name, and the subroutine records the counter and threshold that fire it.
                        HSC1.Thresholds[0].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC0.TH0";
                    }
                }
                else if (_hsc2Th0Enabled)
                {
                    var HSC2 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[2];
                    if (HSC2 != null && HSC2.Thresholds[0].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null)  //HSC has an logic/condition
                    {
                        HSC2.Thresholds[0].SubroutineNumber = subRoutine.Name;
                        // The event text names the counter that was actually updated, which is
                        // counter 2 here, even though the XML key is HSC0TH0.
                        subRoutine.LinkedEvent = "%HSC2.TH0";
                    }
                }

            }
            // This is the same linking as above for threshold 1 of counter 0 or counter 2.
            if (node["HSC0TH1SubRtnNumber"] != null)
            {
                uint subRoutineNumber = uint.Parse(node["HSC0TH1SubRtnNumber"].InnerText);
                Subroutine subRoutine = SubRtNumToSrName(projectDescriptor, subRoutineNumber, false);
                if (_hsc0Th1Enabled)
                {
                    var HSC1 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[0];
                    if (HSC1 != null && HSC1.Thresholds[1].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null)  //HSC has an logic/condition
                    {
                        HSC1.Thresholds[1].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC0.TH1";
                    }
                }
                else if (_hsc2Th1Enabled)
                {
                    var HSC2 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[2];
                    if (HSC2 != null && HSC2.Thresholds[1].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null)  //HSC has an logic/condition
                    {
                        HSC2.Thresholds[1].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC2.TH1";
                    }
                }
            }
            // HSC1 keys link to counter 1, or to counter 3 when only the counter-3 flag is set.
            // The event text then reads %HSC3.
            if (node["HSC1TH0SubRtnNumber"] != null)
            {
                uint subRoutineNumber = uint.Parse(node["HSC1TH0SubRtnNumber"].InnerText);
                Subroutine subRoutine = SubRtNumToSrName(projectDescriptor, subRoutineNumber, false);
                if (_hsc1Th0Enabled)
                {
                    var HSC1 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1];
                    if (HSC1 != null && HSC1.Thresholds[0].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null) //HSC has an logic/condition
                    {
                        HSC1.Thresholds[0].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC1.TH0";
                    }
                }
                else if (_hsc3Th0Enabled)
                {
                    var HSC2 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[3];
                    if (HSC2 != null && HSC2.Thresholds[0].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null) //HSC has an logic/condition
                    {
                        HSC2.Thresholds[0].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC3.TH0";
                    }
                }
            }
            // This is threshold 1 of counter 1 or counter 3, following the same rules as the
            // blocks above.
            if (node["HSC1TH1SubRtnNumber"] != null)
            {
                uint subRoutineNumber = uint.Parse(node["HSC1TH1SubRtnNumber"].InnerText);
                Subroutine subRoutine = SubRtNumToSrName(projectDescriptor, subRoutineNumber, false);
                if (_hsc1Th1Enabled)
                {
                    var HSC1 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[1];
                    if (HSC1 != null && HSC1.Thresholds[1].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null) //HSC has an logic/condition
                    {
                        HSC1.Thresholds[1].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC1.TH1";
                    }
                }
                else if (_hsc3Th1Enabled)
                {
                    var HSC2 = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[3];
                    if (HSC2 != null && HSC2.Thresholds[1].ThresholdType != TriggerEventTypeEnum.None && subRoutine != null) //HSC has an logic/condition
                    {
                        HSC2.Thresholds[1].SubroutineNumber = subRoutine.Name;
                        subRoutine.LinkedEvent = "%HSC3.TH1";
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty text gives None without parsing. Any other text must be an integer, or
        /// int.Parse throws. A number with no mapping also gives None.
        /// </summary>
        private static TriggerEventTypeEnum ParseTriggerValue(string triggerText)
        {
            TriggerEventTypeEnum triggerEventType = TriggerEventTypeEnum.None;

            if (!string.IsNullOrEmpty(triggerText))
            {
                var triggerValue = int.Parse(triggerText);
                triggerEventType = GetCorrespondingTriggerEvent(triggerValue);
            }

            return triggerEventType;
        }

        /// <summary>
        /// The numeric code is read with one of two tables, chosen by _fromUpload. In both tables
        /// the code for Any is the sum of the codes for Falling and Rising: 8+4=12 in the upload
        /// table and 1+2=3 in the other.
        /// </summary>
        private static TriggerEventTypeEnum GetCorrespondingTriggerEvent(int value)
        {
            // In the upload table 1, 2 and 3 are unknown and map to None. For example, 4 gives
            // Rising only when _fromUpload is set and gives None otherwise.
            if (_fromUpload)
            {
                switch (value)
                {
                    case 8:
                        return TriggerEventTypeEnum.Falling;

                    case 4:
                        return TriggerEventTypeEnum.Rising;

                    case 12:
                        return TriggerEventTypeEnum.Any;

                    default:
                        return TriggerEventTypeEnum.None;
                }
            }
            // This table is used when _fromUpload is false. 4, 8 and 12 map to None here.
            switch (value)
            {
                case 1:
                    return TriggerEventTypeEnum.Falling;

                case 2:
                    return TriggerEventTypeEnum.Rising;

                case 3:
                    return TriggerEventTypeEnum.Any;

                default:
                    return TriggerEventTypeEnum.None;
            }
        }
        /// <summary>
        /// Returns the whole file as a Base64 string, or null when the path is null, empty or does
        /// not point to an existing file. The file is read fully into memory first.
        /// </summary>
        private static string GetImageFromPath(string path)
        {
            string image = null;

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    byte[] array;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        fileStream.CopyTo(memoryStream);
                        array = memoryStream.ToArray();
                    }
                    // Base64 turns every 3 bytes, or fewer at the end, into 4 characters. A
                    // 10-byte file gives Ceiling(10/3.0)=4 groups, which is 16 characters
                    // including padding, so the buffer holds the whole result.
                    char[] array2 = new char[(int)(Math.Ceiling((double)array.Length / 3.0) * 4.0)];
                    Convert.ToBase64CharArray(array, 0, array.Length, array2, 0);
                    image = new string(array2);
                }
            }

            return image;
        }

        /// <summary>
        /// The node's element name selects the block type, compared without regard to case. Only
        /// blocks of that type are passed on, so the Index inside the node counts within that type
        /// and not across all function blocks.
        /// </summary>
        private static void ParseGenericFunctionBlock(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            IEnumerable<IFunctionBlock> source = projectDescriptor.SoftwareConfiguration.FunctionBlocks.Where((IFunctionBlock item) => string.Equals(node.Name, item.FbTypeId, StringComparison.OrdinalIgnoreCase));
            TwidoProjectHelper.ParseGenericFunctionBlockParameter(source, node);
        }

        /// <summary>
        /// Nothing is done unless an Index element holds an integer that selects an existing block.
        /// ElementAtOrDefault gives null for an index that is negative or too large, and the method
        /// then returns.
        /// </summary>
        private static void ParseGenericFunctionBlockParameter(IEnumerable<IFunctionBlock> functionBlocks, XmlNode node)
        {
            XmlElement xmlElement = node["Index"];
            if (xmlElement == null)
            {
                return;
            }
            int index;
            if (!int.TryParse(xmlElement.InnerText, out index))
            {
                return;
            }
            IFunctionBlock functionBlock = functionBlocks.ElementAtOrDefault(index);
            if (functionBlock == null)
            {
                return;
            }
            // The static AddFunctionBlockUsage switch decides whether loading a block from XML
            // also records a "Used" usage on it.
            if (AddFunctionBlockUsage)
                ((BasePlcObject)functionBlock).AddUsage("Used");
            // Only parameters with a ReadWrite or ReadOnly offline access right are filled.
            // Parameters with any other access right keep their values even if the XML has an
            // element for them.
            IEnumerable<IFunctionBlockParameterElement> source = from item in functionBlock.Parameters.Cast<IFunctionBlockParameterElement>()
                                                                         where item.OfflineAccessRight == AccessRight.ReadWrite || item.OfflineAccessRight == AccessRight.ReadOnly
                                                                         select item;
            foreach (IFunctionBlockParameterElement functionBlockParameterElement in source)
            {
                // The child element is found by the parameter's VisibleName, matched exactly. A
                // parameter with no matching element is skipped.
                XmlElement xmlElement2 = node[functionBlockParameterElement.VisibleName];
                if (xmlElement2 != null)
                {
                    if (functionBlockParameterElement.IsEnumeration)
                    {
                        // The enum type comes from the first generic argument of the parameter
                        // element's runtime class, not from the XML. Text that is not an integer
                        // leaves the value unchanged.
                        Type type = functionBlockParameterElement.GetType().GetGenericArguments().ElementAtOrDefault(0);
                        int enumValue;
                        if (int.TryParse(xmlElement2.InnerText, out enumValue))
                        {
                            // Enum.ToObject accepts any integer, including one that matches no
                            // named member, so the stored value can fall outside the declared
                            // members.
                            functionBlockParameterElement.Value = Enum.ToObject(type, enumValue);
                        }
                    }
                    else if (LanguageModelManager.Instance.TypeInfo.IsNumber(functionBlockParameterElement.CompiledType))
                    {
                        object parsedValue;
                        TypeClass typeClass;
                        // The runtime type of the current Value, not CompiledType, chooses the
                        // converter. A short or ushort value is parsed with GetShort, and every
                        // other numeric value with GetInteger.
                        if (functionBlockParameterElement.Value.GetType() == typeof(short) || functionBlockParameterElement.Value.GetType() == typeof(ushort))
                        {
                            LanguageModelManager.Instance.TypeConverter.GetShort(xmlElement2.InnerText, false, out parsedValue, out typeClass);
                        }
                        else
                        {
                            LanguageModelManager.Instance.TypeConverter.GetInteger(xmlElement2.InnerText, false, out parsedValue, out typeClass);
                        }
                        // Whatever the converter produced in parsedValue is assigned directly, with no
                        // check on a success result.
                        functionBlockParameterElement.Value = parsedValue;
                    }
                }
            }
        }
    }
}
