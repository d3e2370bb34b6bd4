using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    public partial class MetadatasHelper
    {
        /// <summary>
        /// Builds the full metadata blob for a project. The two services are looked up through the
        /// service locator on every call. The project's full metadata is extracted, and the result
        /// is converted to bytes for the firmware version that the project's management level maps
        /// to.
        /// </summary>
        public static byte[] BuildMetadata(ProjectDescriptor project)
        {
            // Nothing is cached between calls, so every build resolves IMetadataPersistence and
            // IManagementLevelService afresh from ServiceLocator.Current.
            var internalService = ServiceLocator.Current.GetInstance<IMetadataPersistence>();
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            
            var metadatas = ExtractMetadatas(project, managementLevelService);
            
            // The version comes only from project.ManagementLevel, so two projects with the same
            // level are converted the same way whatever their other settings.
            var firmwareVersion = managementLevelService.GetProjectVersion(project.ManagementLevel);

            return internalService.ConvertMetadatasPcToCompilo(metadatas, firmwareVersion);
        }
        
        /// <summary>
        /// Does the same as BuildMetadata, except that eight download flags on the live project are
        /// switched off while the metadata is extracted. They are put back from a snapshot before
        /// the conversion runs.
        /// </summary>
        public static byte[] BuildLightMetadatas(ProjectDescriptor project)
        {
            var internalService = ServiceLocator.Current.GetInstance<IMetadataPersistence>();
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            
            // The snapshot has to be taken before any flag is cleared, because Load at the end
            // copies these saved values back over the project's settings.
            var saveDownloadSettings = project.GlobalProperties.DownloadSettings.Clone() as DownloadSettings;
            
            // These assignments change the caller's project object itself, not a copy. The same
            // object is then handed to ExtractMetadatas, so the cleared flags are what that
            // extraction sees.
            project.GlobalProperties.DownloadSettings.DownloadCompanyProperties = false;
            project.GlobalProperties.DownloadSettings.DownloadFrontPageProperties = false;
            project.GlobalProperties.DownloadSettings.DownloadIlComments = false;
            project.GlobalProperties.DownloadSettings.DownloadPouNamesComments = false;
            project.GlobalProperties.DownloadSettings.DownloadProjectInfo = false;
            project.GlobalProperties.DownloadSettings.DownloadRungNamesComments = false;
            project.GlobalProperties.DownloadSettings.DownloadSymbolsComments = false;
            project.GlobalProperties.DownloadSettings.DownloadWatchLists = false;

            // Order matters here: the extraction must run between clearing the flags and reloading
            // the snapshot. If the reload came first, the result would match BuildMetadata.
            var metadatas = ExtractMetadatas(project, managementLevelService);
            
            // No try/finally surrounds the extraction, so if ExtractMetadatas throws, this line is
            // not reached and the eight flags stay false on the project.
            project.GlobalProperties.DownloadSettings.Load(saveDownloadSettings);
            
            // Reading the version after the restore does not change it, because only
            // ManagementLevel is read and the download settings never touch it.
            var firmwareVersion = managementLevelService.GetProjectVersion(project.ManagementLevel);

            return internalService.ConvertMetadatasPcToCompilo(metadatas, firmwareVersion);
        }

        /// <summary>
        /// Follows the BuildMetadata path but extracts through ExtractProgramMetadatas, with the
        /// same service lookup and version-based conversion.
        /// </summary>
        public static byte[] BuildMetadataProgram(ProjectDescriptor project)
        {
            var internalService = ServiceLocator.Current.GetInstance<IMetadataPersistence>();
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

            var metadatas = ExtractProgramMetadatas(project, managementLevelService);

            var firmwareVersion = managementLevelService.GetProjectVersion(project.ManagementLevel);

            return internalService.ConvertMetadatasPcToCompilo(metadatas, firmwareVersion);
        }

        /// <summary>
        /// Builds the program metadata sent with an online change that can free user function block
        /// instances of the POUs named.
        /// </summary>
        public static byte[] BuildOnlineMetaData(ProjectDescriptor project, IProgramValidationService programValidationService, IIndexedFunctionBlockService indexService, List<string> pousWithInstanceToDelete)
        {
            return BuildMetadataProgram(project);
        }

        /// <summary>
        /// The program-only counterpart of BuildLightMetadatas. It uses the same snapshot, clears
        /// the same eight flags, runs ExtractProgramMetadatas, reloads the snapshot, then converts.
        /// </summary>
        public static byte[] BuildLightMetadataProgram(ProjectDescriptor project)
        {
            var internalService = ServiceLocator.Current.GetInstance<IMetadataPersistence>();
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

            // Taken before the flags below are changed, so the reload after extraction restores
            // the caller's original choices.
            var saveDownloadSettings = project.GlobalProperties.DownloadSettings.Clone() as DownloadSettings;

            project.GlobalProperties.DownloadSettings.DownloadCompanyProperties = false;
            project.GlobalProperties.DownloadSettings.DownloadFrontPageProperties = false;
            project.GlobalProperties.DownloadSettings.DownloadIlComments = false;
            project.GlobalProperties.DownloadSettings.DownloadPouNamesComments = false;
            project.GlobalProperties.DownloadSettings.DownloadProjectInfo = false;
            project.GlobalProperties.DownloadSettings.DownloadRungNamesComments = false;
            project.GlobalProperties.DownloadSettings.DownloadSymbolsComments = false;
            project.GlobalProperties.DownloadSettings.DownloadWatchLists = false;

            // Runs while the eight flags are false. Moving it after the Load call would bring the
            // comments, watch lists and project info back in.
            var metadatas = ExtractProgramMetadatas(project, managementLevelService);

            project.GlobalProperties.DownloadSettings.Load(saveDownloadSettings);

            var firmwareVersion = managementLevelService.GetProjectVersion(project.ManagementLevel);

            return internalService.ConvertMetadatasPcToCompilo(metadatas, firmwareVersion);
        }

        /// <summary>
        /// Copies an uploaded MetaDataEntity onto an existing project: serial modem reference,
        /// trace time base, global properties, per-device data, PLC object tables, watch lists,
        /// POUs and the serial IO scanner. A null metadata or a null destination returns without
        /// changing anything. managementLevelService is not checked, so it must be non-null.
        /// </summary>
        public static void RestoreMetadatas(MetaDataEntity metadatas, ProjectDescriptor dest, IManagementLevelService managementLevelService)
        {
            if (null == metadatas || null == dest)
            {
                return;
            }

            // Computed once and passed to every object-table restore and to RestoreIoScanner, so
            // all of them work against the same firmware version.
            var firmwareVersion = managementLevelService.GetProjectVersion(dest.ManagementLevel) ;
                
            dest.HardwareConfiguration.Plc.SerialLineConfiguration.ModemReference = metadatas.ModemReference;
            dest.SoftwareConfiguration.TraceTimeBase = metadatas.TraceTimeBase;
            
            // The project name is not taken from the metadata. It is always reset to the localized
            // default name.
            dest.Name = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.DefaultProjectName;

            // Load copies values into the destination's existing property objects instead of
            // replacing their references, so other holders of those objects see the restored
            // values.
            dest.GlobalProperties.ProjectInformations.Load(metadatas.GlobalProperties.ProjectInformations);
            dest.GlobalProperties.ProjectProtection.Load(metadatas.GlobalProperties.ProjectProtection);
            dest.GlobalProperties.CompanyInformations.Load(metadatas.GlobalProperties.CompanyInformations);
            dest.GlobalProperties.UserInformations.Load(metadatas.GlobalProperties.UserInformations);
            dest.GlobalProperties.DownloadSettings.Load(metadatas.GlobalProperties.DownloadSettings);

            // Devices are matched by position. Index 0 is the CPU, and index i ≥ 1 is Extensions[i
            // - 1]. For example, with three device entries and one extension, i = 0 goes to the
            // CPU, i = 1 goes to Extensions[0], and i = 2 is skipped because Count (1) > 1 is
            // false. Entries beyond the destination's extensions are dropped silently.
            for (int i = 0; i < metadatas.Devices.Count; i++)
            {
                DeviceMetadata deviceMetadata = metadatas.Devices[i];
                DeviceObject device = null;

                if (0 == i)
                {
                    device = dest.HardwareConfiguration.Plc.Cpu;
                }
                else if (dest.HardwareConfiguration.Plc.Extensions.Count > (i - 1))
                {
                    device = dest.HardwareConfiguration.Plc.Extensions[i - 1];
                }

                if (device != null)
                {
                    RestaureDeviceMetadatas(deviceMetadata, device, dest, managementLevelService);
                }
            }

            // Cartridges are stored apart from the device list and are restored only when the
            // metadata carries them. A null entry leaves the destination cartridge as it was.
            if (null != metadatas.Cartridge1)
            {
                RestaureDeviceMetadatas(metadatas.Cartridge1, dest.HardwareConfiguration.Plc.Cartridge1, dest, managementLevelService);
            }

            if (null != metadatas.Cartridge2)
            {
                RestaureDeviceMetadatas(metadatas.Cartridge2, dest.HardwareConfiguration.Plc.Cartridge2, dest, managementLevelService);
            }

            // Each PLC object family is restored through the same generic helper, with the
            // firmware version computed above. MemoryBit is used twice: once for SystemBits and
            // once for MemoryBits, each with its own source list.
            BasePlcObjectHelper<GrafcetStep>.RestaureBasePlcObjects(dest.SoftwareConfiguration.GrafcetSteps, metadatas.GrafcetSteps, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<MemoryBit>.RestaureBasePlcObjects(dest.SoftwareConfiguration.SystemBits, metadatas.SystemBits, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<SystemWord>.RestaureBasePlcObjects(dest.SoftwareConfiguration.SystemWords, metadatas.SystemWords, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<ConstantWord>.RestaureBasePlcObjects(dest.SoftwareConfiguration.ConstantWords, metadatas.ConstantWords, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<ConstantFloat>.RestaureBasePlcObjects(dest.SoftwareConfiguration.ConstantMemoryFloats, metadatas.ConstantMemoryFloats, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<ConstantDoubleWord>.RestaureBasePlcObjects(dest.SoftwareConfiguration.ConstantDoubleWords, metadatas.ConstantDoubleWords, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<FastCounter>.RestaureBasePlcObjects(dest.SoftwareConfiguration.FastCounters, metadatas.FastCounters, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<MemoryBit>.RestaureBasePlcObjects(dest.SoftwareConfiguration.MemoryBits, metadatas.MemoryBits, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<MemoryDoubleWord>.RestaureBasePlcObjects(dest.SoftwareConfiguration.MemoryDoubleWords, metadatas.MemoryDoubleWords, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<MemoryFloat>.RestaureBasePlcObjects(dest.SoftwareConfiguration.MemoryFloats, metadatas.MemoryFloats, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<MemoryWord>.RestaureBasePlcObjects(dest.SoftwareConfiguration.MemoryWords, metadatas.MemoryWords, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<Pid>.RestaureBasePlcObjects(dest.SoftwareConfiguration.Pids, metadatas.Pids, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<ShiftBitRegister>.RestaureBasePlcObjects(dest.SoftwareConfiguration.ShiftBitRegisters, metadatas.ShiftBitRegisters, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<StepCounter>.RestaureBasePlcObjects(dest.SoftwareConfiguration.StepCounters, metadatas.StepCounters, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<MessageBlock>.RestaureBasePlcObjects(dest.SoftwareConfiguration.MessageBlocks, metadatas.MessageBlocks, managementLevelService, firmwareVersion);
            // Generic function blocks go through a separate restore method that takes no
            // management level service or firmware version.
            BasePlcObjectHelper<FunctionBlockBase>.RestoreGenericFunctionBlocks(dest.SoftwareConfiguration.FunctionBlocks, metadatas.GenericFunctionBlocks);
            BasePlcObjectHelper<MotionTaskTable>.RestaureBasePlcObjects(dest.SoftwareConfiguration.MotionTaskTables, metadatas.MotionTaskTables, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<Counter>.RestaureBasePlcObjects(dest.SoftwareConfiguration.Counters, metadatas.Counters, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<Drum>.RestaureBasePlcObjects(dest.SoftwareConfiguration.Drums, metadatas.Drums, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<Register>.RestaureBasePlcObjects(dest.SoftwareConfiguration.Registers, metadatas.Registers, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<ScheduleBlock>.RestaureBasePlcObjects(dest.SoftwareConfiguration.ScheduleBlocks, metadatas.ScheduleBlocks, managementLevelService, firmwareVersion);
            BasePlcObjectHelper<TimerTM>.RestaureBasePlcObjects(dest.SoftwareConfiguration.Timers, metadatas.Timers, managementLevelService, firmwareVersion);
            // Custom symbols are added to the destination collection with AddBasePlcObject, not
            // restored through RestaureBasePlcObjects like the tables above.
            BasePlcObjectHelper<CustomSymbol>.AddBasePlcObject(dest.SoftwareConfiguration.CustomSymbols, metadatas.CustomSymbols);

            // Watch lists are replaced wholesale. The existing ones are removed, then the
            // metadata's own list objects are added, so the project and the metadata end up
            // sharing those instances.
            dest.SoftwareConfiguration.WatchLists.Clear();

            foreach (var wl in metadatas.WatchLists)
            {
                dest.SoftwareConfiguration.WatchLists.Add(wl);
            }

            // The POUs come back in three groups: mast IL/ladder POUs, then the POUs from
            // GrafcetIlLadderPous (restored as Grafcet mast POUs), then subroutines.
            RestoreIlLadderMastPous(metadatas.MastIlLadderPous, dest);
            RestoreGrafcetMastPous(metadatas.GrafcetIlLadderPous, dest);

            RestoreSubroutines(metadatas.Subroutines, dest, managementLevelService);            

            // restore IO scanner configuration
            RestoreIoScanner(metadatas.SerialLineIoScanner, dest, managementLevelService, firmwareVersion);
        }

        /// <summary>
        /// Rebuilds five user-code collections of an uploaded project from metadata. It then links
        /// each user-defined function block to its POU by name and passes the multi-operand ranges
        /// to the instruction parser. Clear followed by AddRange keeps each collection instance and
        /// replaces only its contents.
        /// </summary>
        public static void RestoreLightMetadatas(MetaDataEntity metadataEntity, ProjectDescriptor uploadedProject)
		{
			// Each list is built before its collection is cleared, so the project's current
			// contents are still there while the Get… helper runs.
			var uploadedProjectUserFunctions = GetUserFunctionPousFromMetadata(metadataEntity.UserFunctionPous, uploadedProject);
			uploadedProject.SoftwareConfiguration.UserFunctionPous.Clear();
			uploadedProject.SoftwareConfiguration.UserFunctionPous.AddRange(uploadedProjectUserFunctions);

            var uploadedProjectUserFunctionBlocks = GetUserFunctionBlockPousFromMetadata(metadataEntity.UserFunctionBlockPous, uploadedProject);
            uploadedProject.SoftwareConfiguration.UserFunctionBlockPous.Clear();
            uploadedProject.SoftwareConfiguration.UserFunctionBlockPous.AddRange(uploadedProjectUserFunctionBlocks);

            // Definitions are replaced after the function block POUs. The linking loop below looks
            // up those POUs, so it must see the new POU list.
            var uploadedProjectUserFunctionBlocksDefinition = GetUserFunctionBlocksFromMetadata(metadataEntity.UserFunctionBlocks, uploadedProject);
            uploadedProject.SoftwareConfiguration.UserDefineFunctionBlocks.Clear();
            uploadedProject.SoftwareConfiguration.UserDefineFunctionBlocks.AddRange(uploadedProjectUserFunctionBlocksDefinition);

            var uploadedProjectLoopCondLabelRelations = GetLoopCondLabelRelationsFromMetadata(metadataEntity.LoopCondLabelRelations, uploadedProject);
            uploadedProject.SoftwareConfiguration.LoopCondLabelRelations.Clear();
            uploadedProject.SoftwareConfiguration.LoopCondLabelRelations.AddRange(uploadedProjectLoopCondLabelRelations);

            var uploadedProjectTempMemoriesRelations = GetTempMemoriesRelationsFromMetadata(metadataEntity.TempMemoriesRelations, uploadedProject);
            uploadedProject.SoftwareConfiguration.TempMemoriesRelations.Clear();
            uploadedProject.SoftwareConfiguration.TempMemoriesRelations.AddRange(uploadedProjectTempMemoriesRelations);

            // Single throws when no POU, or more than one POU, has the definition's
            // UserDefineFunctionPouName. So every definition needs exactly one POU with that name.
            // For example, definitions named "A" and "B" with POUs "A" and "B" each get that POU's
            // Id, and a missing "B" POU stops the restore with an exception.
            foreach (var udfb in uploadedProject.SoftwareConfiguration.UserDefineFunctionBlocks)
            {
                udfb.UserDefineFunctionPouId = uploadedProject.SoftwareConfiguration.UserFunctionBlockPous.Single(udfp => udfp.Name == udfb.UserDefineFunctionPouName).Id;
            }

            // The parser engine is optional here. Ranges are evaluated only when the locator
            // returns an engine and the metadata carries a MultiOperandRanges list. Otherwise this
            // step is skipped without error.
            var instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
            if (instructionParserEngine != null && metadataEntity.MultiOperandRanges != null)
            {
                instructionParserEngine.EvaluateRangesFromUpload(metadataEntity.MultiOperandRanges.ToArray());
            }
        }

        /// <summary>
        /// Runs the full light restore first, then adds data-logging blocks. OfType keeps only the
        /// generic function blocks that are DataLoggingBlock instances, so the other blocks in that
        /// list are not passed on here.
        /// </summary>
        public static void RestoreLightMetadatasForCompare(MetaDataEntity metadataEntity, ProjectDescriptor uploadedProject)
        {
            RestoreLightMetadatas(metadataEntity, uploadedProject);
            BasePlcObjectHelper<FunctionBlockBase>.RestoreDatalogFunctionBlocks(uploadedProject.SoftwareConfiguration.FunctionBlocks, metadataEntity.GenericFunctionBlocks.OfType<DataLoggingBlock>());
        }

        
        /// <summary>
        /// Ordinal comparison orders names by character code and ignores culture. For example,
        /// "Abc" sorts before "abc", because 'A' (65) is less than 'a' (97).
        /// </summary>
        private static Comparison<PouMetadata> compareByName = new Comparison<PouMetadata>((pou1, pou2) => string.Compare(pou1.Name, pou2.Name, StringComparison.Ordinal));
        /// <summary>
        /// Orders POU metadata by Id using the Id type's own CompareTo, so smaller ids come first.
        /// </summary>
        private static Comparison<PouMetadata> compareById = new Comparison<PouMetadata>((pou1, pou2) => pou1.Id.CompareTo(pou2.Id));
    }
}
