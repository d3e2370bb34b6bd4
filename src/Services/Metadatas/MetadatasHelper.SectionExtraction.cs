/*
 * Turns program and hardware entities into metadata objects: IL/Ladder POUs, Grafcet transitions,
 * subroutines, devices, the IO scanner, and loop-condition and temp-memory relations. Each method
 * is static and builds fresh objects from its arguments, with no shared state. What gets copied
 * depends on the DownloadSettings flags: names and comments are either kept or replaced by
 * localized defaults or empty strings. Two feature versions from IManagementLevelService are
 * compared with projectVersion. The PlantMode version decides whether default-looking rungs are
 * dropped, and the ExecutionEvents version decides whether subroutine numbers are recorded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    public partial class MetadatasHelper {

        /// <summary>
        /// Builds the metadata for one IL/Ladder POU and one RungMetadata per rung, in RungEntities
        /// order. A rung may be left out of the result under the version rule applied below.
        /// </summary>
        private static PouMetadata ExtractIlLadderPouMetadata(IManagementLevelService managementLevelService, IlLadderPou ilLadderPou, Version projectVersion, DownloadSettings downloadSettings)
        {
            // With DownloadPouNamesComments off, the name becomes the localized default and the
            // comment an empty string. With it on, an empty source comment is stored as null
            // instead, so off and on-but-blank give different values.
            var pouMetadata = new PouMetadata
            {
                Name = downloadSettings.DownloadPouNamesComments ? ilLadderPou.Name : LocalizationResources.DefaultPouName,
                Comment = downloadSettings.DownloadPouNamesComments ? (string.IsNullOrEmpty(ilLadderPou.Comment) ? null : ilLadderPou.Comment) : string.Empty,
                SectionNumber = ilLadderPou.SectionNumber
            };

            foreach (var rung in ilLadderPou.RungEntities)
            {
                var rungMetadata = new RungMetadata
                {
                    Name = downloadSettings.DownloadRungNamesComments ? rung.Name : string.Empty,
                    MainComment = downloadSettings.DownloadRungNamesComments ? rung.MainComment : string.Empty,
                    RungIndex = rung.RungIndex
                };

                if (downloadSettings.DownloadIlComments)
                {
                    var ilCommentIndex = 0;
                    // Only instruction lines with non-empty text are visited, so blank lines never
                    // consume an index.
                    foreach (var instructionLine in rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                    {
                        if (!string.IsNullOrEmpty(instructionLine.Comment))
                        {
                            rungMetadata.Comments.Add(new ObjectMetadata() { Coment = instructionLine.Comment, Index = ilCommentIndex });
                        }

                        // The index advances for every visited line, commented or not, so Index is
                        // the line's position among non-empty lines. For example, lines "LD", ""
                        // and "ST" with a comment only on "ST" give one entry with Index 1.
                        ilCommentIndex++;
                    }
                }

                // For projects older than the PlantMode version every rung is kept. From that
                // version on, a rung is kept only when IsDefault returns false for its metadata,
                // which is checked after the IL comments have been added.
                if (projectVersion < managementLevelService.GetProjectVersion(ManagementLevel.PlantMode) || !rungMetadata.IsDefault())
                {
                    pouMetadata.Rungs.Add(rungMetadata);
                }
            }

            return pouMetadata;
        }

        /// <summary>
        /// Same construction as the IL/Ladder POU case, but for transition POUs. The difference is
        /// that a rung name that isn't downloaded gets a numbered default transition name instead
        /// of an empty string.
        /// </summary>
        private static PouMetadata ExtractTransitionPouMetadata(IManagementLevelService managementLevelService, IlLadderPou ilLadderPou, Version projectVersion, DownloadSettings downloadSettings)
        {
            var pouMetadata = new PouMetadata
                {
                    Name = downloadSettings.DownloadPouNamesComments ? ilLadderPou.Name : LocalizationResources.DefaultPouName,
                    Comment = downloadSettings.DownloadPouNamesComments ? (string.IsNullOrEmpty(ilLadderPou.Comment) ? null : ilLadderPou.Comment) : string.Empty,
                    SectionNumber = ilLadderPou.SectionNumber
                };

            // An index loop is used because the zero-based position feeds the default transition
            // name.
            for (int transitionIndex = 0; transitionIndex < ilLadderPou.RungEntities.Count; transitionIndex++)
            {
                var rung = ilLadderPou.RungEntities.ElementAt(transitionIndex);

                var rungMetadata = new RungMetadata
                {
                    Name = downloadSettings.DownloadRungNamesComments ? rung.Name : string.Format(CultureInfo.CurrentCulture, LocalizationResources.GrafcetTransitionDefaultName, transitionIndex + 1),
                    MainComment = downloadSettings.DownloadRungNamesComments ? rung.MainComment : string.Empty,
                    RungIndex = rung.RungIndex
                };

                if (downloadSettings.DownloadIlComments)
                {
                    var ilCommentIndex = 0;
                    foreach (var instructionLine in rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                    {
                        if (!string.IsNullOrEmpty(instructionLine.Comment))
                        {
                            rungMetadata.Comments.Add(new ObjectMetadata() { Coment = instructionLine.Comment, Index = ilCommentIndex });
                        }

                        ilCommentIndex++;
                    }
                }

                if (projectVersion < managementLevelService.GetProjectVersion(ManagementLevel.PlantMode) || !rungMetadata.IsDefault())
                {
                    pouMetadata.Rungs.Add(rungMetadata);
                }
            }

            return pouMetadata;
        }

        /// <summary>
        /// Builds one PouMetadata per subroutine, in enumeration order, with the same per-rung
        /// name, comment and IL comment rules as the POU methods.
        /// </summary>
        private static IEnumerable<PouMetadata> ExtractSubroutineMetadatas(IManagementLevelService managementLevelService, IEnumerable<Subroutine> allSubroutines, Version projectVersion, DownloadSettings downloadSettings)
        {
            var subroutinePouMetadatas = new List<PouMetadata>();

            // pouIndex is zero-based and is passed unshifted to the default subroutine name, so
            // the first subroutine's default name is formatted with 0.
            for (int pouIndex = 0; pouIndex < allSubroutines.Count(); pouIndex++)
            {
                var entity = allSubroutines.ElementAt(pouIndex);

                var subroutinePouMetadata = new PouMetadata
                {
                    Name = downloadSettings.DownloadPouNamesComments ? entity.Name : string.Format(CultureInfo.CurrentCulture,LocalizationResources.DefaultSubroutineName, pouIndex),
                    Comment = downloadSettings.DownloadPouNamesComments ? entity.Comment : string.Empty
                };

                // Event and periodic POUs always keep their real name, even with
                // DownloadPouNamesComments off. Their comment still follows the setting.
                if (entity is EventPou || entity is PeriodicPou)
                {
                    subroutinePouMetadata.Name = entity.Name;
                }

                // SrNumber is set from the ExecutionEvents version onward; in older versions it is
                // left unset.
                if (projectVersion >= managementLevelService.GetProjectVersion(ManagementLevel.ExecutionEvents))
                {
                    subroutinePouMetadata.SrNumber = entity.Number;
                }
                // SectionNumber is copied whatever the version, unlike SrNumber above.
                subroutinePouMetadata.SectionNumber = entity.SectionNumber;

                foreach (var rung in entity.RungEntities)
                {
                    var rungMetadata = new RungMetadata
                    {
                        Name = downloadSettings.DownloadRungNamesComments ? rung.Name : string.Empty,
                        MainComment = downloadSettings.DownloadRungNamesComments ? rung.MainComment : string.Empty,
                        RungIndex = rung.RungIndex
                    };

                    if (downloadSettings.DownloadIlComments)
                    {
                        int ilCommentIndex = 0;
                        // As in the POU methods, comment indices count only instruction lines with
                        // non-empty text.
                        foreach (var instructionLine in rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                        {
                            if (!string.IsNullOrEmpty(instructionLine.Comment))
                            {
                                rungMetadata.Comments.Add(new ObjectMetadata() { Coment = instructionLine.Comment, Index = ilCommentIndex });
                            }
                            ilCommentIndex++;
                        }
                    }

                    // The same PlantMode rule as for POU rungs decides whether this rung is kept.
                    if (projectVersion < managementLevelService.GetProjectVersion(ManagementLevel.PlantMode) || !rungMetadata.IsDefault())
                    {
                        subroutinePouMetadata.Rungs.Add(rungMetadata);
                    }

                }

                // The subroutine itself is always added, even when none of its rungs survived the
                // PlantMode filter.
                subroutinePouMetadatas.Add(subroutinePouMetadata);
            }

            return subroutinePouMetadatas;
        }

        /// <summary>
        /// Copies the device's name and input/output module values, then fills each IO category
        /// through BasePlcObjectHelper. Each call is given the same version and the
        /// DownloadSymbolsComments flag.
        /// </summary>
        private static DeviceMetadata ExtractMetadatasFromDeviceObject(DeviceObject device, IManagementLevelService managementLevelService, Version projectVersion, DownloadSettings downloadSettings)
        {
            var deviceMetadata = new DeviceMetadata
            {
                InputModule = device.InputModule, OutputModule = device.OutputModule, Name = device.Name
            };

            BasePlcObjectHelper<AnalogIO>.AddBasePlcObject(deviceMetadata.AnalogInput, device.AnalogInputs, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<AnalogIoStatus>.AddBasePlcObject(deviceMetadata.AnalogInputStatus, device.AnalogInputsStatus, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<AnalogIO>.AddBasePlcObject(deviceMetadata.AnalogOutput, device.AnalogOutputs, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<AnalogIoStatus>.AddBasePlcObject(deviceMetadata.AnalogOutputStatus, device.AnalogOutputsStatus, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<DiscretInput>.AddBasePlcObject(deviceMetadata.DigitalInputs, device.DigitalInputs, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<DiscretOutput>.AddBasePlcObject(deviceMetadata.DigitalOutputs, device.DigitalOutputs, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<HighSpeedCounter>.AddBasePlcObject(deviceMetadata.HighSpeedCounters, device.HighSpeedCounters, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            BasePlcObjectHelper<PulseTrainOutput>.AddBasePlcObject(deviceMetadata.PulseTrainOutputs, device.PulseTrainOutputs, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);

            // Network assemblies and Modbus register collections exist only on CPU devices, so
            // other devices leave those metadata collections untouched.
            var cpu = device as CpuDeviceObject;

            if (cpu != null)
            {
                BasePlcObjectHelper<NetworkObject>.AddBasePlcObject(deviceMetadata.InputAssemblys, cpu.InputAssemblys, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
                BasePlcObjectHelper<NetworkObject>.AddBasePlcObject(deviceMetadata.OutputAssemblys, cpu.OutputAssemblys, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
                BasePlcObjectHelper<NetworkObject>.AddBasePlcObject(deviceMetadata.InputRegisters, cpu.InputRegisters, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
                BasePlcObjectHelper<NetworkObject>.AddBasePlcObject(deviceMetadata.HoldingRegisters, cpu.HoldingRegisters, managementLevelService, projectVersion, downloadSettings.DownloadSymbolsComments);
            }

            return deviceMetadata;
        }

        /// <summary>
        /// Returns the IO scanner from whichever source has one, or null if none does. The checks
        /// run in sequence and each match overwrites the previous one, so the last match wins. The
        /// order of precedence, highest first, is the Ethernet Modbus TCP slave, cartridge 2,
        /// cartridge 1, the CPU's additional serial line, then the main serial line.
        /// </summary>
        private static IoScannerEntityBase ExtractIoScannerMetadata(PlcEntity plc)
        {
             IoScannerEntityBase ioScanner = null;

             // plc.SerialLineConfiguration, plc.Cpu and plc.Cpu.EthernetConfiguration are
             // dereferenced without null checks, so callers must supply them.
             if (plc.SerialLineConfiguration.Protocol == Entities.PLCObjects.SerialLine.Protocol.MBFipIOScanner)
             {
                 ioScanner = plc.SerialLineConfiguration.IoScannerEntity;
             }

             if (plc.Cpu.AdditionalSerialLineConfiguration != null && plc.Cpu.AdditionalSerialLineConfiguration.Protocol == Entities.PLCObjects.SerialLine.Protocol.MBFipIOScanner)
             {
                 ioScanner = plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity;
             }

             if (plc.Cartridge1 != null && plc.Cartridge1.AdditionalSerialLineConfiguration != null && plc.Cartridge1.AdditionalSerialLineConfiguration.Protocol == Entities.PLCObjects.SerialLine.Protocol.MBFipIOScanner)
             {
                 ioScanner = plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity;
             }

             if (plc.Cartridge2 != null && plc.Cartridge2.AdditionalSerialLineConfiguration != null && plc.Cartridge2.AdditionalSerialLineConfiguration.Protocol == Entities.PLCObjects.SerialLine.Protocol.MBFipIOScanner)
             {
                 ioScanner = plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity;
             }

             // A Modbus TCP slave counts as the scanner only when IsIoScanner is set. In that case
             // it replaces any serial-line scanner found earlier.
             if (plc.Cpu.EthernetConfiguration.ModbusTcpSlave != null && plc.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
             {
                 ioScanner = plc.Cpu.EthernetConfiguration.ModbusTcpSlave;
             }

            return ioScanner;
        }

        private static IEnumerable<LoopCondLabelRelationMetadata> ExtractLoopCondLabelRelationMetadatas(IManagementLevelService managementLevelService, IEnumerable<LoopCondLabelRelation> loopCondLabelRelations, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Maps each relation through the single-item extractor below and materializes the
            // result into a list, so it is computed once rather than on every enumeration.
            return loopCondLabelRelations.Select(pou => ExtractLoopCondLabelRelationMetadata(managementLevelService, pou, projectVersion, downloadSettings)).ToList();
        }

        private static LoopCondLabelRelationMetadata ExtractLoopCondLabelRelationMetadata(IManagementLevelService managementLevelService, LoopCondLabelRelation loopCondLabelRelation, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Only Type, Index and Label are carried over. The download settings and the version
            // have no effect on this result.
            var loopCondLabelRelationMetadata = new LoopCondLabelRelationMetadata
            {
                Type = loopCondLabelRelation.Type,
                Index = loopCondLabelRelation.Index,
                Label = loopCondLabelRelation.Label
            };

            return loopCondLabelRelationMetadata;
        }

        private static IEnumerable<TempMemoryRelationMetadata> ExtractTempMemoryRelationMetadatas(IManagementLevelService managementLevelService, IEnumerable<TempMemoryRelation> tempMemoriesRelations, Version projectVersion, DownloadSettings downloadSettings)
        {
            // Maps each temp-memory relation through its single-item extractor, preserving input
            // order, and materializes the result into a list.
            return tempMemoriesRelations.Select(tmp => ExtractTempMemoryRelationMetadata(managementLevelService, tmp, projectVersion, downloadSettings)).ToList();
        }
    }
}
