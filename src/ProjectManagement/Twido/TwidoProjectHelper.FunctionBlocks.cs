/*
 * Copies settings from XML nodes into an existing ProjectDescriptor: the CPU's Ethernet and Modbus
 * TCP setup, and the settings of timers, counters, fast counters, registers, drums and schedule
 * blocks. Each function-block parser reads an index child, checks it against the matching
 * SoftwareConfiguration list and updates that existing entry. It then walks the child nodes by
 * name and skips any value that fails to parse or falls outside its case table. Two static members
 * shared across the class change the behaviour: _fromUpload selects between two readings of some
 * values, and _report collects information messages. DecodeOutput turns a packed integer into an
 * address string for both drums and schedule blocks.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Fills the CPU's existing EthernetConfiguration in place from the children of node,
        /// handling them in document order. Child names that match no case are ignored. Slave
        /// entries are built up across several children, so their relative order matters.
        /// </summary>
        private static void ParseEthernetModbus(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // Placeholder target for slave fields. It is only placed in the device list once an
            // EthernetSlaveIP child replaces it, so unit ID or response time children that come
            // before any slave IP are written to an object that is never stored.
            RemoteServer remoteServer = new RemoteServer();
            EthernetEntity ethernetConf = projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration;

            foreach (XmlNode childNode in node)
            {
                switch (childNode.Name)
                {
                    case "EthernetIP":
                        ethernetConf.IpAddress = childNode.InnerText;
                        break;
                    case "EthernetSubMask":
                        ethernetConf.SubnetMask = childNode.InnerText;
                        break;
                    case "EthernetGateway":
                        ethernetConf.GatewayAddress = childNode.InnerText;
                        break;
                    case "EthernetMarkedIP":
                        ethernetConf.ModbusTcpSlave.IpMasterAddress = childNode.InnerText;
                        break;
                    case "EthernetIdleTime":
                        // A zero idle time turns the timeout off but is still stored as the
                        // Timeout value. A non-zero value leaves UseTimeout as it was and does not
                        // switch it back on. Text that is not numeric leaves both fields
                        // unchanged.
                        int timeout;
                        if (int.TryParse(childNode.InnerText, out timeout))
                        {
                            if (timeout == 0)
                            {
                                ethernetConf.ModbusTcpSlave.UseTimeout = false;
                            }

                            ethernetConf.ModbusTcpSlave.Timeout = timeout;
                        }

                        break;
                    case "EthernetSlaveIP":
                        // Each EthernetSlaveIP starts a new generic slave, and the children that
                        // follow fill it in. The ID and name come from the list count before the
                        // add, so the first slave gets DeviceId 0 and the name suffix " 0", the
                        // second gets 1, and so on.
                        remoteServer = new RemoteServer
                        {
                            DeviceId = ethernetConf.ModbusTcpSlave.Devices.Count,
                            DeviceGeneralType = IoScannerDeviceType.Generic,
                            DeviceTypeId = 23,
                            DeviceTypeName = "Generic Device",
                            Name = LocalizationResources.Device + " " + ethernetConf.ModbusTcpSlave.Devices.Count
                        };
                        ethernetConf.ModbusTcpSlave.Devices.Add(remoteServer);
                        remoteServer.SlaveAddress = childNode.InnerText;
                        break;
                    // Unit ID, and response time below, go to the slave created by the most recent
                    // EthernetSlaveIP. They must therefore follow their slave's IP node in the
                    // XML.
                    case "EthernetSlaveUnitID":
                        remoteServer.ChannelUnitId = childNode.InnerText;
                        remoteServer.InitRequestUnitId = remoteServer.ChannelUnitId;
                        break;
                    case "EthernetSlaveTimeoutIP":
                        remoteServer.ResponseTime = childNode.InnerText;
                        break;
                    case "EthernetDeviceName":
                        // "$" marks an empty device name. An upload stores an empty name, while
                        // any other source stores the fixed default name below.
                        if (childNode.InnerText != "$")
                        {
                            projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.NetworkName = childNode.InnerText;
                        }
                        else
                        {
                            if (_fromUpload)
                            {
                                projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.NetworkName = string.Empty;
                            }
                            else
                            {
                                projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.NetworkName = "M221";
                            }
                        }

                        break;
                    case "EthernetDefaultIP":
                        // int.Parse throws on text that is not numeric, unlike the TryParse calls
                        // elsewhere in this method. Values with no case leave IpAllocationMode
                        // unchanged.
                        if (_fromUpload)
                        {
                            // On upload the three codes map one to one: 0 Manual, 1 Dhcp, 2 BootP.
                            switch (int.Parse(childNode.InnerText))
                            {
                                case 0:
                                    ethernetConf.IpAllocationMode = IpAllocationModes.Manual;
                                    break;
                                case 1:
                                    ethernetConf.IpAllocationMode = IpAllocationModes.Dhcp;
                                    break;
                                case 2:
                                    ethernetConf.IpAllocationMode = IpAllocationModes.BootP;
                                    break;
                            }
                        }
                        else
                        {
                            // Outside an upload BootP is never chosen. Codes 1 and 2 both become
                            // Dhcp.
                            int temp = int.Parse(childNode.InnerText);
                            switch (temp)
                            {
                                case 0:
                                    ethernetConf.IpAllocationMode = IpAllocationModes.Manual;
                                    break;
                                case 1:
                                case 2:
                                    ethernetConf.IpAllocationMode = IpAllocationModes.Dhcp;
                                    break;
                            }
                        }

                        break;
                    case "EthernetCybersecuProgrammingProtocol":
                        int programActivated;
                        // Each security flag reads 0 as enabled and 1 as disabled, and any other
                        // number also counts as enabled. Text that is not numeric leaves the flag
                        // as it was.
                        if (!int.TryParse(childNode.InnerText, out programActivated))
                        {
                            break;
                        }

                        switch (programActivated)
                        {
                            case 0:
                                ethernetConf.ProgrammingProtocolEnabled = true;
                                break;
                            case 1:
                                ethernetConf.ProgrammingProtocolEnabled = false;
                                break;
                            default:
                                ethernetConf.ProgrammingProtocolEnabled = true;
                                break;
                        }

                        break;
                    // Same 0 = enabled, 1 = disabled rule, applied to the EtherNet/IP adapter
                    // flag.
                    case "EthernetCybersecuEthIPAdapter":
                        int ipAdapter;
                        if (!int.TryParse(childNode.InnerText, out ipAdapter))
                        {
                            break;
                        }

                        switch (ipAdapter)
                        {
                            case 0:
                                ethernetConf.EthernetIpAdapterEnabled = true;
                                break;
                            case 1:
                                ethernetConf.EthernetIpAdapterEnabled = false;
                                break;
                            default:
                                ethernetConf.EthernetIpAdapterEnabled = true;
                                break;
                        }

                        break;
                    // Same rule for the Modbus server flag.
                    case "EthernetCybersecuModbusServer":
                        int modbusServerActivated;
                        if (!int.TryParse(childNode.InnerText, out modbusServerActivated))
                        {
                            break;
                        }

                        switch (modbusServerActivated)
                        {
                            case 0:
                                ethernetConf.ModbusServerEnabled = true;
                                break;
                            case 1:
                                ethernetConf.ModbusServerEnabled = false;
                                break;
                            default:
                                ethernetConf.ModbusServerEnabled = true;
                                break;
                        }

                        break;
                    // Same rule, here driving AutoDiscoveryProtocolEnabled.
                    case "EthernetCybersecuNetManage":
                        int netManageActivated;
                        if (!int.TryParse(childNode.InnerText, out netManageActivated))
                        {
                            break;
                        }

                        switch (netManageActivated)
                        {
                            case 0:
                                ethernetConf.AutoDiscoveryProtocolEnabled = true;
                                break;
                            case 1:
                                ethernetConf.AutoDiscoveryProtocolEnabled = false;
                                break;
                            default:
                                ethernetConf.AutoDiscoveryProtocolEnabled = true;
                                break;
                        }

                        break;
                    case "EthernetModbusIOScannerActivated":
                        bool IoScannerActivated;
                        // bool.TryParse accepts only "true" or "false" in any letter case, so
                        // numeric text such as "1" leaves IsIoScanner unchanged.
                        if (bool.TryParse(childNode.InnerText, out IoScannerActivated))
                        {
                            ethernetConf.ModbusTcpSlave.IsIoScanner = IoScannerActivated;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Updates one timer, picked by TMIndex, from the node's children. The method returns
        /// without any change when the node, the index child or a valid in-range index is missing.
        /// </summary>
        private static void ParseTimer(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;

            // The bounds check keeps index within the Timers list, which the parser updates but
            // never grows.
            if (node == null || node["TMIndex"] == null || !int.TryParse(node["TMIndex"].InnerText, out index) || index < 0 || index >= projectDescriptor.SoftwareConfiguration.Timers.Count)
            {
                return;
            }

            TimerTM timer = projectDescriptor.SoftwareConfiguration.Timers[index];

            foreach (XmlNode childNode in node)
            {
                ushort preset;
                int type, timeBase, modifyFlag, timerRetentive, timerDynamicPreset;

                // The preset must fit a ushort (0–65535), and MappingValidationHelper.IsValidTimer
                // must return a null or empty string. Any non-empty string rejects the value and
                // keeps the old preset.
                if (childNode.Name == "PresetValue" &&
                    ushort.TryParse(childNode.InnerText, out preset) &&
                    string.IsNullOrEmpty(MappingValidationHelper.IsValidTimer(preset)))
                {
                    timer.Preset = preset;
                }
                else if (childNode.Name == "TimeType" && int.TryParse(childNode.InnerText, out type))
                {
                    // Codes 0, 1 and 2 map to Event, Timeout and Watchdog. Any other code moves on
                    // to the next child and leaves Type unchanged.
                    switch (type)
                    {
                        case 0:
                            timer.Type = TimerTypeEnum.Event;
                            break;
                        case 1:
                            timer.Type = TimerTypeEnum.Timeout;
                            break;
                        case 2:
                            timer.Type = TimerTypeEnum.Watchdog;
                            break;
                        default:
                            continue;
                    }
                }
                else if (childNode.Name == "TimeBase" && int.TryParse(childNode.InnerText, out timeBase))
                {
                    // Time base codes 0 to 4 map in order to 1 ms, 10 ms, 100 ms, 1 s and 1 min.
                    // For example, 2 gives ms100. Unknown codes keep the current base.
                    switch (timeBase)
                    {
                        case 0:
                            timer.Base = TimerTimeBaseEnum.ms1;
                            break;
                        case 1:
                            timer.Base = TimerTimeBaseEnum.ms10;
                            break;
                        case 2:
                            timer.Base = TimerTimeBaseEnum.ms100;
                            break;
                        case 3:
                            timer.Base = TimerTimeBaseEnum.s1;
                            break;
                        case 4:
                            timer.Base = TimerTimeBaseEnum.m1;
                            break;
                        default:
                            continue;
                    }
                }
                else if (childNode.Name == "ModifyFlag" && int.TryParse(childNode.InnerText, out modifyFlag))
                {
                    // Both 0 and 1 mark the timer adjustable. Code 0 also adds an information
                    // message to _report, but only outside an upload. The message names the timer
                    // index, such as Timer 3.
                    switch (modifyFlag)
                    {
                        case 0:
                            if (!_fromUpload)
                            {
                                _report.Add(new ReportMessage(
                                    DeviceMessageLevel.Information,
                                    string.Format(LocalizationResources.AdjustableNotSupported, LocalizationResources.Timer, index),
                                    true));
                            }

                            timer.Adjustable = true;
                            break;
                        case 1:
                            timer.Adjustable = true;
                            break;
                        default:
                            continue;
                    }
                }
                else if (childNode.Name == "TimerRetentive" && int.TryParse(childNode.InnerText, out timerRetentive))
                {
                    // Only the exact value 1 sets the flag. Any other number, including 2, clears
                    // it.
                    timer.IsRetentive = timerRetentive == 1;
                }
                else if (childNode.Name == "TimerDynamicPreset" && int.TryParse(childNode.InnerText, out timerDynamicPreset))
                {
                    timer.IsDynamicPreset = timerDynamicPreset == 1;
                }
            }
        }


        /// <summary>
        /// Updates one counter, picked by CIndex, in the same way as ParseTimer. The guard returns
        /// early on a missing node or index, or one out of range.
        /// </summary>
        private static void ParseCounter(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;

            if (node == null || node["CIndex"] == null || !int.TryParse(node["CIndex"].InnerText, out index) || index < 0 || index >= projectDescriptor.SoftwareConfiguration.Counters.Count)
            {
                return;
            }

            Counter counter = projectDescriptor.SoftwareConfiguration.Counters[index];

            foreach (XmlNode childNode in node)
            {
                uint preset;
                int modifyFlag;

                // The preset is read as a uint and kept only when
                // MappingValidationHelper.IsValidCounter returns a null or empty string. Otherwise
                // the old preset stays.
                if (childNode.Name == "PresetValue" &&
                    uint.TryParse(childNode.InnerText, out preset) &&
                    string.IsNullOrEmpty(MappingValidationHelper.IsValidCounter(preset)))
                {
                    counter.Preset = preset;
                }
                else if (childNode.Name == "ModifyFlag" && int.TryParse(childNode.InnerText, out modifyFlag))
                {
                    // As for timers, 0 and 1 both make the counter adjustable. Code 0 also reports
                    // an information message when not uploading. Other codes leave Adjustable
                    // unchanged.
                    switch (modifyFlag)
                    {
                        case 0:
                            if (!_fromUpload)
                            {
                                _report.Add(new ReportMessage(
                                    DeviceMessageLevel.Information,
                                    string.Format(LocalizationResources.AdjustableNotSupported, LocalizationResources.Counter, index),
                                    true));
                            }

                            counter.Adjustable = true;
                            break;
                        case 1:
                            counter.Adjustable = true;
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Updates one fast counter, picked by FCIndex. PresetValue is read in two ways depending
        /// on _fromUpload, and FcType sets both the mode and the word width.
        /// </summary>
        private static void ParseFastCounter(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;

            if (node == null || node["FCIndex"] == null || !int.TryParse(node["FCIndex"].InnerText, out index) || index < 0 || index >= projectDescriptor.SoftwareConfiguration.FastCounters.Count)
            {
                return;
            }

            FastCounter counter = projectDescriptor.SoftwareConfiguration.FastCounters[index];

            foreach (XmlNode childNode in node)
            {
                int preset;

                // Outside an upload the preset is parsed as a signed int and then cast to uint.
                // For example, "-1" is stored as 4294967295. Text above int's range fails the
                // parse and is skipped.
                if (!_fromUpload && childNode.Name == "PresetValue" && int.TryParse(childNode.InnerText, out preset))
                {
                    counter.Preset = (uint)preset;
                }
                else if (_fromUpload && childNode.Name == "PresetValue" && uint.TryParse(childNode.InnerText, out uint presetUpload))
                {
                    counter.Preset = presetUpload;
                }
                else if (childNode.Name == "FcType" && uint.TryParse(childNode.InnerText, out uint fcType))
                {
                    // The FcType code gives both mode and width: 1 is single-word frequency, 2
                    // single-word period, 3 double-word frequency and 4 double-word period. Any
                    // other code leaves both fields untouched.
                    switch (fcType)
                    {
                        case 1:
                            counter.Configured = FastCounterConfigurationEnum.Freq;
                            counter.UseDoubleWord = false;
                            break;
                        case 2:
                            counter.Configured = FastCounterConfigurationEnum.Period;
                            counter.UseDoubleWord = false;
                            break;
                        case 3:
                            counter.Configured = FastCounterConfigurationEnum.Freq;
                            counter.UseDoubleWord = true;
                            break;
                        case 4:
                            counter.Configured = FastCounterConfigurationEnum.Period;
                            counter.UseDoubleWord = true;
                            break;
                        default:
                            continue;
                    }
                }
                else if (childNode.Name == "ModifyFlag" && int.TryParse(childNode.InnerText, out int modifyFlag))
                {
                    // Unlike timers and counters, this branch never sets Adjustable. Its only
                    // effect is the information message for code 0 outside an upload.
                    switch (modifyFlag)
                    {
                        case 0:
                            if (!_fromUpload)
                            {
                                _report.Add(new ReportMessage(
                                    DeviceMessageLevel.Information,
                                    string.Format(LocalizationResources.AdjustableNotSupported, LocalizationResources.FastCounter, index),
                                    true));
                            }
                            break;
                        case 1:
                            break;
                        default:
                            continue;
                    }
                }
            }
        }


        /// <summary>
        /// Sets the type of one register, picked by LFIndex. Only the LFType child is read: 0 gives
        /// RightJustifier, 1 gives LeftJustifier, and other values or children are ignored.
        /// </summary>
        private static void ParseRegister(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;

            if (node == null || node["LFIndex"] == null || !int.TryParse(node["LFIndex"].InnerText, out index) || index < 0 || index >= projectDescriptor.SoftwareConfiguration.Registers.Count)
            {
                return;
            }

            Register register = projectDescriptor.SoftwareConfiguration.Registers[index];

            foreach (XmlNode childNode in node)
            {
                int lfType;

                if (childNode.Name == "LFType" && int.TryParse(childNode.InnerText, out lfType))
                {
                    switch (lfType)
                    {
                        case 0:
                            register.Type = RegisterTypeEnum.RightJustifier;
                            break;
                        case 1:
                            register.Type = RegisterTypeEnum.LeftJustifier;
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Fills one drum, picked by DRIndex, with its step count, the per-step bit pattern and
        /// each bit's output address. It then marks steps past the count as unavailable. Finally it
        /// records the drum's address as a usage on every output or memory bit it drives.
        /// </summary>
        private static void ParseDrum(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;
            if (node == null || node["DRIndex"] is null || !int.TryParse(node["DRIndex"].InnerText, out index)
                || index < 0 || index >= projectDescriptor.SoftwareConfiguration.Drums.Count)
            {
                return;
            }

            Drum drum = projectDescriptor.SoftwareConfiguration.Drums[index];

            // The counters advance only when a DrStep or DrBitj child is accepted. Steps and bits
            // are therefore filled in XML order, whatever other children sit between them.
            int stepIndex = 0;
            int bitIndex = 0;
            foreach (XmlNode childNode in node)
            {
                // The stored value is zero-based, so 0 to 7 becomes a step count of 1 to 8. For
                // example, 4 gives StepsNumber 5. Values of 8 or more are ignored, and the
                // previous count stays.
                if (childNode.Name == "DrNumStep" && ushort.TryParse(childNode.InnerText, out ushort stepNumber) && stepNumber < 8)
                {
                    drum.StepsNumber = (ushort)(stepNumber + 1);
                }
                else if (childNode.Name == "DrStep" && stepIndex < 8)
                {
                    ParseStepsForBitDrum(childNode, ref drum, stepIndex);
                    stepIndex++;
                }
                else if (childNode.Name == "DrBitj" && bitIndex < drum.Bits.Count && int.TryParse(childNode.InnerText, out int output))
                {
                    drum.Bits[bitIndex].Outputs = DecodeOutput(output, true);
                    bitIndex++;
                }

            }
            // Runs after all children are read, so the final StepsNumber applies wherever
            // DrNumStep appeared. With StepsNumber 5, steps 5, 6 and 7 of every bit become
            // unavailable. If DrNumStep is absent, the step count the drum already had is used.
            int i;
            foreach (BitForDrum bit in drum.Bits)
            {
                for (i = drum.StepsNumber; i < 8; i++)
                {
                    bit.Steps[i].Available = false;
                }
            }

            // Output strings are copied into a list first, and empty addresses are skipped, so
            // bits with no decoded output add no usage.
            foreach (string newOutput in drum.Bits
                .Where(bit => !string.IsNullOrEmpty(bit.Outputs))
                .Select(bit => bit.Outputs).ToList())
            {
                try
                {
                    // The address is looked up first among the CPU's digital outputs, then module
                    // by module among the extensions, stopping at the first match. Only if all of
                    // these miss does it fall back to memory bits. An address that matches nothing
                    // adds no usage.
                    DiscretOutput digitalOutput = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalOutputs.FirstOrDefault(output => output.Address == newOutput);
                    if (digitalOutput == null)
                    {
                        foreach (ModuleExtensionObject module in projectDescriptor.HardwareConfiguration.Plc.Extensions)
                        {
                            digitalOutput = module.DigitalOutputs.FirstOrDefault(output => output.Address == newOutput);
                            if (digitalOutput != null) break;
                        }
                    }
                    if (digitalOutput != null)
                        digitalOutput.AddUsage(drum.Address);
                    else
                    {
                        MemoryBit memoryBit = projectDescriptor.SoftwareConfiguration.MemoryBits.FirstOrDefault(output => output.Address == newOutput);
                        if (memoryBit != null)
                            memoryBit.AddUsage(drum.Address);
                    }
                }
                catch (NullReferenceException) { }
            }
        }

        /// <summary>
        /// Decodes a packed output reference using its top two bits (mask 0xC000). 0xC000 gives a
        /// memory bit, 0x8000 a %Q output, 0x4000 adds an information message to _report and
        /// returns an empty string, and 0 returns an empty string with no message.
        /// </summary>
        private static string DecodeOutput(int output, bool isFromDrum = false, bool isFromSCH = false)
        {
            string decodedOutput = string.Empty;

            var outputBit = (output & 0xC000);
            // Memory bit: the low 14 bits are the index. For example, 0xC005 decodes to "%M5".
            if (outputBit == 0xC000)
            {
                decodedOutput = "%M";
                int index = output & 0x3FFF;
                decodedOutput += index;
            }
            else if (outputBit == 0x8000)
            {
                // Output: bits 8–13 give the bit number and bits 3–7 the position. For example,
                // 0x8208 gives bit (0x0200 >> 8) = 2 and position (0x08 >> 3) = 1, which decodes
                // to "%Q1.2".
                decodedOutput = "%Q";
                int bit = (output & 0x3f00) >> 8;
                int position = (output & 0xf8) >> 3;
                decodedOutput += position + "." + bit;
            }
            else if (outputBit == 0x4000)
            {
                _report.Add(new ReportMessage(DeviceMessageLevel.Information, LocalizationResources.QANotSupported, true));
            }

            return decodedOutput;
        }

        /// <summary>
        /// Spreads one step's 16-bit mask across the drum's bits. Bit i of the value sets Used on
        /// step index of drum.Bits[i], so drum.Bits must hold at least 16 entries. For example, 5
        /// (binary 101) marks bits 0 and 2 as used in that step and clears the other 14. Text that
        /// does not parse as a ushort leaves every bit's step unchanged.
        /// </summary>
        private static void ParseStepsForBitDrum(XmlNode node, ref Drum drum, int index)
        {
            if (ushort.TryParse(node.InnerText, out ushort steps))
            {
                for (int i = 0; i < 16; i++)
                {
                    int stepUsed = (steps >> i) & 1;
                    drum.Bits[i].Steps[index].Used = stepUsed != 0 ? true : false;
                }
            }
        }


        /// <summary>
        /// Sets up one schedule block, picked by SchIndex. During an upload an explicit
        /// schConfigured flag is needed first. Otherwise the block is always marked configured.
        /// Both paths then need a decodable output bit before they read days and dates and record
        /// the usage.
        /// </summary>
        private static void ParseScheduleBlock(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;

            if (node == null || node["SchIndex"] == null || !int.TryParse(node["SchIndex"].InnerText, out index) || index < 0 || index >= projectDescriptor.SoftwareConfiguration.ScheduleBlocks.Count)
            {
                return;
            }

            ScheduleBlock scheduleBlock = projectDescriptor.SoftwareConfiguration.ScheduleBlocks[index];

            if(_fromUpload)
            {
                // During an upload a missing or non-numeric schConfigured leaves the block
                // completely untouched.
                if (node["schConfigured"] != null && int.TryParse(node["schConfigured"].InnerText, out int configured))
                {
                    // A value of 0 marks the block unconfigured and stops there. Any other number
                    // counts as configured.
                    if (configured == 0)
                    {
                        scheduleBlock.Configured = false;
                        return;
                    }
                    scheduleBlock.Configured = true;

                    // Without a readable SchOutBitType the method returns with Configured already
                    // set to true. In that case no days, dates or usage are recorded.
                    if (node["SchOutBitType"] != null && int.TryParse(node["SchOutBitType"].InnerText, out int schOutBit))
                    {
                        scheduleBlock.OutputBit = DecodeOutput(schOutBit, isFromSCH: true);
                    }
                    else
                    {
                        return;
                    }

                    // A missing or unreadable days value is skipped. It does not stop the date
                    // parsing that follows.
                    if (node["SchDaysOfWeek"] != null && int.TryParse(node["SchDaysOfWeek"].InnerText, out int schDaysOfWeek))
                    {
                        ParseDaysActivationForSchedukleBlock(scheduleBlock, schDaysOfWeek);
                    }

                    // The end date is parsed before the start date on both paths. Each helper is
                    // given the whole node and reads its own children.
                    ParseEndDateForScheduleBlock(node, scheduleBlock);
                    ParseStartDateForScheduleBlock(node, scheduleBlock);

                    // The usage is added only when the output bit was decoded, because every
                    // earlier exit returns before this line.
                    scheduleBlock.AddUsage(CommonResources.LocalizationResources.AutoConfigurationUsage);
                }
            }
            else
            {
                // Outside an upload no flag is checked. The block becomes configured even if the
                // output bit below then fails to parse.
                scheduleBlock.Configured = true;

                if (node["SchOutBitType"] != null && int.TryParse(node["SchOutBitType"].InnerText, out int schOutBit))
                {
                    scheduleBlock.OutputBit = DecodeOutput(schOutBit, isFromSCH: true);
                }
                else
                {
                    return;
                }

                if (node["SchDaysOfWeek"] != null && int.TryParse(node["SchDaysOfWeek"].InnerText, out int schDaysOfWeek))
                {
                    ParseDaysActivationForSchedukleBlock(scheduleBlock, schDaysOfWeek);
                }

                ParseEndDateForScheduleBlock(node, scheduleBlock);
                ParseStartDateForScheduleBlock(node, scheduleBlock);

                // As on the upload path, this is reached only after a successful output-bit parse.
                scheduleBlock.AddUsage(CommonResources.LocalizationResources.AutoConfigurationUsage);
            }

        }
    }
}
