/*
 * Two jobs are handled here. Going out, the project's IO scanner is flattened into a list of bus
 * coupler metadata entries, and a temp memory relation is turned into its metadata object. Coming
 * back, RestoreIoScanner writes metadata values back into the IO scanner of a destination project
 * descriptor. IoScannerHelper.GetIoScannerEntity supplies the scanner in both directions. Nothing
 * is matched by identity: devices, channels, init requests and module extensions are paired by
 * list position, and IO entries by their Index property. Wherever the two sides differ in length,
 * the extra items are skipped or logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using System.Windows.Media.Media3D;

using Entities = JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    /// <summary>
    /// Helper methods for Metadata manipulation
    /// </summary>
    public partial class MetadatasHelper
    {
        #region Metadatas extractions

        /// <summary>
        /// Extract buscoupler module extension metadata
        /// </summary>
        /// <param name="managementLevelService"></param>
        /// <param name="projectDescriptor">The project descriptor</param>
        /// <param name="projectVersion">The project version</param>
        /// <param name="downloadSettings"></param>
        /// <returns>Metadata</returns>
        private static List<BuscouplerModuleExtensionMetadata> ExtractBuscouplerModuleExtensionMetadata(
            IManagementLevelService managementLevelService,
            ProjectDescriptor projectDescriptor,
            Version projectVersion,
            DownloadSettings downloadSettings)
        {
            // The list stays empty when the project has no IO scanner, so callers get an empty
            // list rather than null.
            List<BuscouplerModuleExtensionMetadata> result = new List<BuscouplerModuleExtensionMetadata>();

            int ioScannerBusAddress;
            // The bus address comes back through the out parameter and is stamped as AddressBC on
            // every entry built below. The third argument is passed as false here, as it is in
            // RestoreIoScanner.
            var ioScannerEntity = IoScannerHelper.GetIoScannerEntity(projectDescriptor, out ioScannerBusAddress, false);
            if (ioScannerEntity != null)
            {
                // Entries are emitted in this nesting order: device, then module extension, then
                // the six field categories in a fixed sequence (analog in, analog out, analog in
                // status, analog out status, digital in, digital out), then field position.
                for (int deviceIndex = 0; deviceIndex < ioScannerEntity.Devices.Count; deviceIndex++)
                {
                    var device = ioScannerEntity.Devices[deviceIndex];
                    // moduleExtensionIndex is the position in ModulesExtensionObject, not the
                    // module extension's own Index property, which RestoreIoScanner handles
                    // separately.
                    for (int moduleExtensionIndex = 0; moduleExtensionIndex < device.ModulesExtensionObject.Count; moduleExtensionIndex++)
                    {
                        var moduleExtension = device.ModulesExtensionObject[moduleExtensionIndex];
                        // fieldIndex restarts at 0 in each category, so AddressField alone is
                        // ambiguous and the Entry type is what tells the categories apart.
                        for (int fieldIndex = 0; fieldIndex < moduleExtension.AnalogInputs.Count; fieldIndex++)
                        {
                            var analogInput = moduleExtension.AnalogInputs[fieldIndex];
                            // Only fields that carry a symbol or a comment are recorded. Fields
                            // with both empty or null produce no entry, so the result lists
                            // annotated fields only.
                            if (!string.IsNullOrEmpty(analogInput.Comment) || !string.IsNullOrEmpty(analogInput.Symbol))
                            {
                                // For example, device 1, module extension 0, analog input 2 with
                                // symbol "X" yields AddressDevice=1, AddressModuleExtension=0,
                                // AddressField=2, Entry=AnalogInput. All address parts are
                                // narrowed to short.
                                result.Add(new BuscouplerModuleExtensionMetadata
                                {
                                    AddressBC = (short)ioScannerBusAddress,
                                    AddressDevice = (short)deviceIndex,
                                    AddressModuleExtension = (short)moduleExtensionIndex,
                                    AddressField = (short)fieldIndex,
                                    Entry = BuscouplerModuleExtensionMetadata.EntryType.AnalogInput,
                                    Symbol = analogInput.Symbol,
                                    Comment = analogInput.Comment
                                });
                            }
                        }

                        // Analog outputs follow the same filter and addressing, with their own
                        // field positions starting from 0.
                        for (int fieldIndex = 0; fieldIndex < moduleExtension.AnalogOutputs.Count; fieldIndex++)
                        {
                            var analogOutput = moduleExtension.AnalogOutputs[fieldIndex];
                            if (!string.IsNullOrEmpty(analogOutput.Comment) || !string.IsNullOrEmpty(analogOutput.Symbol))
                            {
                                result.Add(new BuscouplerModuleExtensionMetadata
                                {
                                    AddressBC = (short)ioScannerBusAddress,
                                    AddressDevice = (short)deviceIndex,
                                    AddressModuleExtension = (short)moduleExtensionIndex,
                                    AddressField = (short)fieldIndex,
                                    Entry = BuscouplerModuleExtensionMetadata.EntryType.AnalogOutput,
                                    Symbol = analogOutput.Symbol,
                                    Comment = analogOutput.Comment
                                });
                            }
                        }

                        // Status entries use their own lists, so status field 0 and analog input
                        // field 0 of the same extension become two separate entries that differ
                        // only in Entry.
                        for (int fieldIndex = 0; fieldIndex < moduleExtension.AnalogInputsStatus.Count; fieldIndex++)
                        {
                            var analogInputStatus = moduleExtension.AnalogInputsStatus[fieldIndex];
                            if (!string.IsNullOrEmpty(analogInputStatus.Comment) || !string.IsNullOrEmpty(analogInputStatus.Symbol))
                            {
                                result.Add(new BuscouplerModuleExtensionMetadata
                                {
                                    AddressBC = (short)ioScannerBusAddress,
                                    AddressDevice = (short)deviceIndex,
                                    AddressModuleExtension = (short)moduleExtensionIndex,
                                    AddressField = (short)fieldIndex,
                                    Entry = BuscouplerModuleExtensionMetadata.EntryType.AnalogInputStatus,
                                    Symbol = analogInputStatus.Symbol,
                                    Comment = analogInputStatus.Comment
                                });
                            }
                        }

                        // Analog output status fields are handled in the same way.
                        for (int fieldIndex = 0; fieldIndex < moduleExtension.AnalogOutputsStatus.Count; fieldIndex++)
                        {
                            var analogOutputStatus = moduleExtension.AnalogOutputsStatus[fieldIndex];
                            if (!string.IsNullOrEmpty(analogOutputStatus.Comment) || !string.IsNullOrEmpty(analogOutputStatus.Symbol))
                            {
                                result.Add(new BuscouplerModuleExtensionMetadata
                                {
                                    AddressBC = (short)ioScannerBusAddress,
                                    AddressDevice = (short)deviceIndex,
                                    AddressModuleExtension = (short)moduleExtensionIndex,
                                    AddressField = (short)fieldIndex,
                                    Entry = BuscouplerModuleExtensionMetadata.EntryType.AnalogOutputStatus,
                                    Symbol = analogOutputStatus.Symbol,
                                    Comment = analogOutputStatus.Comment
                                });
                            }
                        }

                        // Digital inputs are handled in the same way, after all analog categories
                        // of the same module extension.
                        for (int fieldIndex = 0; fieldIndex < moduleExtension.DigitalInputs.Count; fieldIndex++)
                        {
                            var digitalInput = moduleExtension.DigitalInputs[fieldIndex];
                            if (!string.IsNullOrEmpty(digitalInput.Comment) || !string.IsNullOrEmpty(digitalInput.Symbol))
                            {
                                result.Add(new BuscouplerModuleExtensionMetadata
                                {
                                    AddressBC = (short)ioScannerBusAddress,
                                    AddressDevice = (short)deviceIndex,
                                    AddressModuleExtension = (short)moduleExtensionIndex,
                                    AddressField = (short)fieldIndex,
                                    Entry = BuscouplerModuleExtensionMetadata.EntryType.DigitalInput,
                                    Symbol = digitalInput.Symbol,
                                    Comment = digitalInput.Comment
                                });
                            }
                        }

                        // Digital outputs are the last category, so they close each module
                        // extension's group of entries.
                        for (int fieldIndex = 0; fieldIndex < moduleExtension.DigitalOutputs.Count; fieldIndex++)
                        {
                            var digitalOutput = moduleExtension.DigitalOutputs[fieldIndex];
                            if (!string.IsNullOrEmpty(digitalOutput.Comment) || !string.IsNullOrEmpty(digitalOutput.Symbol))
                            {
                                result.Add(new BuscouplerModuleExtensionMetadata
                                {
                                    AddressBC = (short)ioScannerBusAddress,
                                    AddressDevice = (short)deviceIndex,
                                    AddressModuleExtension = (short)moduleExtensionIndex,
                                    AddressField = (short)fieldIndex,
                                    Entry = BuscouplerModuleExtensionMetadata.EntryType.DigitalOutput,
                                    Symbol = digitalOutput.Symbol,
                                    Comment = digitalOutput.Comment
                                });
                            }
                        }
                    }
                }
            }
            // Entry order follows the loop nesting and is not sorted afterwards.
            return result;
        }

        /// <summary>
        /// Extract a temp memory relation metadata.
        /// </summary>
        /// <param name="managementLevelService"></param>
        /// <param name="tempMemoryRelation">The temp memory relation</param>
        /// <param name="projectVersion">The project version</param>
        /// <param name="downloadSettings"></param>
        /// <returns>Metadata</returns>
        private static TempMemoryRelationMetadata ExtractTempMemoryRelationMetadata(
            IManagementLevelService managementLevelService,
            TempMemoryRelation tempMemoryRelation,
            Version projectVersion,
            DownloadSettings downloadSettings)
        {
            // The metadata keeps only the temp memory addresses, the section number and the rung
            // index of the relation. No other part of the relation is carried over.
            TempMemoryRelationMetadata tempMemoryRelationMetadata = new TempMemoryRelationMetadata
            {
                TempMemoryAddress = tempMemoryRelation.TempMemoryAddresses,
                SectionNumber = tempMemoryRelation.SectionNumber,
                RungIndex = tempMemoryRelation.RungIndex
            };

            // A new metadata object is built on every call, so repeated calls with the same
            // relation give distinct instances.
            return tempMemoryRelationMetadata;
        }
        #endregion Metadatas extractions

        #region Metadatas updates

        #region Io scanner

        /// <summary>
        /// Restore io scanner from metadata
        /// </summary>
        /// <param name="metadataIoScanner">The metadata object</param>
        /// <param name="dest">The destination entity project descriptor</param>
        /// <param name="managementLevelService"></param>
        /// <param name="projectVersion">The project version</param>
        private static void RestoreIoScanner(IoScannerEntityBase metadataIoScanner, ProjectDescriptor dest, IManagementLevelService managementLevelService, Version projectVersion)
        {
            // Null metadata means there is nothing to restore. The destination project is left
            // untouched.
            if (metadataIoScanner == null)
            {
                return;
            }

            // The bus address is not needed for restoring, so the out value is ignored.
            int waste;
            // The destination scanner is updated in place, so every assignment below changes the
            // project descriptor passed as dest.
            var projectIoScanner = IoScannerHelper.GetIoScannerEntity(dest, out waste, false);

            // Without a scanner in the destination, nothing is restored at all, including the
            // device status, input status and drive lists handled at the end.
            if (projectIoScanner != null)
            {
                //Resolve devices
                for (int i = 0; i < projectIoScanner.Devices.Count && i < metadataIoScanner.Devices.Count; i++)
                {
                    // Devices are paired by position, not by identity, and only up to the
                    // shorter of the two device lists; extra project devices are left as they are.
                    projectIoScanner.Devices[i].Name = metadataIoScanner.Devices[i].Name;

                    #region Relations management

                    //Resolve init requests
                    for (int j = 0; j < metadataIoScanner.Devices[i].InitRequests.Count; j++)
                    {
                        // When the metadata has more init requests than the project, each surplus
                        // one is logged and skipped rather than added. For example, 5 in the
                        // metadata against 3 in the project logs twice, for j=3 and j=4.
                        if (projectIoScanner.Devices[i].InitRequests.Count <= j)
                        {
                            // The message reports both counts so that the size mismatch can be
                            // seen in the log.
                            Logger.LogError(
                                $"Metadata init request count {metadataIoScanner.Devices[i].InitRequests.Count} - Project init request count {projectIoScanner.Devices[i].InitRequests.Count}."
                            );
                        }
                        else
                        {
                            // Only the comment is restored. The rest of each project init request
                            // stays as the project defines it.
                            projectIoScanner.Devices[i].InitRequests[j].Comment = metadataIoScanner.Devices[i].InitRequests[j].Comment;
                        }
                    }

                    // The device index is fetched from dest on every pass of the device loop.
                    int deviceIndex = IoScannerHelper.GetIoScannerDeviceIndex(dest);

                    #region Resolve inputs outputs

                    //Resolve inputs and outputs of the device
                    for (int j = 0; j < metadataIoScanner.Devices[i].Channels.Count; j++)
                    {
                        // A surplus metadata channel is logged and skipped, just like a surplus
                        // init request.
                        if (projectIoScanner.Devices[i].Channels.Count <= j)
                        {
                            // This error is written once per surplus channel.
                            Logger.LogError(
                                $"Metadata channels count {metadataIoScanner.Devices[i].Channels.Count} - Project channels count {projectIoScanner.Devices[i].Channels.Count}."
                            );
                        }
                        else
                        {
                            // The name must be set before the loops below, because those loops
                            // copy this new name into the IO entries.
                            projectIoScanner.Devices[i].Channels[j].Name = metadataIoScanner.Devices[i].Channels[j].Name;
                            // The channel comment is restored together with the name, by the same
                            // position j.
                            projectIoScanner.Devices[i].Channels[j].Comment = metadataIoScanner.Devices[i].Channels[j].Comment;

                            // The filter matches on Index alone. Every entry in the scanner-wide
                            // digital input list whose Index equals j gets this channel's name,
                            // whatever device it belongs to.
                            foreach (DigitalIoScanner digitalInput in projectIoScanner.DigitalInputsIoScanner.Where(io => io.Index.Equals(j)))
                            {
                                digitalInput.Channel = projectIoScanner.Devices[i].Channels[j].Name;
                            }

                            // Digital outputs are relinked in the same way.
                            foreach (DigitalIoScanner digitalOutput in projectIoScanner.DigitalOutputsIoScanner.Where(io => io.Index.Equals(j)))
                            {
                                digitalOutput.Channel = projectIoScanner.Devices[i].Channels[j].Name;
                            }

                            // Register inputs pick up the restored channel name in the same way.
                            foreach (RegisterIoScanner registerInput in projectIoScanner.RegisterInputsIoScanner.Where(io => io.Index.Equals(j)))
                            {
                                registerInput.Channel = projectIoScanner.Devices[i].Channels[j].Name;
                            }

                            // Register outputs pick up the restored channel name in the same way.
                            foreach (RegisterIoScanner registerOutput in projectIoScanner.RegisterOutputsIoScanner.Where(io => io.Index.Equals(j)))
                            {
                                registerOutput.Channel = projectIoScanner.Devices[i].Channels[j].Name;
                            }
                        }
                    }
                    #endregion Resolve inputs outputs

                    #region Resolve Module Extensions

                    //Resolve Module Extension
                    for (int j = 0; j < projectIoScanner.Devices[i].ModulesExtensionObject.Count; j++)
                    {
                        // Pairing stops at the shorter list. Project module extensions beyond the
                        // metadata count keep their current values.
                        if (j >= metadataIoScanner.Devices[i].ModulesExtensionObject.Count)
                        {
                            break;
                        }

                        // The module extension's Index property is restored, which can differ from
                        // its list position j.
                        projectIoScanner.Devices[i].ModulesExtensionObject[j].Index = metadataIoScanner.Devices[i].ModulesExtensionObject[j].Index;
                        // The hardware id is taken from the metadata position with the same index.
                        projectIoScanner.Devices[i].ModulesExtensionObject[j].HardwareId = metadataIoScanner.Devices[i].ModulesExtensionObject[j].HardwareId;
                        // Only NumRelays is written into the existing TechnicalConfiguration
                        // object. The object itself is not replaced, so its other settings stay as
                        // they are.
                        projectIoScanner.Devices[i].ModulesExtensionObject[j].TechnicalConfiguration.NumRelays = metadataIoScanner.Devices[i].ModulesExtensionObject[j].TechnicalConfiguration.NumRelays;
                    }

                    #endregion Resolve Module Extensions
                    #endregion Relations management
                }

                #region Symbol comment management

                //Resolve inputs
                foreach (DigitalIoScanner digitalInput in metadataIoScanner.DigitalInputsIoScanner.Where(io => io.Index < projectIoScanner.DigitalInputsIoScanner.Count))
                {
                    // Entries are found by the metadata entry's Index, not by enumeration order.
                    // An entry whose Index is past the end of the project list is dropped by the
                    // Where filter, so Index 10 against 8 project inputs is ignored.
                    projectIoScanner.DigitalInputsIoScanner[digitalInput.Index].Symbol = digitalInput.Symbol;
                    projectIoScanner.DigitalInputsIoScanner[digitalInput.Index].Comment = digitalInput.Comment;
                }

                //Resolve outputs
                foreach (DigitalIoScanner digitalOutput in metadataIoScanner.DigitalOutputsIoScanner.Where(io => io.Index < projectIoScanner.DigitalOutputsIoScanner.Count))
                {
                    // Digital outputs follow the same bounds rule as digital inputs. Only Symbol
                    // and Comment change, so the Channel set earlier is kept.
                    projectIoScanner.DigitalOutputsIoScanner[digitalOutput.Index].Symbol = digitalOutput.Symbol;
                    projectIoScanner.DigitalOutputsIoScanner[digitalOutput.Index].Comment = digitalOutput.Comment;
                }

                //Resolve inputs
                foreach (RegisterIoScanner registerInput in metadataIoScanner.RegisterInputsIoScanner.Where(io => io.Index < projectIoScanner.RegisterInputsIoScanner.Count))
                {
                    // Register inputs are restored by Index in the same way, with the same bounds
                    // rule.
                    projectIoScanner.RegisterInputsIoScanner[registerInput.Index].Symbol = registerInput.Symbol;
                    projectIoScanner.RegisterInputsIoScanner[registerInput.Index].Comment = registerInput.Comment;
                }

                //Resolve outputs
                foreach (RegisterIoScanner registerOutput in metadataIoScanner.RegisterOutputsIoScanner.Where(io => io.Index < projectIoScanner.RegisterOutputsIoScanner.Count))
                {
                    // Register outputs are restored by Index in the same way, with the same bounds
                    // rule.
                    projectIoScanner.RegisterOutputsIoScanner[registerOutput.Index].Symbol = registerOutput.Symbol;
                    projectIoScanner.RegisterOutputsIoScanner[registerOutput.Index].Comment = registerOutput.Comment;
                }

                #endregion Symbol comment management

                #region Device status management
                // Device status registers are restored through the shared generic helper, which
                // receives the management level service and the project version.
                BasePlcObjectHelper<RegisterIoScannerStatus>.RestaureBasePlcObjects(projectIoScanner.RegisterDeviceStatusIoScanner, metadataIoScanner.RegisterDeviceStatusIoScanner, managementLevelService, projectVersion);
                #endregion Device status management

                #region Input status management
                // Input status registers go through the same helper, using the same type argument
                // as the device status list.
                BasePlcObjectHelper<RegisterIoScannerStatus>.RestaureBasePlcObjects(projectIoScanner.RegisterInputsStatusIoScanner, metadataIoScanner.RegisterInputsStatusIoScanner, managementLevelService, projectVersion);
                #endregion Input status management
                
                #region CiA402 drive First iteration management
                // Drives are restored last, through the same helper typed for Drive.
                BasePlcObjectHelper<Drive>.RestaureBasePlcObjects(projectIoScanner.Drives, metadataIoScanner.Drives, managementLevelService, projectVersion);
                #endregion CiA402 drive First iteration management
            }
        }

        #endregion Io scanner
        #endregion Metadatas updates
    }
}
