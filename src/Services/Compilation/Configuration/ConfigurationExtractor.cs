/*
 * Builds the hardware, display and software configuration objects used for compilation from a
 * project descriptor, and decides whether a compilation is needed by comparing an XML
 * serialization of the descriptor with the one saved at the last compilation. The Reset methods
 * assign empty or default values to names, symbols, comments, POU lists and build metadata
 * directly on the descriptor passed in, so the caller's descriptor is changed in place.
 * IsCompilationRequired stores freshly serialized bytes in _bytes, and CommitAsLastCompilation
 * copies that reference into _lastBytes, so a commit only saves something after a check has run.
 * The getters reset fields first and then update collections and build, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        #region fields
        private readonly ProjectType _projectType;
        /// <summary>
        /// Bytes serialized by the most recent IsCompilationRequired call, waiting to be committed.
        /// </summary>
        private byte[] _bytes;
        /// <summary>
        /// Bytes committed at the last compilation. It starts as an empty array, and the
        /// serialization always writes at least the XML declaration, so the first check reports
        /// that a compilation is required.
        /// </summary>
        private byte[] _lastBytes;
        #endregion

        #region constructor
        public ConfigurationExtractor(ProjectType projectType)
        {
            _projectType = projectType;
            _lastBytes = new byte[0];//refresh at compilation after the project is opened
        }
        #endregion

        #region IConfigurationExtractor Members
        public HardwareObjectsConfiguration GetProjectHardwareConfiguration(ProjectDescriptor projectDescriptor)
        {
            HardwareObjectsConfiguration hardwareObjectsConfiguration = new HardwareObjectsConfiguration();
            // Built before anything is reset. Dictionary.Add throws ArgumentException if two event
            // POUs share a name.
            Dictionary<string, int> subroutineNumberByName = GetSubroutineNumbersByName(projectDescriptor);

            // Runs before UpdateHardwareCollections and BuildHardwareConfiguration, so both see
            // the PLC with device names, symbols and comments already cleared.
            ResetPlcEntityFields(projectDescriptor.HardwareConfiguration.Plc);
            UpdateHardwareCollections(projectDescriptor);
            BuildHardwareConfiguration(hardwareObjectsConfiguration, subroutineNumberByName, projectDescriptor);
            return hardwareObjectsConfiguration;
        }

        public DisplayObjectsConfiguration GetProjectDisplayConfiguration(ProjectDescriptor projectDescriptor)
        {
            DisplayObjectsConfiguration displayConfiguration = new DisplayObjectsConfiguration();

            BuildDisplayConfiguration(displayConfiguration, projectDescriptor);
            return displayConfiguration;
        }

        public SoftwareObjectsConfiguration GetProjectSoftwareConfiguration(ProjectDescriptor projectDescriptor)
        {
            SoftwareObjectsConfiguration softwareConfiguration = new SoftwareObjectsConfiguration();

            // Replaces GlobalProperties with a fresh object that keeps only the protection
            // settings, then clears the POU lists and symbols. Both steps happen before the
            // collections are updated and anything is built.
            ResetGlobalPropertiesFields(projectDescriptor);
            ResetSoftwareConfigurationFields(projectDescriptor.SoftwareConfiguration);

            UpdateSoftwareCollections(projectDescriptor.SoftwareConfiguration);

            BuildSoftwareConfiguration(softwareConfiguration, projectDescriptor);
            BuildGlobalPropertiesConfiguration(softwareConfiguration, projectDescriptor);
            // The mast and fast tasks are added after the general software and global properties
            // have been built into the same configuration object.
            BuildMasterTaskConfiguration(softwareConfiguration, projectDescriptor.SoftwareConfiguration.MastTask);
            BuildFaskTaskConfiguration(softwareConfiguration, projectDescriptor.SoftwareConfiguration.FastTask);
            return softwareConfiguration;
        }

        public bool IsCompilationRequired(ProjectDescriptor projectDescriptor)
        {
            // Every field cleared here is blanked before serialization. A change limited to a
            // project name, symbol, comment, POU list or build flag therefore leaves the bytes
            // equal and does not require a compilation.
            ExtractUtilsDatas(projectDescriptor);
            _bytes = BuildConfigurationChecksum(projectDescriptor);
            // SequenceEqual compares the arrays byte by byte. For example, an empty _lastBytes
            // against any non-empty _bytes returns true.
            return _lastBytes == null || !_lastBytes.SequenceEqual(_bytes);
        }

        public void CommitAsLastCompilation()
        {
            // Stores the array reference, not a copy. The next check assigns a new array to _bytes
            // rather than writing into this one, so the committed bytes stay as they were. If no
            // check has run yet, this stores null, and the next check then returns true.
            _lastBytes = _bytes;
        }

        public void UpdateAfterDisconnection(ProjectDescriptor projectDescriptor)
        {
            // Recomputes the serialization and commits it only when it differs from the last
            // commit. When the bytes are equal, the stored state is left unchanged.
            if (IsCompilationRequired(projectDescriptor))
            {
                CommitAsLastCompilation();
            }
        }

        #endregion

        #region toolzone
        /// <summary>
        /// Maps each event POU's name to its number for the hardware build.
        /// </summary>
        private Dictionary<string, int> GetSubroutineNumbersByName(ProjectDescriptor projectDescriptor)
        {
            Dictionary<string, int> subroutineNumberByName = new Dictionary<string, int>();
            foreach (EventPou eventPou in projectDescriptor.SoftwareConfiguration.EventPous)
            {
                subroutineNumberByName.Add(eventPou.Name, eventPou.Number);
            }
            return subroutineNumberByName;
        }

        /// <summary>
        /// Lookup order: the enum's string value, falling back to the member name; then a resource
        /// with that key, then a resource with "enum" prefixed, then the raw name. For example, a
        /// member Microsecond1 with no string value and no "Microsecond1" resource resolves to the
        /// "enumMicrosecond1" resource, or to "Microsecond1" if that is missing too.
        /// </summary>
        private static string GetLocalizedStringValue(Enum value)
        {
            string name = StringEnum.GetStringValue(value);
            if (string.IsNullOrEmpty(name))
            {
                name = value.ToString();
            }
            string localizedValue = LocalizationResources.ResourceManager.GetString(name);
            if (string.IsNullOrEmpty(localizedValue))
            {
                localizedValue = LocalizationResources.ResourceManager.GetString("enum" + name);
                if (string.IsNullOrEmpty(localizedValue))
                {
                    localizedValue = name;
                }
            }
            return localizedValue;
        }

        private static void ExtractUtilsDatas(ProjectDescriptor projectDescriptor)
        {
            // Clears project identity, global properties, software symbols and PLC device data, in
            // that order, before the descriptor is serialized.
            ResetProjectDescriptorFields(projectDescriptor);
            ResetGlobalPropertiesFields(projectDescriptor);
            ResetSoftwareConfigurationFields(projectDescriptor.SoftwareConfiguration);
            ResetPlcEntityFields(projectDescriptor.HardwareConfiguration.Plc);
        }

        private static void ResetProjectDescriptorFields(ProjectDescriptor projectDescriptor)
        {
            // Identity and build metadata are cleared. LastBuildDateTime becomes
            // default(DateTime), which is DateTime.MinValue.
            projectDescriptor.FullName = string.Empty;
            projectDescriptor.Name = string.Empty;
            projectDescriptor.IsDefaultProject = false;
            projectDescriptor.Signature = 0;
            projectDescriptor.ManagementLevel = projectDescriptor.ManagementLevel;
            projectDescriptor.SetIsBuild(false);
            projectDescriptor.ReportConfiguration = new ReportConfiguration();
            projectDescriptor.DisplayUserLabelsConfiguration = new DisplayUserLabelsConfiguration();
            projectDescriptor.IsTemplateProject = false;
            projectDescriptor.LastBuildDateTime = new DateTime();
        }

        private static void ResetGlobalPropertiesFields(ProjectDescriptor projectDescriptor)
        {
            // The initializer's right-hand sides read the old GlobalProperties before the new
            // object is assigned. This carries over the four application-protection values and the
            // two project-protection values, while everything else takes the defaults from
            // GlobalProperties(false).
            projectDescriptor.GlobalProperties = new GlobalProperties(false)
            {
                ApplicationProtection =
                {
                    Active = projectDescriptor.GlobalProperties.ApplicationProtection.Active,
                    Password = projectDescriptor.GlobalProperties.ApplicationProtection.Password,
                    DownloadActive = projectDescriptor.GlobalProperties.ApplicationProtection.DownloadActive,
                    DownloadPassword = projectDescriptor.GlobalProperties.ApplicationProtection.DownloadPassword
                },
                ProjectProtection =
                {
                    Active = projectDescriptor.GlobalProperties.ProjectProtection.Active,
                    Password = projectDescriptor.GlobalProperties.ProjectProtection.Password
                }                
            }; 
        }

        private static void ResetSoftwareConfigurationFields(SoftwareConfiguration softwareConfiguration)
        {
            // Sets the trace time base to a fixed value, empties the POU and watch lists, marks
            // the program valid and in IL, and zeroes both buffer sizes.
            softwareConfiguration.TraceTimeBase = TraceTimeBaseEnum.Microsecond1;
            softwareConfiguration.MastPous.Clear();
            softwareConfiguration.PeriodicPous.Clear();
            softwareConfiguration.FreePous.Clear();
            softwareConfiguration.UserFunctionPous.Clear();
            softwareConfiguration.UserFunctionBlockPous.Clear();
            softwareConfiguration.WatchLists.Clear();
            softwareConfiguration.IsProgramValid = true;
            softwareConfiguration.IsProgramInIl = true;
            softwareConfiguration.InstListBufferSize = 0;
            softwareConfiguration.ProgramBufferSize = 0;

            // Gives every element in each collection an empty symbol and comment.
            ResetSymbolAndComment(softwareConfiguration.ConstantDoubleWords);
            ResetSymbolAndComment(softwareConfiguration.ConstantMemoryFloats);
            ResetSymbolAndComment(softwareConfiguration.ConstantWords);
            ResetSymbolAndComment(softwareConfiguration.Counters);
            ResetSymbolAndComment(softwareConfiguration.FastCounters);
            ResetSymbolAndComment(softwareConfiguration.Drums);
            ResetSymbolAndComment(softwareConfiguration.MemoryBits);
            ResetSymbolAndComment(softwareConfiguration.MemoryDoubleWords);
            ResetSymbolAndComment(softwareConfiguration.MemoryFloats);
            ResetSymbolAndComment(softwareConfiguration.MemoryWords);
            ResetSymbolAndComment(softwareConfiguration.CustomSymbols);
            ResetSymbolAndComment(softwareConfiguration.Pids);
            ResetSymbolAndComment(softwareConfiguration.Registers);
            ResetSymbolAndComment(softwareConfiguration.ScheduleBlocks);
            ResetSymbolAndComment(softwareConfiguration.ShiftBitRegisters);
            ResetSymbolAndComment(softwareConfiguration.StepCounters);
            ResetSymbolAndComment(softwareConfiguration.Timers);
            ResetSymbolAndComment(softwareConfiguration.SystemBits);
            ResetSymbolAndComment(softwareConfiguration.SystemWords);
            ResetSymbolAndComment(softwareConfiguration.MessageBlocks);
            // OfType keeps only the function blocks that are BasePlcObject instances. Any others
            // are skipped rather than causing a cast failure.
            ResetSymbolAndComment(softwareConfiguration.FunctionBlocks.OfType<BasePlcObject>());
            ResetSymbolAndComment(softwareConfiguration.MotionTaskTables);
            ResetSymbolAndComment(softwareConfiguration.UserDefineFunctionBlocks);
        }

        private static void ResetPlcEntityFields(PlcEntity plcEntity)
        {
            // Cpu and the cartridges may be null because the callees check for it. Extensions is
            // enumerated directly, so it must not be null.
            ResetCpuDeviceObjectFields(plcEntity.Cpu);
            ResetDeviceObjectFields(plcEntity.Cartridge1);
            ResetDeviceObjectFields(plcEntity.Cartridge2);
            foreach (ModuleExtensionObject moduleExtension in plcEntity.Extensions)
            {
                ResetDeviceObjectFields(moduleExtension);
            }
        }

        private static void ResetCpuDeviceObjectFields(CpuDeviceObject cpuDeviceObject)
        {
            ResetDeviceObjectFields(cpuDeviceObject);
            // ResetDeviceObjectFields already tolerates null. This check guards only the
            // CPU-specific register and assembly collections.
            if (cpuDeviceObject != null)
            {
                ResetSymbolAndComment(cpuDeviceObject.HoldingRegisters);
                ResetSymbolAndComment(cpuDeviceObject.InputAssemblys);
                ResetSymbolAndComment(cpuDeviceObject.InputRegisters);
                ResetSymbolAndComment(cpuDeviceObject.OutputAssemblys);
            }
        }

        private static void ResetDeviceObjectFields(DeviceObject deviceObject)
        {
            if (deviceObject != null)
            {
                deviceObject.Name = string.Empty;
                ResetSymbolAndComment(deviceObject.AnalogInputs);
                ResetSymbolAndComment(deviceObject.AnalogInputsStatus);
                ResetSymbolAndComment(deviceObject.AnalogOutputs);
                ResetSymbolAndComment(deviceObject.AnalogOutputsStatus);
                ResetSymbolAndComment(deviceObject.DigitalInputs);
                ResetSymbolAndComment(deviceObject.DigitalOutputs);
                ResetSymbolAndComment(deviceObject.HighSpeedCounters);
                ResetSymbolAndComment(deviceObject.PulseTrainOutputs);
            }
        }

        /// <summary>
        /// Resets the home page index to 1 only when a display configuration exists.
        /// </summary>
        private static void ResetDisplayConfigurationFields(ProjectDescriptor projectDescriptor)
        {
            if (projectDescriptor.DisplayConfiguration != null)
            {
                projectDescriptor.DisplayConfiguration.HomePageIndex = 1;
            }
        }

        /// <summary>
        /// The collection itself must not be null. Its elements are changed in place through
        /// LoadSymbolAndComment.
        /// </summary>
        private static void ResetSymbolAndComment(IEnumerable<BasePlcObject> basePlcObjects)
        {
            foreach (BasePlcObject basePlcObject in basePlcObjects)
            {
                // A new CustomSymbol is created for each element, so no two objects share the same
                // symbol instance.
                basePlcObject.LoadSymbolAndComment(new CustomSymbol { Symbol = string.Empty, Comment = string.Empty });
            }
        }

        private static byte[] BuildConfigurationChecksum(ProjectDescriptor projectDescriptor)
        {
            // Both services are resolved from the global service locator, so it must be configured
            // before a compilation check runs.
            IManagementLevelService managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            ITypeSerializerProvider typeSerializerProvider = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
            // Serializes with the highest available project version. If that version changes, the
            // same descriptor can produce different bytes and therefore report that a compilation
            // is required.
            Version projectVersion = managementLevelService.GetMaxProjectVersionAvailable();

            using (MemoryStream stream = new MemoryStream())
            {
                // UTF-8 without a byte order mark, so the output starts with the declaration and
                // not a BOM.
                using (XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding(false)))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                    // Writes the whole descriptor, including any changes made by the reset steps,
                    // as a ProjectDescriptor element.
                    ReadWriteXmlHelper.WriteObjectWithNamespaceAttributes(writer, typeSerializerProvider, projectVersion, false, typeof(ProjectDescriptor).Name, projectDescriptor);
                }
                // Called after the writer has been disposed, which flushes all output into the
                // stream. MemoryStream.ToArray still returns the contents even though disposing
                // the writer closes the stream.
                return stream.ToArray();
            }
        }
        #endregion

    }
}
