using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// The state the importer keeps between the steps of one load, the texts it matches in
    /// instructions, and the parsing of the base I/O, pulse outputs, Ethernet port, expansions and
    /// cartridges of the software object list.
    /// </summary>
    public partial class TwidoProjectHelper
    {
        #region Constants

        /// <summary>
        /// Name of the regex group holding the number of a user function call ("UDF3").
        /// </summary>
        private const string udfIndex = "index";

        /// <summary>
        /// Suffix format added to a POU name that is already taken ("Name" gives "Name_1").
        /// </summary>
        private const string DefaultPouNameTemplate = "_{0}";

        /// <summary>
        /// Regex template matching exactly one of the given compiled addresses, with no letter,
        /// digit or address character glued to it.
        /// </summary>
        private const string UdfbAddressRegexTemplate = @"(?<![\w%.])(?:{0})(?![\w])";

        /// <summary>
        /// Start of a comment in IL.
        /// </summary>
        private const string CommentStartString = InstructionConstants.CommentStart;

        /// <summary>
        /// Memory word of a macro definition, relative to the function's base address ("%MW_3").
        /// </summary>
        private const string DynamicMwString = "%MW_";

        /// <summary>
        /// Format of an absolute memory word.
        /// </summary>
        private const string StaticMwString = "%MW{0}";

        /// <summary>
        /// Placeholder of a macro definition for the network address of the macro.
        /// </summary>
        private const string DynamicSymbolAddress = "%ADR";

        /// <summary>
        /// Placeholder of a macro definition for the first parameter of the call.
        /// </summary>
        private const string DynamicParameter1 = "%PAR1";

        /// <summary>
        /// Placeholder of a macro definition for the exchange instruction of the macro's port.
        /// </summary>
        private const string DynamicExchange = "EXCH_";

        /// <summary>
        /// Placeholder of a macro definition for the message block of the macro's port.
        /// </summary>
        private const string DynamicMessage = "%MSG_";

        /// <summary>
        /// Format of the exchange instruction of a port.
        /// </summary>
        private const string StaticExchange = "EXCH{0}";

        /// <summary>
        /// Format of the message block of a port.
        /// </summary>
        private const string StaticMessage = "%MSG{0}";

        #endregion

        #region Fields

        // Conversion report of the last load.
        private static List<ReportMessage> _report = new List<ReportMessage>();

        // Errors of the last load.
        private static List<ReportMessage> _errors = new List<ReportMessage>();

        // The project comes from an upload, not from a file.
        private static bool _fromUpload;

        // Thresholds of the high speed counters that are enabled.
        private static bool _hsc0Th0Enabled;
        private static bool _hsc0Th1Enabled;
        private static bool _hsc1Th0Enabled;
        private static bool _hsc1Th1Enabled;
        private static bool _hsc2Th0Enabled;
        private static bool _hsc2Th1Enabled;
        private static bool _hsc3Th0Enabled;
        private static bool _hsc3Th1Enabled;

        // Macros configured in the project.
        private static List<Macro> _macrosList = new List<Macro>();

        // Symbols by address, and symbols of grafcet steps by address.
        private static Dictionary<string, SymbolObject> _symbolsDictionary = new Dictionary<string, SymbolObject>();
        private static Dictionary<string, SymbolObject> _stepSymbolsDictionary = new Dictionary<string, SymbolObject>();

        // Code page of the texts of the project, and the encoding texts are read with.
        private static int _projectCodePage = 1252;
        private static Encoding _defaultEncoding = Encoding.GetEncoding(1252);

        private static XmlDocument _commXmlDoc;
        private static XmlDocument _driveXmlDoc;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the conversion report of the last load.
        /// </summary>
        public static List<ReportMessage> ConversionReport
        {
            get { return _report; }
        }

        /// <summary>
        /// Gets the errors of the last load.
        /// </summary>
        public static List<ReportMessage> ErrorsList
        {
            get { return _errors; }
        }

        /// <summary>
        /// Gets the library of communication macros (Comm.mdf in the program's folder), or null when
        /// it is missing.
        /// </summary>
        private static XmlDocument CommXmlDoc
        {
            get { return _commXmlDoc ?? (_commXmlDoc = LoadMacroLibrary(TwidoNodesName.CommMdfFileName)); }
        }

        /// <summary>
        /// Gets the library of drive macros (Drive.mdf in the program's folder), or null when it is
        /// missing.
        /// </summary>
        private static XmlDocument DriveXmlDoc
        {
            get { return _driveXmlDoc ?? (_driveXmlDoc = LoadMacroLibrary(TwidoNodesName.DriveMdfFileName)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads a macro library from the program's folder.
        /// </summary>
        private static XmlDocument LoadMacroLibrary(string fileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            XmlDocumentSecure document = new XmlDocumentSecure();
            document.Load(path);
            return document;
        }

        /// <summary>
        /// Tells whether bit <paramref name="bit"/> of <paramref name="value"/> is set.
        /// </summary>
        private static bool IsBitSet(int value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        /// <summary>
        /// Reads the integer text of a child node; false when absent or not a number.
        /// </summary>
        private static bool TryGetChildInt(XmlNode node, string childName, out int value)
        {
            value = 0;
            return node[childName] != null && int.TryParse(node[childName].InnerText, out value);
        }

        /// <summary>
        /// Collects the expansion modules of the software object list (built later by LoadDevices)
        /// and sets the cartridges.
        /// </summary>
        private static void ParseSwObjectForExpansionsAndCartridges(ProjectDescriptor projectDescriptor, XmlNode node, bool loadHardwareConfig)
        {
            if (node == null || !loadHardwareConfig)
            {
                return;
            }

            int index;
            switch (node.Name)
            {
                case TwidoNodesName.ExpansionModuleTag:
                    if (node[TwidoNodesName.ExpModulePartNumberTag] == null || !TryGetChildInt(node, TwidoNodesName.ExpModuleIndexTag, out index))
                    {
                        return;
                    }

                    string reference = node[TwidoNodesName.ExpModulePartNumberTag].InnerText.Trim();
                    ModuleExtensionObject module = new ModuleExtensionObject { Reference = reference, Index = index };
                    _tempModules.Add(module);

                    // The fallback mask of the outputs is applied by LoadDevices after an upload,
                    // keyed by the 1-based position of the module.
                    int mask;
                    if (_fromUpload && TryGetChildInt(node, TwidoNodesName.ExpModuleQfallBackTag, out mask) && mask >= 0)
                    {
                        _fallBackMaskDictionnary[_tempModules.Count] = (uint)mask;
                    }

                    break;

                case TwidoNodesName.cartridgeTag:
                    if (node[TwidoNodesName.CartridgeNameTag] == null || !TryGetChildInt(node, TwidoNodesName.CartridgeIndexTag, out index))
                    {
                        return;
                    }

                    string cartridgeReference = node[TwidoNodesName.CartridgeNameTag].InnerText.Trim();
                    if (!string.IsNullOrEmpty(cartridgeReference) && cartridgeReference != "$")
                    {
                        string message = Controllers.ModuleEditor.PlcHelper.AddCartridge(cartridgeReference, projectDescriptor, index, false);
                        if (!string.IsNullOrEmpty(message))
                        {
                            _report.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Reads the settings of the base digital inputs: filtering, latch and run/stop input.
        /// </summary>
        private static void ParseBaseDigitalInputs(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            IList<DiscretInput> inputs = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs;
            int value;
            if (TryGetChildInt(node, TwidoNodesName.BdiCaptureTag, out value))
            {
                // Bit n latches input n.
                for (int i = 0; i < inputs.Count && i < 32; i++)
                {
                    inputs[i].Latched = IsBitSet(value, i);
                }
            }

            if (TryGetChildInt(node, TwidoNodesName.BdiRunStopTag, out value))
            {
                // The value is the number of the run/stop input plus one; 0 means none.
                for (int i = 0; i < inputs.Count; i++)
                {
                    inputs[i].RunStop = value > 0 && i == value - 1;
                }
            }
        }

        /// <summary>
        /// Reads the fallback values of the base digital outputs (the output state mask of the node).
        /// </summary>
        private static void ParseBaseDigitalOutputs(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            IList<DiscretOutput> outputs = projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalOutputs;
            int mask;
            if (TryGetChildInt(node, TwidoNodesName.BdoOutputStatTag, out mask))
            {
                // Bit n gives the fallback value of output n.
                for (int i = 0; i < outputs.Count && i < 32; i++)
                {
                    outputs[i].FallbackValue = IsBitSet(mask, i);
                }
            }
        }

        /// <summary>
        /// Reads a pulse (PLS) or pulse width modulation (PWM) generator onto its pulse output.
        /// </summary>
        private static void ParsePwmPls(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;
            IList<PulseTrainOutput> outputs = projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs;
            if (!TryGetChildInt(node, TwidoNodesName.PlsIndexTag, out index) || index < 0 || index >= outputs.Count)
            {
                return;
            }

            int type;
            PulseTrainOutput output = outputs[index];
            output.Type = TryGetChildInt(node, TwidoNodesName.PlsPwmTypeTag, out type) && type == 1 ? PtoTypeEnum.Pwm : PtoTypeEnum.Pls;
            output.Address = string.Format(Controllers.ModuleEditor.PlcHelper.GetAddressTemplateAccordingPtoType(output.Type, projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration, index), index);

            int preset;
            if (TryGetChildInt(node, TwidoNodesName.PresetValueTag, out preset) && preset >= ushort.MinValue && preset <= ushort.MaxValue)
            {
                output.Preset = (ushort)preset;
            }
        }

        /// <summary>
        /// Reads a pulse train output (PTO) and its motion settings.
        /// </summary>
        private static void ParsePto(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            int index;
            IList<PulseTrainOutput> outputs = projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs;
            if (!TryGetChildInt(node, TwidoNodesName.FreqGenIndexTag, out index) || index < 0 || index >= outputs.Count)
            {
                return;
            }

            PulseTrainOutput output = outputs[index];
            output.Type = PtoTypeEnum.Pto;
            output.Address = string.Format(Controllers.ModuleEditor.PlcHelper.GetAddressTemplateAccordingPtoType(output.Type, projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration, index), index);
            if (output.PtoObject == null)
            {
                return;
            }

            int value;
            if (TryGetChildInt(node, TwidoNodesName.PtoSoftwareLimitsEnableTag, out value))
            {
                output.PtoObject.SoftwareLimitsEnable = value != 0;
            }

            if (TryGetChildInt(node, TwidoNodesName.PtoSoftwareLowLimitTag, out value))
            {
                output.PtoObject.SoftwareLowLimit = value;
            }

            if (TryGetChildInt(node, TwidoNodesName.PtoSoftwareHighLimitTag, out value))
            {
                output.PtoObject.SoftwareHighLimit = value;
            }

            uint velocity;
            if (node[TwidoNodesName.PtoMaximumVelocityTag] != null && uint.TryParse(node[TwidoNodesName.PtoMaximumVelocityTag].InnerText, out velocity))
            {
                output.PtoObject.MaximumVelocity = velocity;
            }

            if (node[TwidoNodesName.PtoStartVelocityTag] != null && uint.TryParse(node[TwidoNodesName.PtoStartVelocityTag].InnerText, out velocity))
            {
                output.PtoObject.StartVelocity = velocity;
            }

            if (node[TwidoNodesName.PtoStopVelocityTag] != null && uint.TryParse(node[TwidoNodesName.PtoStopVelocityTag].InnerText, out velocity))
            {
                output.PtoObject.StopVelocity = velocity;
            }

            if (node[TwidoNodesName.PtoMaximumAccelerationTag] != null && uint.TryParse(node[TwidoNodesName.PtoMaximumAccelerationTag].InnerText, out velocity))
            {
                output.PtoObject.MaximumAcceleration = velocity;
            }

            if (node[TwidoNodesName.PtoMaximumDecelerationTag] != null && uint.TryParse(node[TwidoNodesName.PtoMaximumDecelerationTag].InnerText, out velocity))
            {
                output.PtoObject.MaximumDeceleration = velocity;
            }

            if (node[TwidoNodesName.PtoFastStopDecelerationTag] != null && uint.TryParse(node[TwidoNodesName.PtoFastStopDecelerationTag].InnerText, out velocity))
            {
                output.PtoObject.FastStopDeceleration = velocity;
            }

            if (TryGetChildInt(node, TwidoNodesName.PtoRefInputEnableTag, out value))
            {
                output.PtoObject.RefInputEnable = value != 0;
            }

            if (TryGetChildInt(node, TwidoNodesName.PtoProbeInputEnableTag, out value))
            {
                output.PtoObject.ProbeInputEnable = value != 0;
            }
        }

        /// <summary>
        /// Reads the address of the Ethernet port. "$" marks a value that is not set.
        /// </summary>
        private static void ParseEthernet(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            var ethernet = projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration;
            if (ethernet == null)
            {
                return;
            }

            foreach (XmlNode childNode in node)
            {
                if (string.IsNullOrEmpty(childNode.InnerText) || childNode.InnerText == "$")
                {
                    continue;
                }

                switch (childNode.Name)
                {
                    case TwidoNodesName.etherportIPTag:
                        ethernet.IpAddress = childNode.InnerText;
                        break;
                    case TwidoNodesName.etherportSubmaskTag:
                        ethernet.SubnetMask = childNode.InnerText;
                        break;
                    case TwidoNodesName.etherportGatewayTag:
                        ethernet.GatewayAddress = childNode.InnerText;
                        break;
                }
            }
        }

        #endregion
    }
}
