/*
 * Reads high-speed counter (HSC) and very-fast counter (VFC) settings from XML nodes of a Twido
 * project and applies them to the HighSpeedCounter objects of the CPU in the project descriptor.
 * Each of the two parse entry points finds one counter, then calls its setters in a fixed order.
 * Type and the double-word flag come first, because preset and threshold validation read
 * UseDoubleWord and the VFC dedicated-input logic reads Type. Elements that are missing, fail to
 * parse or fail validation are skipped, and the counter keeps its current value. Shared static
 * state is the _report message list, the _fromUpload switch and the per-counter threshold-enable
 * flags.
 */
using System;
using System.Linq;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        #region High Speed Counters

        /// <summary>
        /// Finds the HSC by its Index property, not by its position in the list, then applies every
        /// HSC element of the node to it. A node with no HSCIndex, a non-numeric index or an index
        /// matching no counter changes nothing.
        /// </summary>
        private static void ParseHighSpeedCounter(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            if (node == null || node["HSCIndex"] == null)
                return;

            int hscId;
            if (!int.TryParse(node["HSCIndex"].InnerText, out hscId))
                return;

            // !All(Index != hscId) is true only when some counter has Index equal to hscId. For
            // example, hscId 5 on a CPU whose counters have Index 0 and 1 skips the whole block,
            // and so does any negative id.
            if (hscId >= 0 && !projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.All(hsc => hsc.Index != hscId))
            {
                var highSpeedCounter = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.First(hsc => hsc.Index == hscId);

                // This runs first because it sets UseDoubleWord, which the preset and threshold
                // validation below depend on.
                SetHscTypeAccordingTypeCode(node, highSpeedCounter);
                SetHscTimeWindowAccordingCode(node, highSpeedCounter);

                uint preset;
                // The preset is read as unsigned, so text such as "-1" fails to parse and leaves
                // Preset unchanged. A parsed value is stored only when IsValidPresetForHsc returns
                // an empty list for the current word size.
                if (node["PresetValue"] != null && uint.TryParse(node["PresetValue"].InnerText, out preset) && MappingValidationHelper.IsValidPresetForHsc(highSpeedCounter.UseDoubleWord, preset).Count == 0)
                {
                    highSpeedCounter.Preset = preset;
                }

                SetHscThresholdValues(node, highSpeedCounter);

                int modifyFlag;
                // Adjustable is only set to true, and only when ModifyFlag parses to 1. A missing
                // flag or any other value leaves the current Adjustable value in place.
                if (node["ModifyFlag"] != null && int.TryParse(node["ModifyFlag"].InnerText, out modifyFlag) && modifyFlag == 1)
                {
                    switch (modifyFlag)
                    {
                        case 1:
                            highSpeedCounter.Adjustable = true;
                            break;
                        case 0:
                            if (!_fromUpload)
                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.AdjustableNotSupported, LocalizationResources.HighSpeedCounter, hscId), true));
                            highSpeedCounter.Adjustable = true;
                            break;
                    }
                }

                SetHscDedicatedInputsValues(node, highSpeedCounter);
                SetHscReflexOutputsActivation(node, highSpeedCounter);
                SetHscReflexOutputsStates(node, highSpeedCounter);
                // The threshold-enable state goes into static fields keyed by hscId, not onto the
                // counter object.
                SetHScTresholdState(node, hscId);

                // Runs after all the setters, so it sees the final dedicated-input and
                // reflex-output activation for this counter.
                highSpeedCounter.UpdateIoUsage(projectDescriptor.HardwareConfiguration.Plc);
            }
        }

        /// <summary>
        /// Maps the HSCThreshold0Enable and HSCThreshold1Enable elements onto static flags for
        /// counters 0 to 3. Only the value 1 sets a flag, and only to true. Any other index or
        /// value changes nothing, and nothing here clears a flag, so a flag set for one node stays
        /// set.
        /// </summary>
        private static void SetHScTresholdState(XmlNode node, int highSpeedCounterIndex)
        {
            int threshold0State;
            if (node["HSCThreshold0Enable"] != null && int.TryParse(node["HSCThreshold0Enable"].InnerText, out threshold0State) && threshold0State == 1)
            {
                switch (highSpeedCounterIndex)
                {
                    case 0:
                        _hsc0Th0Enabled = true;
                        break;
                    case 1:
                        _hsc1Th0Enabled = true;
                        break;
                    case 2:
                        _hsc2Th0Enabled = true;
                        break;
                    case 3:
                        _hsc3Th0Enabled = true;
                        break;
                }
            }

            int threshold1State;
            if (node["HSCThreshold1Enable"] != null && int.TryParse(node["HSCThreshold1Enable"].InnerText, out threshold1State) && threshold1State == 1)
            {
                switch (highSpeedCounterIndex)
                {
                    case 0:
                        _hsc0Th1Enabled = true;
                        break;
                    case 1:
                        _hsc1Th1Enabled = true;
                        break;
                    case 2:
                        _hsc2Th1Enabled = true;
                        break;
                    case 3:
                        _hsc3Th1Enabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Each HSCThOutputStatesN value is a two-bit mask: bit 0 drives reflex output 0 and bit 1
        /// drives reflex output 1. For example, 2 gives output 0 false and output 1 true. Unlike
        /// the VFC version, false is written as well as true. Values above 3, and negative ones,
        /// are ignored.
        /// </summary>
        private static void SetHscReflexOutputsStates(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            // A counter with no reflex outputs returns here, before any index access.
            if (highSpeedCounter.ReflexOutputs.Count == 0)
                return;

            int highSpeedCounterThOutputState1;
            if (node["HSCThOutputStates0"] != null && int.TryParse(node["HSCThOutputStates0"].InnerText, out highSpeedCounterThOutputState1) && highSpeedCounterThOutputState1 <= 3)
            {
                highSpeedCounter.ReflexOutputs[0].LessThanS0 = (highSpeedCounterThOutputState1 & 1) != 0;
                // The second output is written only when it exists, so a counter with a single
                // reflex output uses just bit 0.
                if (highSpeedCounter.ReflexOutputs.Count > 1)
                    highSpeedCounter.ReflexOutputs[1].LessThanS0 = (highSpeedCounterThOutputState1 & 2) != 0;
            }

            int highSpeedCounterThOutputState2;
            if (node["HSCThOutputStates1"] != null && int.TryParse(node["HSCThOutputStates1"].InnerText, out highSpeedCounterThOutputState2) && highSpeedCounterThOutputState2 <= 3)
            {
                highSpeedCounter.ReflexOutputs[0].GreaterOrEqualThanS0 = (highSpeedCounterThOutputState2 & 1) != 0;
                if (highSpeedCounter.ReflexOutputs.Count > 1)
                    highSpeedCounter.ReflexOutputs[1].GreaterOrEqualThanS0 = (highSpeedCounterThOutputState2 & 2) != 0;
            }

            int highSpeedCounterThOutputState3;
            if (node["HSCThOutputStates2"] != null && int.TryParse(node["HSCThOutputStates2"].InnerText, out highSpeedCounterThOutputState3) && highSpeedCounterThOutputState3 <= 3)
            {
                highSpeedCounter.ReflexOutputs[0].GreaterOrEqualThanS1 = (highSpeedCounterThOutputState3 & 1) != 0;
                if (highSpeedCounter.ReflexOutputs.Count > 1)
                    highSpeedCounter.ReflexOutputs[1].GreaterOrEqualThanS1 = (highSpeedCounterThOutputState3 & 2) != 0;
            }
        }

        /// <summary>
        /// A value of 1 activates the matching reflex output. The count checks skip outputs the
        /// counter does not have. Other values never deactivate an output that is already active.
        /// </summary>
        private static void SetHscReflexOutputsActivation(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            var reflexOutputsActivated0 = 0;
            if (node["HSCThresholdOut0"] != null && int.TryParse(node["HSCThresholdOut0"].InnerText, out reflexOutputsActivated0))
            {
                if (reflexOutputsActivated0 == 1 && highSpeedCounter.ReflexOutputs.Count >= 1)
                    highSpeedCounter.ReflexOutputs[0].Activated = true;
            }

            var reflexOutputsActivated1 = 0;
            if (node["HSCThresholdOut1"] != null && int.TryParse(node["HSCThresholdOut1"].InnerText, out reflexOutputsActivated1))
            {
                if (reflexOutputsActivated1 == 1 && highSpeedCounter.ReflexOutputs.Count >= 2)
                    highSpeedCounter.ReflexOutputs[1].Activated = true;
            }
        }

        /*
         *  HSCPresetInput   Activation du préréglage (0 : désactivation, 1 : activation)
            HSCReadCtInput   Activation de la lecture de la valeur courante (0 : désactivation, 1 : activation)
         */

        private static void SetHscDedicatedInputsValues(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            // Preset value
            var presetInputUsed = 0;
            // Which dedicated input the preset flag activates depends on the counter: Index 0 uses
            // DedicatedInputs[2] and Index 1 uses DedicatedInputs[1]. Other indexes ignore the
            // flag.
            if (node["HSCPresetInput"] != null && int.TryParse(node["HSCPresetInput"].InnerText, out presetInputUsed) && presetInputUsed == 1)
            {
                if (highSpeedCounter.Index == 0)
                {
                    highSpeedCounter.DedicatedInputs[2].Activated = true;
                }
                else if (highSpeedCounter.Index == 1)
                {
                    highSpeedCounter.DedicatedInputs[1].Activated = true;
                }
            }

            // Read value
            var readValueInputUsed = 0;
            // The read-current-value flag maps to DedicatedInputs[3] for Index 0 and to
            // DedicatedInputs[0] for Index 1. Like the preset flag, it only ever activates an
            // input.
            if (node["HSCReadCtInput"] != null && int.TryParse(node["HSCReadCtInput"].InnerText, out readValueInputUsed) && readValueInputUsed == 1)
            {
                if (highSpeedCounter.Index == 0)
                {
                    highSpeedCounter.DedicatedInputs[3].Activated = true;
                }
                else if (highSpeedCounter.Index == 1)
                {
                    highSpeedCounter.DedicatedInputs[0].Activated = true;
                }
            }
        }

        /*
         HSCStaticTh0     Valeur de seuil 0 statique
         HSCStaticTh1     Valeur de seuil 1 statique
         */

        private static void SetHscThresholdValues(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            uint highSpeedCounterThreshold0;
            // Thresholds are parsed as unsigned values and checked against the word size set
            // earlier by SetHscTypeAccordingTypeCode. Only a value for which
            // IsValidThresholdForHsc returns an empty list is written. Both calls pass 0 as the
            // first argument.
            if (node["HSCStaticTh0"] != null && uint.TryParse(node["HSCStaticTh0"].InnerText, out highSpeedCounterThreshold0) && MappingValidationHelper.IsValidThresholdForHsc(0, highSpeedCounter.UseDoubleWord, highSpeedCounterThreshold0).Count == 0)
            {
                highSpeedCounter.Thresholds[0].ThresholdValue = highSpeedCounterThreshold0;
            }

            uint highSpeedCounterThreshold1;
            if (node["HSCStaticTh1"] != null && uint.TryParse(node["HSCStaticTh1"].InnerText, out highSpeedCounterThreshold1) && MappingValidationHelper.IsValidThresholdForHsc(0, highSpeedCounter.UseDoubleWord, highSpeedCounterThreshold1).Count == 0)
            {
                highSpeedCounter.Thresholds[1].ThresholdValue = highSpeedCounterThreshold1;
            }
        }

        /*
         *  00              Exactement 10 ms (ignorer)
            01              Exactement 100 ms (ignorer)
            02              24.6 ms
            03              95.97 ms

         */

        private static void SetHscTimeWindowAccordingCode(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int highSpeedCounterTimeWindow;
            // Only codes 2 and 3 are mapped to an enum value. Any other parsed code, including 0
            // and 1, leaves TimeWindow as it was.
            if (node["HSCTimeWindow"] != null && int.TryParse(node["HSCTimeWindow"].InnerText, out highSpeedCounterTimeWindow))
            {
                switch (highSpeedCounterTimeWindow)
                {
                    case 2:
                        highSpeedCounter.TimeWindow = HscTimeWindowEnum.TimeWindow246;
                        break;
                    case 3:
                        highSpeedCounter.TimeWindow = HscTimeWindowEnum.TimeWindow959;
                        break;
                }
            }
        }

        private static void SetHscTypeAccordingTypeCode(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int highSpeedCounterType;
            // Codes 1 to 7 select a specific counter type, and any other parsed integer (for
            // example 0 or 9) sets Disabled. If HSCType is missing or non-numeric, Type keeps its
            // current value.
            if (node["HSCType"] != null && int.TryParse(node["HSCType"].InnerText, out highSpeedCounterType))
            {
                switch (highSpeedCounterType)
                {
                    case 1:
                        highSpeedCounter.Type = HscTypeEnum.PhaseABBidirectionalNonCyclic;
                        break;
                    case 2:
                        highSpeedCounter.Type = HscTypeEnum.PhaseABBidirectionalCyclic;
                        break;
                    case 3:
                        highSpeedCounter.Type = HscTypeEnum.PhaseAForwardIncreasingCounterCyclic;
                        break;
                    case 4:
                        highSpeedCounter.Type = HscTypeEnum.PhaseAForwardDecreasingCounterCyclic;
                        break;
                    case 5:
                        highSpeedCounter.Type = HscTypeEnum.PhaseAForwardIncreasingCounter;
                        break;
                    case 6:
                        highSpeedCounter.Type = HscTypeEnum.PhaseAForwardDecreasingCounter;
                        break;
                    case 7:
                        highSpeedCounter.Type = HscTypeEnum.PhaseABBidirectionalNonCyclic16;
                        break;
                    default:
                        highSpeedCounter.Type = HscTypeEnum.Disabled;
                        break;
                }
            }

            // Reuses the same local for the double-word code. 1 selects double word and every
            // other parsed value selects single word. A missing element leaves UseDoubleWord
            // unchanged.
            if (node["HSCDouble"] != null && int.TryParse(node["HSCDouble"].InnerText, out highSpeedCounterType))
            {
                switch (highSpeedCounterType)
                {
                    case 0:
                        highSpeedCounter.UseDoubleWord = false;
                        break;
                    case 1:
                        highSpeedCounter.UseDoubleWord = true;
                        break;
                    default:
                        highSpeedCounter.UseDoubleWord = false;
                        break;
                }
            }
        }

        #endregion High Speed Counters

        #region Very Fast Counters

        /// <summary>
        /// Unlike the HSC path, finds the counter by its position in HighSpeedCounters rather than
        /// by its Index property. The bounds check below keeps the list index in range: with two
        /// counters, only 0 and 1 pass.
        /// </summary>
        private static void ParseVeryFastCounter(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            if (node == null || node["VFCIndex"] == null)
                return;

            int vfcId;
            if (!int.TryParse(node["VFCIndex"].InnerText, out vfcId))
                return;

            if (vfcId < 0 || projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Count <= vfcId)
                return;

            HighSpeedCounter veryFastCounter = projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters[vfcId];

            // Must run before SetVfcDedicatedInputsValues, which chooses inputs from the Type set
            // here, and before the preset check, which uses UseDoubleWord.
            SetVfcTypeAccordingTypeCode(node, veryFastCounter);
            SetVfcTimeWindowAccordingCode(node, veryFastCounter);

            int presetValue;
            // The VFC preset is read as a signed int rather than as uint, so negative text parses
            // here.
            if (node["PresetValue"] != null && int.TryParse(node["PresetValue"].InnerText, out presetValue))
            {
                // Reinterprets the signed value bit for bit as unsigned through a byte round trip.
                // 100 stays 100, while -1 becomes 4294967295. The result then goes through the
                // same validation as the HSC preset.
                uint presetValueToSet = BitConverter.ToUInt32(BitConverter.GetBytes(presetValue), 0); ;
                if (MappingValidationHelper.IsValidPresetForHsc(veryFastCounter.UseDoubleWord, presetValueToSet).Count == 0)
                {
                    veryFastCounter.Preset = presetValueToSet;
                }
            }

            SetVfcThresholdValues(node, veryFastCounter);

            int modifyFlag;
            // As in the HSC path, only a ModifyFlag of 1 changes Adjustable, and it only ever sets
            // it to true.
            if (node["ModifyFlag"] != null && int.TryParse(node["ModifyFlag"].InnerText, out modifyFlag) && modifyFlag == 1)
            {
                switch (modifyFlag)
                {
                    case 1:
                        veryFastCounter.Adjustable = true;
                        break;
                    case 0:

                        if (!_fromUpload)
                            _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.AdjustableNotSupported, LocalizationResources.HighSpeedCounter, vfcId), true));
                        veryFastCounter.Adjustable = true;
                        break;
                }
            }

            SetVfcDedicatedInputsValues(node, veryFastCounter);
            SetVfcReflexOutputsActivation(node, veryFastCounter);
            SetVfcReflexOutputsStates(node, veryFastCounter);
        }

        /// <summary>
        /// Each VFCThOutputStatesN code selects reflex outputs like a two-bit mask: 1 sets output
        /// 0, 2 sets output 1 and 3 sets both. Only true is ever written, so codes 0 or other
        /// values leave earlier states unchanged. Reflex outputs 0 and 1 are indexed directly.
        /// </summary>
        private static void SetVfcReflexOutputsStates(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int t1;
            if (node["VFCThOutputStates0"] != null && int.TryParse(node["VFCThOutputStates0"].InnerText, out t1))
            {
                switch (t1)
                {
                    case 1:
                        highSpeedCounter.ReflexOutputs[0].LessThanS0 = true;
                        break;
                    case 2:
                        highSpeedCounter.ReflexOutputs[1].LessThanS0 = true;
                        break;
                    case 3:
                        highSpeedCounter.ReflexOutputs[0].LessThanS0 = true;
                        highSpeedCounter.ReflexOutputs[1].LessThanS0 = true;
                        break;
                }
            }

            int t2;
            if (node["VFCThOutputStates1"] != null && int.TryParse(node["VFCThOutputStates1"].InnerText, out t2))
            {
                switch (t2)
                {
                    case 1:
                        highSpeedCounter.ReflexOutputs[0].GreaterOrEqualThanS0 = true;
                        break;
                    case 2:
                        highSpeedCounter.ReflexOutputs[1].GreaterOrEqualThanS0 = true;
                        break;
                    case 3:
                        highSpeedCounter.ReflexOutputs[0].GreaterOrEqualThanS0 = true;
                        highSpeedCounter.ReflexOutputs[1].GreaterOrEqualThanS0 = true;
                        break;
                }
            }

            int t3;
            if (node["VFCThOutputStates2"] != null && int.TryParse(node["VFCThOutputStates2"].InnerText, out t3))
            {
                switch (t3)
                {
                    case 1:
                        highSpeedCounter.ReflexOutputs[0].GreaterOrEqualThanS1 = true;
                        break;
                    case 2:
                        highSpeedCounter.ReflexOutputs[1].GreaterOrEqualThanS1 = true;
                        break;
                    case 3:
                        highSpeedCounter.ReflexOutputs[0].GreaterOrEqualThanS1 = true;
                        highSpeedCounter.ReflexOutputs[1].GreaterOrEqualThanS1 = true;
                        break;
                }
            }
        }

        /// <summary>
        /// A value of 1 in VFCThresholdOut0 or VFCThresholdOut1 activates reflex output 0 or 1. Any
        /// other value leaves Activated as it is.
        /// </summary>
        private static void SetVfcReflexOutputsActivation(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int reflexOutputsActivated1;
            if (node["VFCThresholdOut0"] != null && int.TryParse(node["VFCThresholdOut0"].InnerText, out reflexOutputsActivated1) && reflexOutputsActivated1 == 1)
            {
                highSpeedCounter.ReflexOutputs[0].Activated = true;
            }

            int reflexOutputsActivated2;
            if (node["VFCThresholdOut1"] != null && int.TryParse(node["VFCThresholdOut1"].InnerText, out reflexOutputsActivated2) && reflexOutputsActivated2 == 1)
            {
                highSpeedCounter.ReflexOutputs[1].Activated = true;
            }
        }

        /// <summary>
        /// First locks all four dedicated inputs against editing. It then sets their activation
        /// from the counter Type chosen earlier, and finally applies the preset and read flags.
        /// Because the flags come last, they can re-activate an input the type switch cleared. For
        /// example, Index 0 with PhaseAForwardIncreasingCounter clears DedicatedInputs[2], and a
        /// VFCPresetInput of 1 then turns it back on.
        /// </summary>
        private static void SetVfcDedicatedInputsValues(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            highSpeedCounter.DedicatedInputs[0].Editable = false;
            highSpeedCounter.DedicatedInputs[1].Editable = false;
            highSpeedCounter.DedicatedInputs[2].Editable = false;
            highSpeedCounter.DedicatedInputs[3].Editable = false;

            // Only the four listed type cases change activation. The decreasing types and
            // PhaseABBidirectionalNonCyclic16 leave all activation flags as they were and add no
            // warning.
            switch (highSpeedCounter.Type)
            {
                case HscTypeEnum.Disabled:
                    highSpeedCounter.DedicatedInputs[0].Activated = false;
                    highSpeedCounter.DedicatedInputs[1].Activated = false;
                    highSpeedCounter.DedicatedInputs[2].Activated = false;
                    highSpeedCounter.DedicatedInputs[3].Activated = false;
                    break;
                case HscTypeEnum.PhaseABBidirectionalNonCyclic:
                case HscTypeEnum.PhaseABBidirectionalCyclic:
                    // For bidirectional types, counter 0 activates inputs 0 and 1 and counter 1
                    // activates inputs 2 and 3. A warning then reports the input address pair
                    // through VFCInputUsedInverted. Unlike the adjustable warning, these warnings
                    // are added whether or not _fromUpload is set.
                    if (highSpeedCounter.Index == 0)
                    {
                        highSpeedCounter.DedicatedInputs[0].Activated = true;
                        highSpeedCounter.DedicatedInputs[1].Activated = true;
                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.VFCInputUsedInverted, 0, "%I0.0", "%I0.1"), true));
                    }
                    else if (highSpeedCounter.Index == 1)
                    {
                        highSpeedCounter.DedicatedInputs[2].Activated = true;
                        highSpeedCounter.DedicatedInputs[3].Activated = true;
                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.VFCInputUsedInverted, 1, "%I0.6", "%I0.7"), true));
                    }
                    break;
                // The cyclic increasing type sets only one pair of inputs (0 and 1 for counter 0,
                // or 2 and 3 for counter 1) and leaves the other pair as it was. The non-cyclic
                // case below sets all four inputs.
                case HscTypeEnum.PhaseAForwardIncreasingCounterCyclic:
                    if (highSpeedCounter.Index == 0)
                    {
                        highSpeedCounter.DedicatedInputs[0].Activated = true;
                        highSpeedCounter.DedicatedInputs[1].Activated = false;

                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.VFCInputUsedChanged, 0, "%I0.1", "%I0.0"), true));
                    }
                    else if (highSpeedCounter.Index == 1)
                    {
                        highSpeedCounter.DedicatedInputs[2].Activated = true;
                        highSpeedCounter.DedicatedInputs[3].Activated = false;

                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.VFCInputUsedChanged, 1, "%I0.7", "%I0.6"), true));
                    }
                    break;
                // For the non-cyclic increasing type, exactly one input is active afterwards:
                // DedicatedInputs[0] for counter 0 or DedicatedInputs[2] for counter 1. The
                // warning reports the input change through VFCInputUsedChanged.
                case HscTypeEnum.PhaseAForwardIncreasingCounter:
                    if (highSpeedCounter.Index == 0)
                    {
                        highSpeedCounter.DedicatedInputs[0].Activated = true;
                        highSpeedCounter.DedicatedInputs[1].Activated = false;
                        highSpeedCounter.DedicatedInputs[2].Activated = false;
                        highSpeedCounter.DedicatedInputs[3].Activated = false;

                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.VFCInputUsedChanged, 0, "%I0.1", "%I0.0"), true));
                    }
                    else if (highSpeedCounter.Index == 1)
                    {
                        highSpeedCounter.DedicatedInputs[0].Activated = false;
                        highSpeedCounter.DedicatedInputs[1].Activated = false;
                        highSpeedCounter.DedicatedInputs[2].Activated = true;
                        highSpeedCounter.DedicatedInputs[3].Activated = false;

                        _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.VFCInputUsedChanged, 1, "%I0.7", "%I0.6"), true));
                    }
                    break;
            }

            int changeValueOnPresetEvent;
            // Uses the same index-to-input mapping as the HSC preset flag: counter 0 uses
            // DedicatedInputs[2] and counter 1 uses DedicatedInputs[1].
            if (node["VFCPresetInput"] != null && int.TryParse(node["VFCPresetInput"].InnerText, out changeValueOnPresetEvent) && changeValueOnPresetEvent == 1)
            {
                if (highSpeedCounter.Index == 0)
                {
                    highSpeedCounter.DedicatedInputs[2].Activated = true;
                }
                else if (highSpeedCounter.Index == 1)
                {
                    highSpeedCounter.DedicatedInputs[1].Activated = true;
                }
            }

            int readValueInputUsed;
            // Uses the same mapping as the HSC read flag: counter 0 uses DedicatedInputs[3] and
            // counter 1 uses DedicatedInputs[0].
            if (node["VFCReadCtInput"] != null && int.TryParse(node["VFCReadCtInput"].InnerText, out readValueInputUsed) && readValueInputUsed == 1)
            {
                if (highSpeedCounter.Index == 0)
                {
                    highSpeedCounter.DedicatedInputs[3].Activated = true;
                }
                else if (highSpeedCounter.Index == 1)
                {
                    highSpeedCounter.DedicatedInputs[0].Activated = true;
                }
            }
        }

        /// <summary>
        /// Each threshold is parsed as a signed int and reinterpreted as uint, as the preset is.
        /// For example, -2 becomes 4294967294, which is then checked against the word size before
        /// being stored.
        /// </summary>
        private static void SetVfcThresholdValues(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int thresholdOne;
            if (node["VFCStaticTh0"] != null && int.TryParse(node["VFCStaticTh0"].InnerText, out thresholdOne))
            {
                uint th = BitConverter.ToUInt32(BitConverter.GetBytes(thresholdOne), 0);
                if (MappingValidationHelper.IsValidThresholdForHsc(0, highSpeedCounter.UseDoubleWord, th).Count == 0)
                {
                    highSpeedCounter.Thresholds[0].ThresholdValue = th;
                }
            }

            int thresholdTwo;
            if (node["VFCStaticTh1"] != null && int.TryParse(node["VFCStaticTh1"].InnerText, out thresholdTwo))
            {
                uint th = BitConverter.ToUInt32(BitConverter.GetBytes(thresholdTwo), 0);
                if (MappingValidationHelper.IsValidThresholdForHsc(0, highSpeedCounter.UseDoubleWord, th).Count == 0)
                {
                    highSpeedCounter.Thresholds[1].ThresholdValue = th;
                }
            }
        }

        private static void SetVfcTimeWindowAccordingCode(XmlNode node, HighSpeedCounter highSpeedCounter)
        {
            int vfcTimeWindow;
            // Uses the same mapping as the HSC time window: only codes 2 and 3 change TimeWindow,
            // and other parsed codes leave it unchanged.
            if (node["VFCTimeWindow"] != null && int.TryParse(node["VFCTimeWindow"].InnerText, out vfcTimeWindow))
            {
                switch (vfcTimeWindow)
                {
                    case 2:
                        highSpeedCounter.TimeWindow = HscTimeWindowEnum.TimeWindow246;
                        break;
                    case 3:
                        highSpeedCounter.TimeWindow = HscTimeWindowEnum.TimeWindow959;
                        break;
                }
            }
        }

        #endregion Very Fast Counters
    }
}
