/*
 * Reads elements of a Twido project XML file into SoMachine Basic project entities: SMS, RTC and
 * data logging function block settings, EthernetIP adaptor and Modbus mapping settings, Modbus I/O
 * scanner links and macro definitions. Each parser looks for optional child elements, and most
 * values are applied only when the text parses as an integer, so a missing or malformed element
 * leaves the existing value in place. Function block parsers mark a block as used when the shared
 * AddFunctionBlockUsage flag is set. Macro parsing runs from the list to each configuration to
 * each instance and fills the shared static _macrosList, which ParseMacrosList recreates. CANopen
 * macros also add a warning to the shared _report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Core = JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using Entities = JaldeMex.Automation.SoMachineBasic.Entities;
using LanguageModel = JaldeMex.Automation.SoMachineBasic.LanguageModel;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// class handling Twido project creation
    /// </summary>
    public partial class TwidoProjectHelper
    {
        #region Private Methods

        /// <summary>
        /// The SMS block is chosen by position among function blocks whose type id equals the
        /// node's element name, ignoring case. A missing or non-numeric SmsIndex returns with
        /// nothing changed.
        /// </summary>
        private static void ParseSmsFunctionBlock(Entities.ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // The query is lazy and is only run when ElementAtOrDefault walks it below.
            var fbs = projectDescriptor.SoftwareConfiguration.FunctionBlocks.Where(item => string.Equals(node.Name, item.FbTypeId, StringComparison.OrdinalIgnoreCase));
            if (node["SmsIndex"] == null) return;

            int smsIndex;
            if (!int.TryParse(node["SmsIndex"].InnerText, out smsIndex)) return;
            
            // ElementAtOrDefault gives null for any position outside the matches, so an SmsIndex
            // of 3 with two matching blocks returns at the null check. The direct cast throws
            // InvalidCastException if the block found at that position is not a SendRecvSMS.
            var smsFb = (Entities.PLCObjects.FunctionBlocks.Com.SendRecvSMS)fbs.ElementAtOrDefault(smsIndex);

            if (smsFb == null) return;

            // The block is marked used once it is found, even if none of the parameter elements
            // below are present.
            if (AddFunctionBlockUsage)
            {
                smsFb.AddUsage("Used");
            }
            // Each parameter uses the same pattern: if the element is absent or its text is not an
            // integer, the block's current value is kept.
            if (node["SmsValueA"] != null)
            {
                int outVar;
                if (int.TryParse(node["SmsValueA"].InnerText, out outVar )) smsFb.ValueA.Value = outVar;
            }

            if (node["SmsValueB"] != null)
            {
                int outVar;
                if (int.TryParse(node["SmsValueB"].InnerText, out outVar)) smsFb.ValueB.Value = outVar;
            }

            if (node["SmsPhoneMask"] != null)
            {
                int outVar;
                if (int.TryParse(node["SmsPhoneMask"].InnerText, out outVar)) smsFb.MaskPhone.Value = outVar;
            }

            if (node["SmsStringIndex"] != null)
            {
                int outVar;
                if (int.TryParse(node["SmsStringIndex"].InnerText, out outVar )) smsFb.TableIndex.Value = outVar;
            }

            if (node["SmsTimeOut"] != null)
            {
                int outVar;
                if (int.TryParse(node["SmsTimeOut"].InnerText, out outVar )) smsFb.Timeout.Value = outVar;
            }

            if (node["SmsLink"] != null)
            {
                int outVar;
                // The parsed integer is cast straight to FBComLinkParameterEnums, so the number in
                // the file is stored as the enum's underlying value.
                if (int.TryParse(node["SmsLink"].InnerText, out outVar)) smsFb.Link.Value = (FBComLinkParameterEnums)outVar;
            }
        }

        private static void ParseEthernetIpAdaptor(EthernetIpEntity ethernetIpEntity, XmlNode node)
        {
            // The adaptor is enabled whenever this node is parsed, before any of its child values
            // are read. IWE values map to the input assembly and QWE values map to the output
            // assembly.
            ethernetIpEntity.EthernetIpEnabled = true;

            if (node["EthIpIWEInstance"] != null)
            {
                int outVar;
                if (int.TryParse(node["EthIpIWEInstance"].InnerText, out outVar)) ethernetIpEntity.InputAssemblyInstance = outVar;
            }
            if (node["EthIpQWEInstance"] != null)
            {
                int outVar;
                if (int.TryParse(node["EthIpQWEInstance"].InnerText, out outVar)) ethernetIpEntity.OutputAssemblyInstance = outVar;
            }
            if (node["EthIpNumberOfIWE"] != null)
            {
                int outVar;
                if (int.TryParse(node["EthIpNumberOfIWE"].InnerText, out outVar)) ethernetIpEntity.InputAssemblySize = outVar;
            }
            if (node["EthIpNumberOfQWE"] != null)
            {
                int outVar;
                if (int.TryParse(node["EthIpNumberOfQWE"].InnerText, out outVar)) ethernetIpEntity.OutputAssemblySize = outVar;
            }
        }

        private static void ParseModbusMapping(ModbusEntity modbusEntity, XmlNode node)
        {
            // The server is enabled whenever this node is parsed, whatever its children contain.
            modbusEntity.ModbusServerEnabled = true;

            if (node["ModbusMappingUnitId"] != null)
            {
                int outVar;
                if (int.TryParse(node["ModbusMappingUnitId"].InnerText, out outVar))
                {
                    // A unit id of 0 is stored as null, so "0" gives null and "5" gives 5.
                    modbusEntity.UnitId = outVar == 0 ? (int?)null : outVar;
                }
            }
            if (node["ModbusMappingNumberOfIWM"] != null)
            {
                int outVar;
                // The IWM count goes to HoldingRegister and the QWM count goes to InputRegister.
                if (int.TryParse(node["ModbusMappingNumberOfIWM"].InnerText, out outVar)) modbusEntity.HoldingRegister = outVar;
            }
            if (node["ModbusMappingNumberOfQWM"] != null)
            {
                int outVar;
                if (int.TryParse(node["ModbusMappingNumberOfQWM"].InnerText, out outVar)) modbusEntity.InputRegister = outVar;
            }
        }

        /// <summary>
        /// Only the last ModbusIoScanManager among its siblings is applied. For earlier siblings
        /// the method just increments the caller's instanceIndex through ref. With three siblings,
        /// calls at index 0 and 1 increment it, and the call at index 2 matches Count - 1 and
        /// configures the scanner.
        /// </summary>
        private static void ParseModbusIoScanner(PlcEntity plc, XmlNode node, ref int instanceIndex)
        {
            // If the node has no parent, or the sibling lookup returns null, the node is treated
            // as the last one.
            var lastModbusManager = true;
            if (node.ParentNode != null)
            {
                var sourceModbusManagers = node.ParentNode.SelectNodes("ModbusIoScanManager");
                if (sourceModbusManagers != null)
                {
                    lastModbusManager = instanceIndex == sourceModbusManagers.Count - 1;
                }
            }

            if (lastModbusManager)
            {
                IoScannerEntityBase ioScannerEntity = null;
                var linkIndex = 0;
                // Link 1 selects the CPU's additional serial line, 2 selects cartridge 1 and 3
                // selects cartridge 2. Link 4 selects the Ethernet Modbus TCP slave. Any other
                // number falls to the main serial line, and so does a listed link whose
                // configuration is null. A missing or unparsable element leaves ioScannerEntity
                // null, so no devices are added.
                if (node["ModbusIoScanManagerLinkIndex"] != null)
                {
                    if (int.TryParse(node["ModbusIoScanManagerLinkIndex"].InnerText, out linkIndex))
                    {
                        if (linkIndex == 1 && plc.Cpu.AdditionalSerialLineConfiguration != null)
                        {
                            ioScannerEntity = plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity;
                            // Each serial line chosen here is switched to Modbus serial master so
                            // that it can scan the devices added below.
                            plc.Cpu.AdditionalSerialLineConfiguration.Protocol = Entities.PLCObjects.SerialLine.Protocol.MODBUS_SERIAL_MASTER;
                        }
                        else if (linkIndex == 2 && plc.Cartridge1.AdditionalSerialLineConfiguration != null)
                        {
                            ioScannerEntity = plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity;
                            plc.Cartridge1.AdditionalSerialLineConfiguration.Protocol = Entities.PLCObjects.SerialLine.Protocol.MODBUS_SERIAL_MASTER;
                        }
                        else if (linkIndex ==3 && plc.Cartridge2.AdditionalSerialLineConfiguration != null)
                        {
                            ioScannerEntity = plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity;
                            plc.Cartridge2.AdditionalSerialLineConfiguration.Protocol = Entities.PLCObjects.SerialLine.Protocol.MODBUS_SERIAL_MASTER;
                        }
                        else if (linkIndex == 4 && plc.Cpu.EthernetConfiguration.ModbusTcpSlave != null)
                        {
                            // The Ethernet link has no protocol set here.
                            ioScannerEntity = plc.Cpu.EthernetConfiguration.ModbusTcpSlave;
                        }
                        else
                        {
                            ioScannerEntity = plc.SerialLineConfiguration.IoScannerEntity;
                            plc.SerialLineConfiguration.Protocol = Entities.PLCObjects.SerialLine.Protocol.MODBUS_SERIAL_MASTER;
                        }
                    }
                }

                int amount;
                // Devices are added only if a scanner was chosen and the device count parses. A
                // count of zero or less leaves the loop empty.
                if (ioScannerEntity != null && node["ModbusIoScanManagerNbDevices"] != null && int.TryParse(node["ModbusIoScanManagerNbDevices"].InnerText, out amount))
                {
                    for (var i = 0; i < amount; i++)
                    {
                        // For link 4 the loop adds nothing, so the TCP slave gets no devices from
                        // this count.
                        if (linkIndex != 4)
                        {
                            // Devices are numbered from 0 and named with the localized device word
                            // plus the number, so a count of 2 gives "Device 0" and "Device 1".
                            ioScannerEntity.Devices.Add(new SerialLineIoScannerDeviceEntity(null)
                                {
                                    DeviceId = i,
                                    Name = Business.Resources.LocalizationResources.Device + " " + i
                                });
                        }
                    }
                }
            }
            else
            {
                instanceIndex++;
            }
        }

        /// <summary>
        /// function to parse RTC function block in XML project file (.sta).
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="node">XML node to parse</param>
        private static void ParseRtcFunctionBlock(Entities.ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // Every function block whose type id is RtcFunctionBlock, ignoring case, is handed to
            // the generic parameter parser together with the node.
            var fbs = projectDescriptor.SoftwareConfiguration.FunctionBlocks.Where(item => string.Equals(item.FbTypeId, "RtcFunctionBlock", StringComparison.OrdinalIgnoreCase));
            ParseGenericFunctionBlockParameter(fbs, node);
        }

        /// <summary>
        /// function to parse data logging function block in XML project file (.sta).
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="node">XML node to parse</param>
        private static void ParseDatalogFunctionBlock(Entities.ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // The Index must parse and lie from 0 up to, but not including, the number of blocks
            // whose type id is DataLogging. Otherwise the node is ignored.
            if (node == null ||
                node["Index"] == null ||
                !int.TryParse(node["Index"].InnerText, out int index) ||
                index < 0 ||
                index >= projectDescriptor.SoftwareConfiguration.FunctionBlocks.Count(item => string.Equals(item.FbTypeId, "DataLogging", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            // The range check counts blocks by type id, but this lookup matches the Index
            // property, so First throws InvalidOperationException if no DataLoggingBlock carries
            // that index.
            var dataLogBlock = projectDescriptor.SoftwareConfiguration.FunctionBlocks.OfType<Entities.PLCObjects.FunctionBlocks.DataLogging.DataLoggingBlock>().First(item => item.Index == index);

            if (node["DataLogType"] != null)
            {
                // Only the text "1" selects Append. Any other text, including an empty element,
                // selects Rolling.
                dataLogBlock.DataLoggingType = node["DataLogType"].InnerText == "1" ? JaldeMex.Automation.SoMachineBasic.Common.CommonCore.DataLoggingType.Append : JaldeMex.Automation.SoMachineBasic.Common.CommonCore.DataLoggingType.Rolling;
            }
            if (node["DataLogTimeStamp"] != null)
            {
                // Only the text "1" turns on the date and time stamp.
                dataLogBlock.AddDateTime = node["DataLogTimeStamp"].InnerText == "1";
            }
            if (node["DataLogMaxFileSize"] != null)
            {
                if (int.TryParse(node["DataLogMaxFileSize"].InnerText, out int maxFileSize))
                {
                    dataLogBlock.MaxFileSize = maxFileSize;
                }
            }
            // Usage is recorded once the block is found, whether or not any settings were present.
            if (AddFunctionBlockUsage)
            {
                dataLogBlock.AddUsage("Used");
            }
        }

        #region Macros

        private static void ParseMacrosList(XmlNode node)
        {
            // The shared list is replaced on each call, so macros from an earlier parse are
            // dropped. Only MacCfg children are read.
            _macrosList = new List<Macro>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Get each macro configuration
                if (childNode.Name == "MacCfg")
                {
                    ParseMacroConfiguration(childNode);
                }
            }
        }

        private static void ParseMacroConfiguration(XmlNode node)
        {
            // Only MacInstance children are parsed. Each valid instance adds one macro to the
            // shared list.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "MacInstance")
                {
                    ParseMacroInstanceConfiguration(childNode);
                }
            }
        }

        private static void ParseMacroInstanceConfiguration(XmlNode node)
        {
            var macro = new Macro();

            uint macNumber;
            uint macNetwork;
            ushort macNetworkAddress;
            // An instance needs a MacNumber, a MacNetwork from 1 to 4 and a MacNetworkAddress that
            // fits a ushort (0 to 65535). If any of these fails, the macro is skipped without a
            // report.
            if (node["MacNumber"] == null || !uint.TryParse(node["MacNumber"].InnerText, out macNumber) || node["MacNetwork"] == null || !uint.TryParse(node["MacNetwork"].InnerText, out macNetwork) || macNetwork < 1 || macNetwork > 4
                || node["MacNetworkAddress"] == null || !ushort.TryParse(node["MacNetworkAddress"].InnerText, out macNetworkAddress))
            {
                //In this case, the file is corrupted
                return;
            }
            macro.Number = macNumber;
            switch (macNetwork)
            {
                case 1:
                    macro.NetworkType = MacroNetworkTypeEnum.ModbusPort1;
                    break;
                case 2:
                    macro.NetworkType = MacroNetworkTypeEnum.ModbusPort2;
                    break;
                case 3:
                    // A CANopen macro adds a warning to the shared report but is still kept with
                    // the CanOpen network type.
                    _report.Add(new Core.UserNotification.ReportMessage(Core.UserNotification.DeviceMessageLevel.Warning, Resources.LocalizationResources.CANOpenMacroDetected, true));
                    macro.NetworkType = MacroNetworkTypeEnum.CanOpen;
                    break;
                case 4:
                    macro.NetworkType = MacroNetworkTypeEnum.Ethernet;
                    break;

            }
            macro.NetworkAddress = macNetworkAddress;

            String functionName;
            MacroFunction curMacroFunction;
            uint functionAddress;
            // Get each macro configuration
            foreach (XmlNode childNode in node.ChildNodes.Cast<XmlNode>().Where(childNode => childNode.Name == "MacFunction"))
            {
                //Get Function type
                if (childNode["MacFunctionName"] != null)
                {
                    functionName = childNode["MacFunctionName"].InnerText;
                    curMacroFunction = new MacroFunction
                    {
                        MacroFunctionType = GetFunctionTypeAccordingFunctionName(functionName)
                    };

                    if (curMacroFunction.MacroFunctionType != MacroFunctionTypeEnum.NotAMacro && childNode["MacFunctionAddress"] != null
                        && uint.TryParse(childNode["MacFunctionAddress"].InnerText, out functionAddress))
                    {
                        curMacroFunction.Address = functionAddress;
                        macro.FunctionList.Add(curMacroFunction);
                    }
                }
            }


            // The macro is added even when none of its functions were kept.
            _macrosList.Add(macro);
        }

        #endregion
        #endregion
    }
}
