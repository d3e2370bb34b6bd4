using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Text;
using System.Windows;
using System.Xml;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ChangeDevice;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.HardwareHelpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ModuleInfo;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Operand;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramExport;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Views;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using PlcBehavior = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Common.CommonWrapper.DslWrapperService.DslContract;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FeildBusManagers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IO;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.MemoryMapping;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Services;

using ICatalogueService = JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog.ICatalogueService;

using Microsoft.Practices.ServiceLocation;

using OpcMemoryManagementHelper = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.MemoryMapping.OpcMemoryManagementHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// TwidoProjectLoader manage the load of an xtwd file.
    /// </summary>
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Loads a project from a Twido XTWD project file.
        /// </summary>
        /// <param name="projectFileInfo">
        /// The xtwd FileInfo object
        /// </param>
        /// <param name="isProgramValid">
        /// Is Program Valid ?
        /// </param>
        /// <param name="projectDescriptor">
        /// The project object used to load informations from xtwd file.
        /// </param>
        /// <param name="loadHardwareConfig">
        /// The load Hardware Config
        /// </param>
        /// <param name="tm2Replacement">
        /// TM2 Replacement
        /// </param>
        /// <param name="fromUpload">
        /// From Upload.
        /// </param>
        /// <param name="updateProgramValidation">
        /// Update Program Validation
        /// </param>
        /// <param name="isXarFile">Is a XAR file?</param>
        /// <param name="hasModbusMaster">Project is imported from xtwr and has modbus master in PLC.</param>
        /// <param name="modemNameSlnb">The modem name.</param>
        /// <param name="initialFileName">The file name (in case xtwd was in a zip)</param>
        /// <param name="multiOperandInstructionsUpload">Object which store the multiple source and destination.</param>
        /// <returns>
        /// Returns the loaded ProjectDescriptor object.
        /// </returns>
        public static ProjectDescriptor LoadProjectFromTwidoFile(
            FileInfo projectFileInfo,
            out bool isProgramValid,
            ProjectDescriptor projectDescriptor,
            bool loadHardwareConfig,
            bool tm2Replacement = false,
            bool fromUpload = false,
            bool updateProgramValidation = true,
            bool isXarFile = false,
            List<string> hasModbusMaster = null,
            Tuple<string, string> modemNameSlnb = null,
            IMainView AttachedView = null,
            string initialFileName = null,
            IMultiOperandInstructionsUpload multiOperandInstructionsUpload = null)
        {
            // Clear
            using (InstructionValidatorManager programValidationManager = new InstructionValidatorManager(projectDescriptor))
            {
                // The importer keeps its state in static fields, so every flag, dictionary and
                // search must be reset at the start of each load. Otherwise results from the
                // previous import would leak into this one.
                SystemObjectInconsistency.ResetSearches();
                _containsNOZ = false;
                _containsEthModule = false;
                _containsNAC = false;
                _containsNAC232 = false;
                _isTwidoSoftProject = false;
                string projectName = string.Empty;
                string twidoProjectName = GetProjectName(projectFileInfo);
                _report = new List<ReportMessage>();

                _errors = new List<ReportMessage>();
                isProgramValid = true;
                IManagementLevelService managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

                // becomes true when hsc0 threshold0 is enabled
                _hsc0Th0Enabled = false;

                // becomes true when hsc0 threshold1 is enabled
                _hsc0Th1Enabled = false;

                // becomes true when hsc1 threshold0 is enabled
                _hsc1Th0Enabled = false;

                // becomes true when hsc1 threshold1 is enabled
                _hsc1Th1Enabled = false;

                // becomes true when hsc2 threshold0 is enabled
                _hsc2Th0Enabled = false;

                // becomes true when hsc2 threshold1 is enabled
                _hsc2Th1Enabled = false;

                // becomes true when hsc3 threshold0 is enabled
                _hsc3Th0Enabled = false;

                // becomes true when hsc3 threshold1 is enabled
                _hsc3Th1Enabled = false;

                // File loading
                if (projectFileInfo == null || projectDescriptor == null)
                {
                    Logger.LogError("Impossible to load the Twido project");
                    _report.Add(new ReportMessage(DeviceMessageLevel.Failed, LocalizationResources.ProjectNotOppened, true));
                    // A missing file or descriptor returns a new descriptor built with false, not
                    // null. Callers can tell this apart from the null returned for bad XML.
                    return new ProjectDescriptor(false);
                }

                _fromUpload = fromUpload;

                Logger.LogInfo("Start load Twido Project : " + projectFileInfo.FullName);

                // Manage the "--TM2" option
                _tm2Replacement = tm2Replacement;

                _hasMasterSerialLine = hasModbusMaster;

                // And the multiple operand index.
                _splitModulesIndex.Clear();

                // Initialize dictionary
                _symbolsDictionary = new Dictionary<string, SymbolObject>();
                _stepSymbolsDictionary = new Dictionary<string, SymbolObject>();
                _usedSubroutines = new Dictionary<uint, string>();

                // Points to resources node
                XmlNode resourcesNode = null;

                var productDescriptors = new List<Device>();

                _projectCodePage = 1252;
                _defaultEncoding = Encoding.GetEncoding(_projectCodePage);

                string twidoRefHardwareName = string.Empty;

                string xtwdFileName = projectFileInfo.FullName;
                if (!xtwdFileName.EndsWith("xtwd") && !xtwdFileName.EndsWith("twd"))
                {
                    // Any path that is not an xtwd or twd file is treated as a project folder. Its
                    // program file is expected at a fixed name inside a subfolder named after the
                    // project.
                    xtwdFileName = Path.Combine(projectFileInfo.Directory.FullName, twidoProjectName, "Twido1.xtwd");
                }

                // Get the conversion option.
                if (!fromUpload)
                {
                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.TwidoProjectNameConversion, initialFileName ?? projectFileInfo.Name), true));
                    _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.TwidoConvertedToMaxFunctionalLevel, managementLevelService.GetManagementLevelNumberVersion(managementLevelService.GetManagementLevelMax())), true));
                }

                if (File.Exists(xtwdFileName))
                {
                    var twidoXmlDocument = new XmlDocumentSecure();

                    try
                    {
                        using (var reader = new StreamReader(xtwdFileName))
                        {
                            var xmlData = reader.ReadToEnd();
                            // Line endings are normalized after conversion and before parsing, so
                            // every line ends with a single LF.
                            var data = ConvertTwidoFile(xmlData);
                            // Normalize line endings to a single LF character
                            data = data.Replace("\r\n", "\n");

                            twidoXmlDocument.LoadXml(data);
                        }
                    }
                    catch (XmlException e)
                    {
                        // That "Unsecured" exception is specific to this treatment.
                        if (!string.IsNullOrEmpty(e.Message) && XmlTextReaderSecure.IsDtdExceptionMessage(e.Message))
                        {
                            // DTD rejections from the secure reader are rethrown so the caller
                            // sees them. Every other XML or IO failure becomes a report entry and
                            // a null result.
                            throw;
                        }

                        Logger.LogDebug("Twido File (" + xtwdFileName + ") has not a correct XML format.");
                        _report.Add(new ReportMessage(DeviceMessageLevel.Failed, string.Format(LocalizationResources.XmlTwidoFileBadFormat, xtwdFileName), true));

                        return null;
                    }
                    catch (Exception)
                    {
                        Logger.LogDebug("Twido File (" + xtwdFileName + ") has not a correct XML format.");
                        _report.Add(new ReportMessage(DeviceMessageLevel.Failed, string.Format(LocalizationResources.XmlTwidoFileBadFormat, xtwdFileName), true));

                        return null;
                    }

                    // Only the two known root element names are accepted. Any other root is
                    // reported as an unexpected format, not as bad XML.
                    if (twidoXmlDocument.DocumentElement == null || (twidoXmlDocument.DocumentElement.Name != "TwidoApplication" && twidoXmlDocument.DocumentElement.Name != "KampaiApplication"))
                    {
                        Logger.LogDebug("Twido File (" + xtwdFileName + ") has not the excepted format.");
                        _report.Add(new ReportMessage(DeviceMessageLevel.Failed, string.Format(LocalizationResources.XmlTwidoFileUnexpectedFormat, xtwdFileName), true));

                        return null;
                    }

                    // The logo is looked up in a folder named after the file without its
                    // extension. Replace removes every occurrence of the extension text in the
                    // name, not just the trailing one.
                    string logoFile = Path.Combine(projectFileInfo.Directory.FullName, projectFileInfo.Name.Replace(projectFileInfo.Extension, string.Empty), "logo.bmp");
                    projectDescriptor.GlobalProperties.ProjectInformations.Photo = GetImageFromPath(logoFile);

                    foreach (XmlNode sectionNode in twidoXmlDocument.DocumentElement.ChildNodes)
                    {
                        switch (sectionNode.Name)
                        {
                            case "FileVersion":
                                continue;

                            case "CodePage":
                                if (!sectionNode.HasChildNodes) continue;

                                // A failed parse leaves _projectCodePage at 0, not 1252, because
                                // TryParse always writes its out argument. _defaultEncoding was
                                // already built from 1252 before the loop and is not rebuilt here.
                                int.TryParse(sectionNode.FirstChild.Value, out _projectCodePage);
                                continue;

                            case "SymbolTable":
                                ParseSymbolsTable(sectionNode);
                                continue;

                            case "Resources":
                                // Points to resources node
                                resourcesNode = sectionNode;

                                // GlobalFlags is read in this first pass, while the other AppTable
                                // entries are read after all sections. This lets CPU behaviour be
                                // set before the Program and Context sections that may follow.
                                foreach (XmlNode node in resourcesNode.ChildNodes)
                                {
                                    if (node.Name != "AppTable") continue;

                                    foreach (XmlNode appTableSubNode in node.ChildNodes)
                                    {
                                        if (appTableSubNode.Name == "GlobalFlags" && appTableSubNode.InnerText != null)
                                        {
                                            int result;
                                            if (int.TryParse(appTableSubNode.InnerText, out result))
                                            {
                                                // Bit0 is the reset fallback Bit1-Bit2 is the string end character. Two bits are needed to hold four such cases where currently only three are used
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.MaintainOnFallback = (result & 1) == 1;
                                                // Bits 1 and 2 form a two-bit field for the string
                                                // end character, so masking with 0x6 and shifting
                                                // right by one gives 0 to 3. For example,
                                                // GlobalFlags 5 (binary 101) keeps
                                                // MaintainOnFallback true and yields field value 2,
                                                // which is EndChars0Length. Values 0 and 3 both fall
                                                // to NoEndChar.
                                                switch ((result & 0x6) >> 1)
                                                {
                                                    case 1:
                                                        projectDescriptor.SoftwareConfiguration.CpuBehavior.StringEndChar = PlcBehavior.StringEndChars.EndChar0;
                                                        break;

                                                    case 2:
                                                        projectDescriptor.SoftwareConfiguration.CpuBehavior.StringEndChar = PlcBehavior.StringEndChars.EndChars0Length;
                                                        break;

                                                    default:
                                                        projectDescriptor.SoftwareConfiguration.CpuBehavior.StringEndChar = PlcBehavior.StringEndChars.NoEndChar;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                continue;

                            case "Program":
                                if (xtwdFileName.EndsWith(".twd"))
                                {
                                    _isTwidoSoftProject = true;

                                    // Convert to xtwd format.
                                    XmlNode node = AddSectionTagForTwd(twidoXmlDocument, sectionNode);

                                    // A .twd program is first wrapped by AddSectionTagForTwd so it
                                    // has the xtwd section layout, and is parsed with no
                                    // PlcObjects. Only the xtwd branch passes a PlcObjects built
                                    // from the descriptor.
                                    ParseProgram(projectDescriptor, multiOperandInstructionsUpload, programValidationManager, node, null);
                                }
                                else
                                {
                                    ParseProgram(projectDescriptor, multiOperandInstructionsUpload, programValidationManager, sectionNode, new PlcObjects(projectDescriptor, null));
                                }

                                continue;

                            case "Context":
                                ParseContext(projectDescriptor, sectionNode);

                                continue;

                            // Twido upload treatment.
                            case "TwidoDisconnection":
                                ParseTwidoConnection(projectDescriptor, sectionNode);
                                continue;

                            default:
                                continue;
                        }
                    }

                    // Read Application Table Node
                    XmlNode swObjNode = null;
                    XmlNode kwNode = null;
                    XmlNode modemNode = null;

                    if (resourcesNode != null)
                    {
                        foreach (XmlNode node in resourcesNode.ChildNodes)
                        {
                            // The modem node is ignored for uploads, so ParseModemInfo only runs
                            // for file imports.
                            if (!_fromUpload && node.Name == "MODEM")
                            {
                                modemNode = node;
                            }

                            if (node.Name == "KWTable")
                            {
                                kwNode = node;
                                continue;
                            }

                            if (node.Name == "SwObjList")
                            {
                                swObjNode = node;
                                continue;
                            }

                            // Macro definitions are parsed here, after the Program section, so
                            // ProjectContainsMacro later sees both.
                            if (node.Name == "MacCfgList")
                            {
                                ParseMacrosList(node);
                                continue;
                            }

                            if (node.Name != "AppTable") continue;

                            foreach (XmlNode appTableSubNode in node.ChildNodes)
                            {
                                switch (appTableSubNode.Name)
                                {
                                    case "AppSignature":
                                        uint signature;
                                        // A signature that is not numeric becomes 0, because
                                        // TryParse writes 0 on failure.
                                        uint.TryParse(appTableSubNode.InnerText, out signature);
                                        projectDescriptor.Signature = signature;
                                        break;

                                    case "HardwarePartNumber":
                                        twidoRefHardwareName = appTableSubNode.InnerText;
                                        // Whether the reference contains E40 decides, for
                                        // HWOptionsPartNumber below, if an Ethernet option gets
                                        // the warning instead of the information message. So
                                        // HardwarePartNumber must come before HWOptionsPartNumber
                                        // in the AppTable for the check to see the current
                                        // project's value. Otherwise it sees the value left from
                                        // the previous load.
                                        _isTwidoRefWithEth = twidoRefHardwareName.Contains("E40"); // Do not add other ref value in order to protect from refactor
                                        break;

                                    case "HWOptionsPartNumber":
                                        // The checks run in a fixed order and stop at the first
                                        // match. The 499TWD match wins over NAC, NAC over NOZ, and
                                        // only when none of them match is the serial medium set
                                        // from a 232 or 485 substring. The serial medium is also
                                        // set only when the CPU already has an additional serial
                                        // line configuration.
                                        if ((appTableSubNode.InnerText).Contains("499TWD"))
                                        {
                                            _containsEthModule = true;
                                            if (!_isTwidoRefWithEth)
                                            {
                                                _report.Add(new ReportMessage(DeviceMessageLevel.Information, LocalizationResources.EthModuleFound, true));
                                            }
                                            else
                                            {
                                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.EthModuleFoundOnEthRef, true));
                                            }
                                        }
                                        else if (appTableSubNode.InnerText.Contains("NAC"))
                                        {
                                            _containsNAC = true;
                                            if (appTableSubNode.InnerText.Contains("NAC232"))
                                            {
                                                _containsNAC232 = true;
                                            }

                                            _report.Add(new ReportMessage(DeviceMessageLevel.Information, LocalizationResources.NACModuleFound, true));
                                        }
                                        else if (appTableSubNode.InnerText != null && appTableSubNode.InnerText.Contains("NOZ"))
                                        {
                                            _containsNOZ = true;
                                            _report.Add(new ReportMessage(DeviceMessageLevel.Information, LocalizationResources.NOZModuleFound, true));
                                        }
                                        else if (projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null)
                                        {
                                            if (appTableSubNode.InnerText.Contains("232"))
                                            {
                                                projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.PhysicalMedium = PhysicalMedium.RS232;
                                            }
                                            else if (appTableSubNode.InnerText.Contains("485"))
                                            {
                                                projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.PhysicalMedium = PhysicalMedium.RS485;
                                            }
                                        }

                                        break;

                                    case "HWNCOptionPartNumber":
                                        if (appTableSubNode.InnerText != null && appTableSubNode.InnerText.Contains("TWDXCPODC"))
                                        {
                                            _report.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.TWDXCPODCModuleFound, true));
                                        }

                                        break;

                                    case "HWNCLeftModulePartNumber":
                                        if (appTableSubNode.InnerText != null)
                                        {
                                            if (appTableSubNode.InnerText.Contains("NOZ"))
                                            {
                                                _containsNOZ = true;
                                                _report.Add(new ReportMessage(DeviceMessageLevel.Information, LocalizationResources.NOZModuleFound, true));
                                            }
                                            else if (appTableSubNode.InnerText.Contains("TWDXCPODM"))
                                            {
                                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.TWDXCPODMModuleFound, true));
                                            }
                                        }

                                        break;

                                    case "AppMaxCycleTime":
                                        // AppMaxCycleTime and AppMinCycleTime use int.Parse, so
                                        // non-numeric text throws instead of being skipped like
                                        // the other entries.
                                        projectDescriptor.SoftwareConfiguration.CpuBehavior.WatchdogPeriod = int.Parse(appTableSubNode.InnerText);
                                        break;

                                    case "AppMinCycleTime":
                                        int sheduletime = int.Parse(appTableSubNode.InnerText);
                                        // A minimum cycle of 0 means cyclic scan. Any other value
                                        // switches to periodic scan with that period, for example
                                        // 20 sets PeriodScan to 20.
                                        if (sheduletime == 0)
                                        {
                                            projectDescriptor.SoftwareConfiguration.MastTask.UsePeriodScanMode = false;
                                        }
                                        else
                                        {
                                            projectDescriptor.SoftwareConfiguration.MastTask.UsePeriodScanMode = true;
                                            projectDescriptor.SoftwareConfiguration.MastTask.PeriodScan = sheduletime;
                                        }

                                        break;

                                    case "CompatibilityFlags":

                                        // We have to create in technical manner a functional manager level.
                                        projectDescriptor.ManagementLevel = managementLevelService.GetManagementLevelMax();

                                        // if import from XTWR.
                                        if (fromUpload && int.TryParse(appTableSubNode.InnerText, out int functionalLevelInt))
                                        {
                                            // Unknown functional level are not managed.
                                            if (!Enum.IsDefined(typeof(ManagementLevel), functionalLevelInt))
                                            {
                                                throw new InvalidOperationException(string.Format("The Functionnal level {0}, gets from upload, can not be managed", functionalLevelInt));
                                            }

                                            projectDescriptor.ManagementLevel = (ManagementLevel)functionalLevelInt;
                                        }

                                        break;

                                    case "Autoload":
                                        if (!_fromUpload)
                                        {
                                            int autoLoad = int.Parse(appTableSubNode.InnerText);
                                            if (autoLoad == 1)
                                            {
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.StartingMode = PlcBehavior.StartingModes.Auto;
                                            }
                                            else if (autoLoad == 0)
                                            {
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.StartingMode = PlcBehavior.StartingModes.Identical;
                                            }
                                        }
                                        else
                                        {
                                            // An upload maps 0 to Empty, 2 to Identical and 3 to
                                            // Auto_Manual_Ehhanced, while a file import maps 0 to
                                            // Identical. Any value outside these leaves
                                            // StartingMode unchanged. int.Parse throws on
                                            // non-numeric text in both branches, and that
                                            // exception is not caught in this method.
                                            if (int.Parse(appTableSubNode.InnerText) == 1)
                                            {
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.StartingMode = PlcBehavior.StartingModes.Auto;
                                            }
                                            else if (int.Parse(appTableSubNode.InnerText) == 0)
                                            {
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.StartingMode = PlcBehavior.StartingModes.Empty;
                                            }
                                            else if (int.Parse(appTableSubNode.InnerText) == 2)
                                            {
                                                // if XTWR write connected device
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.StartingMode = PlcBehavior.StartingModes.Identical;
                                            }
                                            else if (int.Parse(appTableSubNode.InnerText) == 3)
                                            {
                                                projectDescriptor.SoftwareConfiguration.CpuBehavior.StartingMode = PlcBehavior.StartingModes.Auto_Manual_Ehhanced;
                                            }
                                        }

                                        break;

                                    case "FastPeriodScanTime":
                                        if (appTableSubNode.InnerText != null)
                                        {
                                            int shedulefasttime;
                                            if (int.TryParse(appTableSubNode.InnerText, out shedulefasttime))
                                                projectDescriptor.SoftwareConfiguration.FastTask.Period = shedulefasttime;
                                        }

                                        break;

                                    case "AppName":
                                        // "$" marks an empty name in the file. The name is only
                                        // used for uploads; file imports take the file-based
                                        // project name instead.
                                        if (appTableSubNode.InnerText != "$")
                                        {
                                            projectName = appTableSubNode.InnerText;
                                        }

                                        break;

                                    case "ObjectMemoryAllocationConfig":
                                        if (appTableSubNode.InnerText != null)
                                        {
                                            int allocationFlags;
                                            if (int.TryParse(appTableSubNode.InnerText, out allocationFlags))
                                            {
                                                ApplyMemoryAllocationFromMask(projectDescriptor, allocationFlags);
                                            }
                                        }

                                        break;

                                    case "Protection":
                                        if (appTableSubNode.InnerText != null)
                                        {
                                            int protectionFlag;
                                            if (int.TryParse(appTableSubNode.InnerText, out protectionFlag))
                                            {
                                                if (_fromUpload)
                                                {
                                                    // An uploaded file keeps protection as bit flags:
                                                    // bit 0 (mask 1) turns application protection on and
                                                    // bit 4 (mask 16) turns download protection on. For
                                                    // example, 17 sets both and 16 sets only
                                                    // DownloadActive. A file import instead reads the
                                                    // whole value as 0, 1 or anything else.
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.Active = !((protectionFlag & 1) == 0);
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.DownloadActive = !((protectionFlag & 16) == 0);
                                                }
                                                else if (protectionFlag == 0)
                                                {
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.Active = false;
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.ReadHasBeenSet = false;
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.WriteHasBeenSet = false;
                                                }
                                                else if (protectionFlag == 1)
                                                {
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.Active = true;
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.WriteHasBeenSet = false;

                                                    if (projectDescriptor.GlobalProperties.ProjectProtection.Password != null)
                                                    {
                                                        // The application password is only derived when a
                                                        // project password is already present. So this
                                                        // relies on the Password entry coming before
                                                        // Protection in the AppTable. If Protection is read
                                                        // first, Password is still null and nothing is
                                                        // derived.
                                                        projectDescriptor.GlobalProperties.ApplicationProtection.Password = EncryptionHelper.EncryptSha256Salted(SStringHelper.Decode(projectDescriptor.GlobalProperties.ProjectProtection.Password)).Initialize();
                                                    }
                                                }
                                                else
                                                {
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.ReadHasBeenSet = false;
                                                    projectDescriptor.GlobalProperties.ApplicationProtection.WriteHasBeenSet = false;
                                                }
                                            }
                                        }

                                        break;

                                    case "Password":
                                        if (appTableSubNode.InnerText != null && appTableSubNode.InnerText != "$")
                                        {
                                            if (_fromUpload)
                                            {
                                                break;
                                            }

                                            // Uploaded files skip password import through the
                                            // break above, so ProjectProtection is only set from
                                            // xtwd or twd files. A value of "$" or an empty node
                                            // goes to the else branch, which clears the
                                            // application password, not the project password.
                                            string pass = DecryptPasswd(appTableSubNode.InnerText);
                                            projectDescriptor.GlobalProperties.ProjectProtection.Password = pass.Initialize();

                                            if (!string.IsNullOrEmpty(pass))
                                            {
                                                projectDescriptor.GlobalProperties.ProjectProtection.Active = true;
                                                projectDescriptor.GlobalProperties.ProjectProtection.CanView = true;
                                                // The user is warned about uppercase handling
                                                // whenever a non-empty password was imported.
                                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.TwidoPasswordUppercase, true));
                                            }
                                        }
                                        else
                                        {
                                            projectDescriptor.GlobalProperties.ApplicationProtection.Password = null;
                                        }

                                        break;

                                    case "AppReadyToRun":
                                        int ready;
                                        if (int.TryParse(appTableSubNode.InnerText, out ready))
                                        {
                                            if (ready == 0)
                                            {
                                                // An AppReadyToRun value of 0 marks the program
                                                // invalid. A missing or non-numeric value leaves it
                                                // valid.
                                                isProgramValid = false;
                                            }
                                        }

                                        break;
                                }
                            }
                        }
                    }

                    bool isHardwareError = false;
                    bool isPowerSupplyIssue = false;

                    if (loadHardwareConfig)
                    {
                        // Add product selection from Twido hardware information
                        ICatalogueService catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                        // The catalogue lookup also reports, through out parameters, whether
                        // outputs or the power supply differ on the chosen controller. Both flags
                        // stay false when loadHardwareConfig is false, and then productDescriptors
                        // stays empty.
                        productDescriptors = catalogueService.GetCatalogueTwidoItem(twidoRefHardwareName, _containsEthModule, out isPowerSupplyIssue, out isHardwareError);
                    }

                    if (productDescriptors != null && productDescriptors.Count > 0)
                    {
                        bool updateIos = !_fromUpload;
                        string deviceDescriptorNamePlcVerion = productDescriptors[0].Informations.Name.Default;

                        // call Setcup
                        PlcHelper.SetCpu(deviceDescriptorNamePlcVerion, projectDescriptor, false, updateProgramValidation, false, updateIos, true);

                        string deviceDescriptorName = productDescriptors[0].Informations.Name.Default;

                        if (twidoRefHardwareName != null && deviceDescriptorName != null)
                        {
                            _report.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.PLCconversion, twidoRefHardwareName, deviceDescriptorName), true));
                            if (twidoRefHardwareName.Contains("40DRF"))
                            {
                                // The PLS/PWM warning applies only when a reference containing
                                // 40DRF maps to one of these two catalogue controllers.
                                if ((deviceDescriptorName.Contains("TM221CE40R") || deviceDescriptorName.Contains("TM221C40R")))
                                {
                                    _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.PLSPWMconversion, deviceDescriptorName), true));
                                }
                            }

                            if (isHardwareError)
                            {
                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.TwidoPlcWarningOutputChanged, twidoRefHardwareName, deviceDescriptorName), true));
                            }

                            if (isPowerSupplyIssue)
                            {
                                _report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.TwidoPlcWarningPowerSupply, deviceDescriptorName), true));
                            }
                        }
                    }
                    else
                    {
                        // With no catalogue match, the descriptor is returned early with
                        // HardwareNameError set. Constants, SCADA objects, modem, symbol
                        // assignment and macro conversion are all skipped on this path.
                        projectDescriptor.HardwareNameError = string.Format(LocalizationResources.ErrorOpenProjectInvalidDevice, twidoRefHardwareName);

                        Logger.LogError(LocalizationResources.ErrorOpenProjectInvalidDevice, twidoRefHardwareName);
                        _report.Add(new ReportMessage(DeviceMessageLevel.Failed, string.Format(LocalizationResources.ErrorOpenProjectInvalidDevice, twidoRefHardwareName), true));

                        return projectDescriptor;
                    }

                    // SCADA section
                    if (swObjNode != null)
                    {
                        ParseSwObjectList(projectFileInfo, projectDescriptor, swObjNode, true);
                    }

                    if (kwNode != null)
                    {
                        ParseConstantsTable(projectDescriptor, kwNode);
                    }

                    if (modemNode != null)
                    {
                        ParseModemInfo(projectDescriptor, modemNode, modemNameSlnb);
                    }
                }
                else
                {
                    if (!isXarFile)
                    {
                        // File not visible.
                        _report.Add(new ReportMessage(DeviceMessageLevel.Failed, LocalizationResources.XtwdNotFound, true));
                        _errors.Add(new ReportMessage(DeviceMessageLevel.Failed, LocalizationResources.XtwdNotFound, true));
                    }
                }

                // This runs even when the file was not found, so it must tolerate a descriptor
                // that has no parsed program.
                EditIlAfterHardwareConfiguration(projectDescriptor);

                // Symbols are assigned after the program and hardware are in place, so symbols
                // attach to objects that already exist.
                AssignSymbolsToObjects(projectDescriptor, programValidationManager);

                // Post conversion when MACRO blocs are present
                MacroConversionFlag projectContainsMacro = ProjectContainsMacro(projectDescriptor);
                // Macro conversion needs a view to ask the user. With no attached view, macros
                // stay in the program unconverted.
                if (projectContainsMacro != MacroConversionFlag.Unknown && AttachedView != null)
                {
                    var macroConversionFlag = AttachedView.AskMacroTypesAllowedToBeConverted(projectContainsMacro);
                    // Replacement runs only if the user allowed at least the Com or Drive macro
                    // type.
                    if ((macroConversionFlag & MacroConversionFlag.Com) == MacroConversionFlag.Com
                        || (macroConversionFlag & MacroConversionFlag.Drive) == MacroConversionFlag.Drive)
                    {
                        ReplaceMacrosInProgram(projectDescriptor, macroConversionFlag);
                    }
                }

                if (!fromUpload)
                {
                    // Stack instructions are completed only for file imports. Uploaded programs
                    // are left as read.
                    AddMissingStackInstruction(projectDescriptor);
                }

                // Get Project Name
                if (!fromUpload)
                {
                    projectDescriptor.GlobalProperties.ProjectInformations.Name = twidoProjectName;
                }
                else
                {
                    projectDescriptor.GlobalProperties.ProjectInformations.Name = projectName;
                }

                // Inconsistency warnings gathered during the whole parse are added last, after
                // every conversion step.
                foreach (string sMessage in SystemObjectInconsistency.BuildMessages())
                {
                    _report.Add(new ReportMessage(DeviceMessageLevel.Warning, sMessage, true));
                }

                return projectDescriptor;
            }
        }
    }
}
