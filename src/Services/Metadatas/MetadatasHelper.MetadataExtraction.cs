/*
 * Builds a MetaDataEntity from a ProjectDescriptor for download. The full extraction copies the
 * project properties chosen by the download settings, device metadata for the controller,
 * extensions and cartridges, customised system bits and words, per-type PLC object tables, watch
 * lists and program-structure metadata. The program-only extraction copies just the
 * program-structure parts. Both compute the project version once from the management level and
 * pass it, with the download settings, to every helper, so each helper filters by the same version
 * and flags.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
    using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
    using static JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Subroutine;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

    public partial class MetadatasHelper
    {
        /// <summary>
        /// Produces the full metadata set. The order in which the collections are filled follows
        /// the target metadata layout, so reordering calls changes the output order.
        /// </summary>
        private static MetaDataEntity ExtractMetadatas(ProjectDescriptor project, IManagementLevelService managementLevelService)
        {
            if (project == null)
            {
                // A null project raises ArgumentOutOfRangeException, not ArgumentNullException, so
                // callers that catch by exception type must expect this one.
                throw new ArgumentOutOfRangeException("project");
            }

            // Read once and reused for every flag test below and passed to each helper, so all
            // sections see the same settings.
            DownloadSettings downloadSettings = project.GlobalProperties.DownloadSettings;
            // Used below to gate cartridge extraction and passed to every helper so each can
            // filter by version.
            Version projectVersion = managementLevelService.GetProjectVersion(project.ManagementLevel);

            MetaDataEntity metaDataEntity = new MetaDataEntity();

            // The `as` cast yields null when the registered parser engine does not implement
            // IInternalParserEngine; then MultiOperandRanges keeps whatever value MetaDataEntity
            // starts with.
            IInternalParserEngine parserService = ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as IInternalParserEngine;

            if (parserService != null)
            {
                // Only the Online variants of the parser's multi-operand flags are copied into the
                // metadata.
                metaDataEntity.MultiOperandRanges = new MultiOperandRangesMetadata
                {
                    MultiFbAllowed = parserService.MultiOperandRanges.MultiFbAllowedOnline,
                    MultiOperandInMastAndFreePouRangeAllowed = parserService.MultiOperandRanges.MultiOperandInMastAndFreePouRangeAllowedOnline,
                    MultiOperandInFastPouRangeAllowed = parserService.MultiOperandRanges.MultiOperandInFastPouRangeAllowedOnline,
                    MultiOperandInUdfPouRangeAllowed = parserService.MultiOperandRanges.MultiOperandInUdfPouRangeAllowedOnline,
                    MultiOperandInUdfbPouRangeAllowed = parserService.MultiOperandRanges.MultiOperandInUdfbPouRangeAllowedOnline
                };
            }

            // A null modem reference is stored as an empty string, so consumers never see null
            // here.
            metaDataEntity.ModemReference = project.HardwareConfiguration.Plc.SerialLineConfiguration.ModemReference ?? string.Empty;

            metaDataEntity.TraceTimeBase = project.SoftwareConfiguration.TraceTimeBase;

            metaDataEntity.GlobalProperties = new GlobalProperties(false);

            // The download settings themselves are copied on every call, whatever their flag
            // values.
            metaDataEntity.GlobalProperties.DownloadSettings.Load(downloadSettings);
            // With project info enabled, everything except the image is copied; otherwise only the
            // project name is carried over and the other fields keep their constructed values.
            if (downloadSettings.DownloadProjectInfo)
            {
                metaDataEntity.GlobalProperties.ProjectInformations.LoadWithoutImage(project.GlobalProperties.ProjectInformations);
            }
            else
            {
                metaDataEntity.GlobalProperties.ProjectInformations.Name = project.GlobalProperties.ProjectInformations.Name;
            }

            // Company and front-page (user) information are copied only when their own flags are
            // set; otherwise they stay as constructed.
            if (downloadSettings.DownloadCompanyProperties)
            {
                metaDataEntity.GlobalProperties.CompanyInformations.LoadWithoutImage(project.GlobalProperties.CompanyInformations);
            }

            if (downloadSettings.DownloadFrontPageProperties)
            {
                metaDataEntity.GlobalProperties.UserInformations.Load(project.GlobalProperties.UserInformations);
            }

            // Protection settings are copied on every call, independent of any download flag.
            metaDataEntity.GlobalProperties.ProjectProtection.Load(project.GlobalProperties.ProjectProtection);

            // The controller CPU is added first, so Devices[0] is always the controller and
            // extensions follow in project order.
            DeviceMetadata controllerMetadata = ExtractMetadatasFromDeviceObject(project.HardwareConfiguration.Plc.Cpu, managementLevelService, projectVersion, downloadSettings);

            metaDataEntity.Devices.Add(controllerMetadata);

            foreach (var deviceObject in project.HardwareConfiguration.Plc.Extensions)
            {
                metaDataEntity.Devices.Add(ExtractMetadatasFromDeviceObject(deviceObject, managementLevelService, projectVersion, downloadSettings));
            }

            // The comparison is strict: a project exactly at V30 gets no cartridge metadata, only
            // later versions do. A null cartridge slot is skipped and its property stays unset.
            if (projectVersion > managementLevelService.GetProjectVersion(ManagementLevel.V30))
            {
                if (project.HardwareConfiguration.Plc.Cartridge1 != null)
                {
                    metaDataEntity.Cartridge1 = ExtractMetadatasFromDeviceObject(project.HardwareConfiguration.Plc.Cartridge1, managementLevelService, projectVersion, downloadSettings);
                }

                if (project.HardwareConfiguration.Plc.Cartridge2 != null)
                {
                    metaDataEntity.Cartridge2 = ExtractMetadatasFromDeviceObject(project.HardwareConfiguration.Plc.Cartridge2, managementLevelService, projectVersion, downloadSettings);
                }
            }

            // When download metadata is supported, system bits and words are filtered against the
            // catalog entry of the CPU reference; otherwise the generic helper decides, using the
            // symbols/comments flag.
            if (Supports.SupportsDownloadMetadata(project.ManagementLevel))
            {
                ICatalogueService serviceCatalog = ServiceLocator.Current.GetInstance<ICatalogueService>();
                Catalog.EntitiesCatalog.Device deviceCatalogItem = serviceCatalog.GetCatalogueItem(project.HardwareConfiguration.Plc.Cpu.Reference);

                // Example: a system bit whose address has catalog prenaming and whose symbol and
                // comment match it is omitted; if the user changed its comment it is included. A
                // bit with no prenaming is included only when its symbol or comment differs from
                // the default.
                foreach (var mb in project.SoftwareConfiguration.SystemBits)
                {
                    if (deviceCatalogItem.SystemBitPrenaming.ContainsKey(mb.Address))
                    {
                        //The symbol and the comment are overwritten by the catalog metadatas. In some case, there are no devices catalog
                        if (!deviceCatalogItem.SystemBitPrenaming[mb.Address].AreSymbolAndCommentEquals(mb.Symbol, mb.Comment))
                        {
                            metaDataEntity.SystemBits.Add(mb);
                        }
                    }
                    else if (!mb.AreSymbolAndCommentByDefault())
                    {
                        metaDataEntity.SystemBits.Add(mb);
                    }
                }

                // System words follow the same two-way rule as system bits, using the catalog's
                // word prenaming.
                foreach (var w in project.SoftwareConfiguration.SystemWords)
                {
                    if (deviceCatalogItem.SystemWordPrenaming.ContainsKey(w.Address))
                    {
                        //The symbol and the comment are overwritten by the catalog metadatas. In some case, there are no devices catalog
                        if (!deviceCatalogItem.SystemWordPrenaming[w.Address].AreSymbolAndCommentEquals(w.Symbol, w.Comment))
                        {
                            metaDataEntity.SystemWords.Add(w);
                        }
                    }
                    else if (!w.AreSymbolAndCommentByDefault())
                    {
                        metaDataEntity.SystemWords.Add(w);
                    }
                }
            }
            else
            {
                // On this path inclusion depends on the project version and on
                // DownloadSymbolsComments, both forwarded to the helper.
                BasePlcObjectHelper<MemoryBit>.AddBasePlcObject(metaDataEntity.SystemBits, project.SoftwareConfiguration.SystemBits, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
                BasePlcObjectHelper<SystemWord>.AddBasePlcObject(metaDataEntity.SystemWords, project.SoftwareConfiguration.SystemWords, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            }
            //To respect the metadata order
            BasePlcObjectHelper<GrafcetStep>.AddBasePlcObject(metaDataEntity.GrafcetSteps, project.SoftwareConfiguration.GrafcetSteps, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            // Each table call receives the same version and DownloadSymbolsComments flag; only the
            // target collection and source list differ per object type.
            BasePlcObjectHelper<FastCounter>.AddBasePlcObject(metaDataEntity.FastCounters, project.SoftwareConfiguration.FastCounters, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<MemoryBit>.AddBasePlcObject(metaDataEntity.MemoryBits, project.SoftwareConfiguration.MemoryBits, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<MemoryDoubleWord>.AddBasePlcObject(metaDataEntity.MemoryDoubleWords, project.SoftwareConfiguration.MemoryDoubleWords, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<MemoryFloat>.AddBasePlcObject(metaDataEntity.MemoryFloats, project.SoftwareConfiguration.MemoryFloats, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<MemoryWord>.AddBasePlcObject(metaDataEntity.MemoryWords, project.SoftwareConfiguration.MemoryWords, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<CustomSymbol>.AddBasePlcObject(metaDataEntity.CustomSymbols, project.SoftwareConfiguration.CustomSymbols, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<Pid>.AddBasePlcObject(metaDataEntity.Pids, project.SoftwareConfiguration.Pids, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<ShiftBitRegister>.AddBasePlcObject(metaDataEntity.ShiftBitRegisters, project.SoftwareConfiguration.ShiftBitRegisters, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<StepCounter>.AddBasePlcObject(metaDataEntity.StepCounters, project.SoftwareConfiguration.StepCounters, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<MessageBlock>.AddBasePlcObject(metaDataEntity.MessageBlocks, project.SoftwareConfiguration.MessageBlocks, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            
            // Extension function block metadata are added in the order of the declaration in the extension
            BasePlcObjectHelper<FunctionBlockBase>.AddBasePlcObject(metaDataEntity.GenericFunctionBlocks, project.SoftwareConfiguration.FunctionBlocks.Cast<FunctionBlockBase>(), managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);

            // Motion task tables are added after the generic function blocks, before the
            // allocation-based tables.
            BasePlcObjectHelper<MotionTaskTable>.AddBasePlcObject(metaDataEntity.MotionTaskTables, project.SoftwareConfiguration.MotionTaskTables, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            // The FollowingAllocation variant also takes the memory allocation setting of that
            // object kind, given alongside the objects themselves.
            BasePlcObjectHelper<Counter>.AddBasePlcObjectFollowingAllocation(metaDataEntity.Counters, project.SoftwareConfiguration.Counters,project.SoftwareConfiguration.CountersMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<Drum>.AddBasePlcObjectFollowingAllocation(metaDataEntity.Drums, project.SoftwareConfiguration.Drums, project.SoftwareConfiguration.DrumsMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<Register>.AddBasePlcObjectFollowingAllocation(metaDataEntity.Registers, project.SoftwareConfiguration.Registers, project.SoftwareConfiguration.RegistersMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<ScheduleBlock>.AddBasePlcObjectFollowingAllocation(metaDataEntity.ScheduleBlocks, project.SoftwareConfiguration.ScheduleBlocks, project.SoftwareConfiguration.SchsMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<TimerTM>.AddBasePlcObjectFollowingAllocation(metaDataEntity.Timers, project.SoftwareConfiguration.Timers, project.SoftwareConfiguration.TimersMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);

            // Constant words, constant floats and constant double words all pass
            // ConstantWordsMemoryAllocation, so one allocation setting governs all three.
            BasePlcObjectHelper<ConstantWord>.AddBasePlcObjectFollowingAllocation(metaDataEntity.ConstantWords, project.SoftwareConfiguration.ConstantWords, project.SoftwareConfiguration.ConstantWordsMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<ConstantFloat>.AddBasePlcObjectFollowingAllocation(metaDataEntity.ConstantMemoryFloats, project.SoftwareConfiguration.ConstantMemoryFloats, project.SoftwareConfiguration.ConstantWordsMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<ConstantDoubleWord>.AddBasePlcObjectFollowingAllocation(metaDataEntity.ConstantDoubleWords, project.SoftwareConfiguration.ConstantDoubleWords, project.SoftwareConfiguration.ConstantWordsMemoryAllocation, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);

            // Watch lists are copied as whole objects only when their flag is set; otherwise the
            // collection stays as constructed.
            if (downloadSettings.DownloadWatchLists)
            {
                metaDataEntity.WatchLists.AddRange(project.SoftwareConfiguration.WatchLists);
            }
            // User function POUs must be added before the renaming loop below, which indexes into
            // this list.
            metaDataEntity.UserFunctionPous.AddRange(ExtractUserFunctionPouMetadatas(managementLevelService, project.SoftwareConfiguration.UserFunctionPous, projectVersion, downloadSettings));

            // When POU names and comments are not downloaded, each user function name is replaced
            // by the formatted default with a 1-based position; for example the third entry gets
            // DefaultUserFunctionName formatted with 3.
            if (!downloadSettings.DownloadPouNamesComments)
            {
                for (var i = 0; i < metaDataEntity.UserFunctionPous.Count; i++)
                {
                    // CurrentCulture means digit formatting of the index follows the culture the
                    // process runs under.
                    metaDataEntity.UserFunctionPous[i].Name = string.Format(CultureInfo.CurrentCulture, Resources.NonLocalized.DefaultUserFunctionName, i + 1);
                }
            }

            metaDataEntity.UserFunctionBlockPous.AddRange(ExtractUserFunctionBlockPouMetadatas(managementLevelService, project.SoftwareConfiguration.UserFunctionBlockPous, projectVersion, downloadSettings));
            metaDataEntity.UserFunctionBlocks.AddRange(ExtractUserFunctionBlockMetadatas(managementLevelService, project.SoftwareConfiguration.UserDefineFunctionBlocks, projectVersion, downloadSettings));
            // Mast POUs are split by runtime type: IlLadderPou items go to MastIlLadderPous and
            // GrafcetPou items to GrafcetIlLadderPous; items of any other type are not extracted
            // here.
            metaDataEntity.MastIlLadderPous.AddRange(ExtractIlLadderPouMetatadas(managementLevelService, project.SoftwareConfiguration.MastPous.OfType<IlLadderPou>(), projectVersion, downloadSettings));
            metaDataEntity.GrafcetIlLadderPous.AddRange(ExtractGrafcetPouMetatadas(managementLevelService, project.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().ToList(), projectVersion, downloadSettings));
            metaDataEntity.Subroutines.AddRange(ExtractSubroutineMetadatas(managementLevelService, project.SoftwareConfiguration.AllSubroutines.ToList(), projectVersion, downloadSettings));
            // Subroutines are ordered by ascending SectionNumber. List.Sort is not stable, so
            // entries with equal section numbers may not keep their extraction order.
            metaDataEntity.Subroutines.Sort((e1, e2) => e1.SectionNumber.CompareTo(e2.SectionNumber));

            if (downloadSettings.DownloadSymbolsComments)
            {
                // The serial line IO scanner metadata is built from the whole PLC configuration
                // and is set only when symbols and comments are downloaded; otherwise the property
                // stays unset.
                metaDataEntity.SerialLineIoScanner = ExtractIoScannerMetadata(project.HardwareConfiguration.Plc);
            }

            // Loop/condition/label relations and temporary memory relations are extracted with the
            // same version and settings as the POUs they refer to.
            metaDataEntity.LoopCondLabelRelations.AddRange(ExtractLoopCondLabelRelationMetadatas(managementLevelService, project.SoftwareConfiguration.LoopCondLabelRelations, projectVersion, downloadSettings));
            metaDataEntity.TempMemoriesRelations.AddRange(ExtractTempMemoryRelationMetadatas(managementLevelService, project.SoftwareConfiguration.TempMemoriesRelations, projectVersion, downloadSettings));

            // Bus coupler module extension metadata needs the whole project rather than one
            // collection, and is added last.
            metaDataEntity.BuscouplerModuleExtensionMetadata.AddRange(ExtractBuscouplerModuleExtensionMetadata(managementLevelService, project, projectVersion , downloadSettings));

            return metaDataEntity;
        }

        /// <summary>
        /// Produces only the program-structure metadata, using the same helpers and order as the
        /// full extraction. It skips the default renaming of user functions, so names stay as
        /// extracted even when DownloadPouNamesComments is false. Devices, properties, system
        /// objects and PLC object tables are left as a new MetaDataEntity holds them.
        /// </summary>
        private static MetaDataEntity ExtractProgramMetadatas(ProjectDescriptor project, IManagementLevelService managementLevelService)
        {
            // Same version derivation as the full extraction, so both paths filter POUs
            // identically for a given project.
            Version projectVersion = managementLevelService.GetProjectVersion(project.ManagementLevel);

            MetaDataEntity metaDataEntity = new MetaDataEntity();

            DownloadSettings downloadSettings = project.GlobalProperties.DownloadSettings;

            metaDataEntity.UserFunctionPous.AddRange(ExtractUserFunctionPouMetadatas(managementLevelService, project.SoftwareConfiguration.UserFunctionPous, projectVersion, downloadSettings));
            metaDataEntity.UserFunctionBlockPous.AddRange(ExtractUserFunctionBlockPouMetadatas(managementLevelService, project.SoftwareConfiguration.UserFunctionBlockPous, projectVersion, downloadSettings));
            metaDataEntity.UserFunctionBlocks.AddRange(ExtractUserFunctionBlockMetadatas(managementLevelService, project.SoftwareConfiguration.UserDefineFunctionBlocks, projectVersion, downloadSettings));
            metaDataEntity.MastIlLadderPous.AddRange(ExtractIlLadderPouMetatadas(managementLevelService, project.SoftwareConfiguration.MastPous.OfType<IlLadderPou>(), projectVersion, downloadSettings));
            metaDataEntity.GrafcetIlLadderPous.AddRange(ExtractGrafcetPouMetatadas(managementLevelService, project.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().ToList(), projectVersion, downloadSettings));
            metaDataEntity.Subroutines.AddRange(ExtractSubroutineMetadatas(managementLevelService, project.SoftwareConfiguration.AllSubroutines.ToList(), projectVersion, downloadSettings));
            // Same ascending SectionNumber ordering as the full extraction, so subroutine order
            // matches between the two paths.
            metaDataEntity.Subroutines.Sort((e1, e2) => e1.SectionNumber.CompareTo(e2.SectionNumber));
            metaDataEntity.LoopCondLabelRelations.AddRange(ExtractLoopCondLabelRelationMetadatas(managementLevelService, project.SoftwareConfiguration.LoopCondLabelRelations, projectVersion, downloadSettings));
            metaDataEntity.TempMemoriesRelations.AddRange(ExtractTempMemoryRelationMetadatas(managementLevelService, project.SoftwareConfiguration.TempMemoriesRelations, projectVersion, downloadSettings));
            return metaDataEntity;
        }
    }
}
