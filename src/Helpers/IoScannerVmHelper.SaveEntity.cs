/*
 * Saves what the IO scanner editor shows back into the stored IO scanner entity, in a fixed order
 * of phases. First it withdraws usage records for the devices as they were stored. It then notes
 * drives whose address changed or became obsolete, and deletes each address entry no view model
 * still holds after pointing its references at "@" placeholders. Next it rebuilds every device
 * through the factory and registers usage again. Last it sorts and reindexes the address lists and
 * moves symbols, comments and axis values to renamed drive addresses. The static ongoing flag and
 * two locator-provided services are changed for the run and restored in a finally block.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Business.Controllers.ModuleEditor;
    using Business.Controllers.ModuleEditor.ViewModels;
    using Business.Controllers.ModuleProgramWorkspace.CrossReferences;
    using Business.Services.Program;
    using Entities;
    using Entities.PLCObjects;
    using Entities.PLCObjects.FunctionBlocks.Drive;
    using Entities.PLCObjects.SerialLine;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;
    using Common.CommonCore;
    using Common.CommonCore.UndoRedo;

    public static partial class IoScannerVmHelper
    {
        /// <summary>
        /// Rebuilds the stored device list of ioScannerEntity from devicesVM, removes address
        /// entries no device view model still holds, rewrites program references to those addresses
        /// with "@" placeholders, sorts and reindexes every address list, and moves drive symbols,
        /// comments and axis links to renamed addresses. The shared services are switched off for
        /// the whole run and restored at the end, also when an exception occurs part way
        /// through.
        /// </summary>
        public static void SaveIoScannerEntity(IoScannerEntityBase ioScannerEntity, IEnumerable<IoScannerDeviceViewModel> devicesVM, IModuleEditorView moduleEditorView, IoScannerDelegeteFactory factory)
        {
            // The caller's ongoing value is saved instead of assuming false, so a nested call puts
            // back the outer state rather than clearing it.
            var currentState = ongoing;
            ongoing = true;
            // Each service is fetched again from the locator on every access, and the old value is
            // read before it is overwritten so the finally block restores whatever the caller had,
            // not a fixed default.
            var oldDisableValidation = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
            var oldEnableTransaction = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            try
            {

            // Addresses of the devices as stored before this save, later compared with
            // deviceAddresses to find removed devices. ToList is needed because Devices is cleared
            // further down, and a deferred query would then see nothing.
            var initialDeviceAddresses = ioScannerEntity.Devices.Where(d => !string.IsNullOrEmpty(d.Address)).Select(d => d.Address).ToList();
            foreach (var device in ioScannerEntity.Devices)
            {
                // Gathers every PLC object this stored device refers to, namely its reset variable
                // and its channel memory bits, so their usage can be withdrawn before the device
                // is rebuilt.
                List<string> oldPlcObjectReferences = new List<string>();

                // Reset variable
                if (!string.IsNullOrEmpty(device.ResetVariable))
                {
                    oldPlcObjectReferences.Add(device.ResetVariable);
                }

                // Channel memory bit
                foreach (var channel in device.Channels)
                {
                    // Only memory bits starting with % count as object references; other non-empty
                    // values are skipped, and the same test is used when usage is added back.
                    if (!string.IsNullOrEmpty(channel.MemoryBit) && channel.MemoryBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                    {
                        oldPlcObjectReferences.Add(channel.MemoryBit);
                    }
                }
                // The empty first list and the old references as second list withdraw this
                // device's usage entries. They are keyed by the label formatted from DeviceId, the
                // same key used when usage is registered again near the end.
                SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(new List<string>(), oldPlcObjectReferences, string.Format(Resources.LocalizationResources.IoScannerDeviceIdFormat, device.DeviceId));
            }

            // All stored devices are dropped here and re-created from the view models in the
            // Create Entities loop.
            ioScannerEntity.Devices.Clear();

            List<string> deviceAddresses = new List<string>();
            foreach (var device in devicesVM)
            {
                // Channel addresses are refreshed first, so the address keys read from each
                // channels view model further down are current.
                device.ChannelsAssistantViewModel.UpdateChannelAddresses();
                if (!string.IsNullOrEmpty(device.Address))
                {
                    deviceAddresses.Add(device.Address);
                }
            }

            // Maps a device's new address to the address, symbol and comment of the PLC object at
            // its previous address, only for devices whose address changed. Dictionary.Add throws
            // if two such view models share the same new address.
            var driveConversion = new Dictionary<string, CustomSymbol>();
            foreach (var vmDevice in devicesVM)
            {
                if (vmDevice.SerialLineIoScannerDeviceEntity != null && vmDevice.Address != vmDevice.SerialLineIoScannerDeviceEntity.Address)
                {
                    var oldPlcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(vmDevice.SerialLineIoScannerDeviceEntity.Address, false, true);
                    if (oldPlcObject != null)
                    {
                        driveConversion.Add(vmDevice.Address, new CustomSymbol { Address = oldPlcObject.Address, Symbol = oldPlcObject.Symbol, Comment = oldPlcObject.Comment });
                    }
                }
            }

            var oldDeviceAddresses = new List<string>();
            // Stored entities still attached to a view model; the query is deferred and is
            // re-evaluated for every drive in the loop below.
            var oldVMDevices = devicesVM.Where(d => d.SerialLineIoScannerDeviceEntity != null).Select(d => d.SerialLineIoScannerDeviceEntity);
            var oldDriveAxes = SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<DriveFunctionBlockBase>();
            foreach (var drive in ioScannerEntity.Drives)
            {
                // A drive counts as obsolete when no surviving device still uses its address and
                // some drive function block's axis still names it. Its references are rewritten to
                // "%DRV@" before the configuration reset.
                if (oldVMDevices.All(d => d.Address != drive.Address)
                 && oldDriveAxes.Any(driveFb => driveFb.Axis.Value.GetStringValue() == drive.Address))
                {
                    oldDeviceAddresses.Add(drive.Address);
                    BusinessSearchAndReplaceTools.SearchAndReplace(drive.Address, "%DRV" + "@");
                }
            }

            // Called on every save, also when no obsolete drive was found and the list is empty.
            ResetObsoleteDriveConfiguration(oldDeviceAddresses, moduleEditorView);

            // Update entities
            var allViewModelDigitalInputs = devicesVM.SelectMany(device =>
                {
                    return device.ChannelsAssistantViewModel.DigitalInputsIoScanner.Keys;
                });

            var allEntityDigitalInputs = ioScannerEntity.DigitalInputsIoScanner.Where(ent => allViewModelDigitalInputs.All(vm => vm.Address != ent.Address))
                               .Select(ent => ent.Address);

            var allViewModelDigitalOutputs = devicesVM.SelectMany(device =>
            {
                return device.ChannelsAssistantViewModel.DigitalOutputsIoScanner.Keys;
            });

            var allEntityDigitalOutputs = ioScannerEntity.DigitalOutputsIoScanner.Where(ent => allViewModelDigitalOutputs.All(vm => vm.Address != ent.Address))
                               .Select(ent => ent.Address);

            var allViewModelRegisterInputs = devicesVM.SelectMany(device =>
            {
                return device.ChannelsAssistantViewModel.RegisterInputsIoScanner.Keys;
            });

            var allEntityRegisterInputs = ioScannerEntity.RegisterInputsIoScanner.Where(ent => allViewModelRegisterInputs.All(vm => vm.Address != ent.Address))
                             .Select(ent => ent.Address);

            var allViewModelRegisterOutputs = devicesVM.SelectMany(device =>
            {
                return device.ChannelsAssistantViewModel.RegisterOutputsIoScanner.Keys;
            });

            var allEntityRegisterOutputs = ioScannerEntity.RegisterOutputsIoScanner.Where(ent => allViewModelRegisterOutputs.All(vm => vm.Address != ent.Address))
                             .Select(ent => ent.Address);

            var allViewModelRegisterInputsStatus = devicesVM.SelectMany(device =>
            {
                return device.ChannelsAssistantViewModel.RegisterInputsStatusIoScanner.Keys;
            });

            var allEntityRegisterInputsStatus = ioScannerEntity.RegisterInputsStatusIoScanner.Where(ent => allViewModelRegisterInputsStatus.All(vm => vm.Address != ent.Address))
                             .Select(ent => ent.Address);

            var allViewModelDeviceStatus = devicesVM.SelectMany(device =>
            {
                return device.RegisterDeviceStatusIoScanner.Keys;
            });

            var allEntityDeviceStatus = ioScannerEntity.RegisterDeviceStatusIoScanner.Where(ent => allViewModelDeviceStatus.All(vm => vm.Address != ent.Address))
                             .Select(ent => ent.Address);

            // Addresses stored before the save but held by no view model now; e.g. initial {A, B,
            // C} and current {A, C} give {B}. Except also collapses duplicates.
            var removedDevices = initialDeviceAddresses.Except(deviceAddresses);

            // A removed address only deletes a drive entry when one has that exact address; other
            // removed devices leave Drives untouched here.
            foreach (var driveAddress in removedDevices)
            {
                // Update entities
                Drive drive = ioScannerEntity.Drives.FirstOrDefault(d => d.Address == driveAddress);
                if (drive != null)
                {
                    ioScannerEntity.Drives.Remove(drive);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(drive);
                }
            }

            // The loop runs over a ToList copy because entries are removed from the live
            // collection inside it.
            foreach (var addressEntity in ioScannerEntity.DigitalInputsIoScanner.ToList())
            {
                if (allEntityDigitalInputs.Contains(addressEntity.Address))
                {
                    ioScannerEntity.DigitalInputsIoScanner.Remove(addressEntity);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(addressEntity);

                    // Worked example: "%IN3.1.0" splits into ["3", "1", "0"]. If no removed status
                    // address has 3 as its first part after %IWNS, references become "%IN3.1.@".
                    // If both checks match, they become "%IN@.@.@". The address needs at least two
                    // dot-separated parts here, since splittedAddress[1] is read.
                    var splittedAddress = addressEntity.Address.Replace("%IN", string.Empty).Split('.');
                    var isRemovedDevice = allEntityDeviceStatus.Any(removedDevice => splittedAddress.FirstOrDefault() == removedDevice.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    var isRemovedInput = allEntityRegisterInputsStatus.Any(removedInput => splittedAddress.FirstOrDefault() == removedInput.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    BusinessSearchAndReplaceTools.SearchAndReplace(addressEntity.Address, string.Format("%IN{0}.{1}.{2}", isRemovedDevice ? "@" : splittedAddress[0], isRemovedInput ? "@" : splittedAddress[1], "@"));
                }
            }

            // Same steps as the digital inputs with the %QN prefix. The device and input checks
            // still compare against the removed %IWNS status addresses.
            foreach (var addressEntity in ioScannerEntity.DigitalOutputsIoScanner.ToList())
            {
                if (allEntityDigitalOutputs.Contains(addressEntity.Address))
                {
                    ioScannerEntity.DigitalOutputsIoScanner.Remove(addressEntity);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(addressEntity);

                    var splittedAddress = addressEntity.Address.Replace("%QN", string.Empty).Split('.');
                    var isRemovedDevice = allEntityDeviceStatus.Any(removedDevice => splittedAddress.FirstOrDefault() == removedDevice.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    var isRemovedInput = allEntityRegisterInputsStatus.Any(removedInput => splittedAddress.FirstOrDefault() == removedInput.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    BusinessSearchAndReplaceTools.SearchAndReplace(addressEntity.Address, string.Format("%QN{0}.{1}.{2}", isRemovedDevice ? "@" : splittedAddress[0], isRemovedInput ? "@" : splittedAddress[1], "@"));
                }
            }

            // Register inputs get the same placeholder rewrite as digital inputs, plus three
            // prefix rewrites for the device number.
            foreach (var addressEntity in ioScannerEntity.RegisterInputsIoScanner.ToList())
            {
                if (allEntityRegisterInputs.Contains(addressEntity.Address))
                {
                    ioScannerEntity.RegisterInputsIoScanner.Remove(addressEntity);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(addressEntity);

                    var splittedAddress = addressEntity.Address.Replace("%IWN", string.Empty).Split('.');
                    var isRemovedDevice = allEntityDeviceStatus.Any(removedDevice => splittedAddress.FirstOrDefault() == removedDevice.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    var isRemovedInput = allEntityRegisterInputsStatus.Any(removedInput => splittedAddress.FirstOrDefault() == removedInput.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    BusinessSearchAndReplaceTools.SearchAndReplace(addressEntity.Address, string.Format("%IWN{0}.{1}.{2}", isRemovedDevice ? "@" : splittedAddress[0], isRemovedInput ? "@" : splittedAddress[1], "@"));

                    // Update identifier addresses like %IW100 ->> %IW[New Address]
                    BusinessSearchAndReplaceTools.SearchAndReplace("%I" + splittedAddress[0], string.Format("%I{0}", isRemovedDevice ? "@" : splittedAddress[0]));
                    // E.g. for "%IWN3.1.0" on a removed device, "%I3", "%IW3" and "%IWS3" become
                    // "%I@", "%IW@" and "%IWS@". For a kept device, each of these calls replaces a
                    // prefix with itself.
                    BusinessSearchAndReplaceTools.SearchAndReplace("%IW" + splittedAddress[0], string.Format("%IW{0}", isRemovedDevice ? "@" : splittedAddress[0]));
                    BusinessSearchAndReplaceTools.SearchAndReplace("%IWS" + splittedAddress[0], string.Format("%IWS{0}", isRemovedDevice ? "@" : splittedAddress[0]));
                }
            }

            // Register outputs mirror the register inputs, with the %QWN prefix and only the %Q
            // and %QW prefix rewrites.
            foreach (var addressEntity in ioScannerEntity.RegisterOutputsIoScanner.ToList())
            {
                if (allEntityRegisterOutputs.Contains(addressEntity.Address))
                {
                    ioScannerEntity.RegisterOutputsIoScanner.Remove(addressEntity);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(addressEntity);

                    var splittedAddress = addressEntity.Address.Replace("%QWN", string.Empty).Split('.');
                    var isRemovedDevice = allEntityDeviceStatus.Any(removedDevice => splittedAddress.FirstOrDefault() == removedDevice.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    var isRemovedInput = allEntityRegisterInputsStatus.Any(removedInput => splittedAddress.FirstOrDefault() == removedInput.Replace("%IWNS", string.Empty).Split('.').FirstOrDefault());
                    BusinessSearchAndReplaceTools.SearchAndReplace(addressEntity.Address, string.Format("%QWN{0}.{1}.{2}", isRemovedDevice ? "@" : splittedAddress[0], isRemovedInput ? "@" : splittedAddress[1], "@"));

                    // Update identifier addresses like %QW100 ->> %QW[New Address]
                    BusinessSearchAndReplaceTools.SearchAndReplace("%Q" + splittedAddress[0], string.Format("%Q{0}", isRemovedDevice ? "@" : splittedAddress[0]));
                    BusinessSearchAndReplaceTools.SearchAndReplace("%QW" + splittedAddress[0], string.Format("%QW{0}", isRemovedDevice ? "@" : splittedAddress[0]));
                }
            }

            // This loop must run after the four loops above: they call Any on the deferred
            // allEntityRegisterInputsStatus query, which only finds removed input-status addresses
            // while these entries are still in the collection.
            foreach (var inputStatus in ioScannerEntity.RegisterInputsStatusIoScanner.ToList())
            {
                if (allEntityRegisterInputsStatus.Contains(inputStatus.Address))
                {
                    ioScannerEntity.RegisterInputsStatusIoScanner.Remove(inputStatus);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(inputStatus);

                    // E.g. "%IWNS3.1" splits into ["3", "1"]. Here the removed-device test checks
                    // whether the address starts with a whole removed device-status address,
                    // instead of comparing first parts.
                    var splittedAddress = inputStatus.Address.Replace("%IWNS", string.Empty).Split('.');
                    // Update address
                    var isRemovedDevice = allEntityDeviceStatus.Any(removedDevice => inputStatus.Address.StartsWith(removedDevice));
                    BusinessSearchAndReplaceTools.SearchAndReplace(inputStatus.Address, string.Format("%IWNS{0}.{1}", isRemovedDevice ? "@" : splittedAddress[0], "@"));

                    BusinessSearchAndReplaceTools.SearchAndReplace(inputStatus.Address, string.Format("%IWNS{0}.{1}", "@", "@"));
                }
            }

            // This loop must stay last among the removal loops, because every earlier
            // removed-device check re-reads RegisterDeviceStatusIoScanner through the deferred
            // allEntityDeviceStatus query.
            foreach (var statusEntity in ioScannerEntity.RegisterDeviceStatusIoScanner.ToList())
            {
                if (allEntityDeviceStatus.Contains(statusEntity.Address))
                {
                    ioScannerEntity.RegisterDeviceStatusIoScanner.Remove(statusEntity);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(statusEntity);

                    // Every reference to a removed device-status address becomes "%IWNS@".
                    BusinessSearchAndReplaceTools.SearchAndReplace(statusEntity.Address, string.Format("%IWNS{0}", "@"));
                }
            }

            // Create Entities
            foreach (var device in devicesVM)
            {
                // The device's addresses are written into ioScannerEntity first. The factory
                // delegate then builds a fresh device entity, which receives the init requests and
                // channels below.
                device.SaveDeviceAddresses(ioScannerEntity);
                var serialLineEntity = factory.Invoke(device);
                foreach (var initRequestVM in device.InitRequestsAssistantViewModel.InitRequests)
                {
                    // Length starts at 0 and is replaced only when the view model text parses as a
                    // ushort, so text such as "" or "70000" leaves it at 0.
                    var initRequestEntity = new SerialLineIoScannerInitRequestEntity
                    {
                        RequestId = initRequestVM.RequestId,
                        AccessType = initRequestVM.AccessType,
                        Offset = initRequestVM.Offset,
                        Length = default(ushort),
                        InitializationValue = initRequestVM.InitializationValue,
                        Comment = initRequestVM.Comment,
                        CanEditInitRequest = initRequestVM.CanEditInitRequest
                    };
                    ushort value;
                    if (ushort.TryParse(initRequestVM.Length, out value))
                    {
                        initRequestEntity.Length = value;
                    }

                    // Each init request view model is marked clean right after its values are
                    // copied into the new entity.
                    initRequestVM.SetClean();
                    serialLineEntity.InitRequests.Add(initRequestEntity);
                }

                foreach (var channelVM in device.ChannelsAssistantViewModel.Channels)
                {
                    var channelEntity = new SerialLineIoScannerChannelEntity
                    {
                        ChannelId = channelVM.ChannelId,
                        Name = channelVM.ChannelAdvancedAssistantViewModel.Name,
                        AccessType = channelVM.ChannelAdvancedAssistantViewModel.AccessType,
                        Trigger = channelVM.ChannelAdvancedAssistantViewModel.Trigger,
                        MemoryBit = channelVM.ChannelAdvancedAssistantViewModel.MemoryBit,
                        Comment = channelVM.ChannelAdvancedAssistantViewModel.Comment,
                        CanEditChannel = channelVM.ChannelAdvancedAssistantViewModel.CanEditChannel,
                        ErrorHandling = channelVM.ChannelAdvancedAssistantViewModel.ErrorHandling
                    };

                    // CyclingTime, ReadLength and WriteLength are held as text in the view model.
                    // Each is set only when its text parses as a ushort; otherwise the property
                    // keeps its initial value. Reusing value across the three parses is harmless
                    // because it is only read after a successful parse.
                    ushort value;
                    if (ushort.TryParse(channelVM.ChannelAdvancedAssistantViewModel.CyclingTime, out value))
                    {
                        channelEntity.CyclingTime = value;
                    }

                    channelEntity.ReadOffset = channelVM.ChannelAdvancedAssistantViewModel.ReadOffset;

                    if (ushort.TryParse(channelVM.ChannelAdvancedAssistantViewModel.ReadLength, out value))
                    {
                        channelEntity.ReadLength = value;
                    }

                    channelEntity.WriteOffset = channelVM.ChannelAdvancedAssistantViewModel.WriteOffset;

                    if (ushort.TryParse(channelVM.ChannelAdvancedAssistantViewModel.WriteLength, out value))
                    {
                        channelEntity.WriteLength = value;
                    }

                    // Both the channel view model and its advanced view model are marked clean
                    // once their values are copied.
                    channelVM.SetClean();
                    channelVM.ChannelAdvancedAssistantViewModel.SetClean();
                    serialLineEntity.Channels.Add(channelEntity);
                }

                // The container view models are marked clean after all their children, and the
                // device view model last.
                device.InitRequestsAssistantViewModel.SetClean();
                device.ChannelsAssistantViewModel.SetClean();
                device.SetClean();

                // Devices are re-added in the order devicesVM yields them.
                ioScannerEntity.Devices.Add(serialLineEntity);
            }

            // Usage is registered again for the rebuilt devices. It uses the same per-device key
            // as the withdrawal at the start, now with the references as the first list and an
            // empty second list.
            foreach (var serialLineIoScannerEntity in ioScannerEntity.Devices)
            {
                // Update usage
                var plcObjectReferences = new List<string>();

                // Reset variable
                if (!string.IsNullOrEmpty(serialLineIoScannerEntity.ResetVariable))
                {
                    plcObjectReferences.Add(serialLineIoScannerEntity.ResetVariable);
                }

                // Channel memory bit
                foreach (var serialLineIoScannerChannelEntity in serialLineIoScannerEntity.Channels)
                {
                    if (!string.IsNullOrEmpty(serialLineIoScannerChannelEntity.MemoryBit) && serialLineIoScannerChannelEntity.MemoryBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
                    {
                        plcObjectReferences.Add(serialLineIoScannerChannelEntity.MemoryBit);
                    }
                }

                SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(plcObjectReferences, new List<string>(), string.Format(Resources.LocalizationResources.IoScannerDeviceIdFormat, serialLineIoScannerEntity.DeviceId));
            }

            // Order all entities
            var allSortedRegisterDeviceStatusEntities = ioScannerEntity.RegisterDeviceStatusIoScanner.OrderBy(r => r.Address, AddressComparer.Instance).ToList();
            var allSortedRegisterInputsStatusEntities = ioScannerEntity.RegisterInputsStatusIoScanner.OrderBy(r => r.Address, AddressComparer.Instance).ToList();
            var allSortedDigitalInputsEntities = ioScannerEntity.DigitalInputsIoScanner.OrderBy(r => r.Address, AddressComparer.Instance).ToList();
            var allSortedDigitalOutputsEntities = ioScannerEntity.DigitalOutputsIoScanner.OrderBy(r => r.Address, AddressComparer.Instance).ToList();
            var allSortedRegisterInputsEntities = ioScannerEntity.RegisterInputsIoScanner.OrderBy(r => r.Address, AddressComparer.Instance).ToList();
            var allSortedRegisterOutputsEntities = ioScannerEntity.RegisterOutputsIoScanner.OrderBy(r => r.Address, AddressComparer.Instance).ToList();
            var allSortedDriveEntities = ioScannerEntity.Drives.OrderBy(r => r.Address, AddressComparer.Instance).ToList();

            // Clear Entities
            ioScannerEntity.RegisterDeviceStatusIoScanner.Clear();
            ioScannerEntity.RegisterInputsStatusIoScanner.Clear();
            ioScannerEntity.DigitalInputsIoScanner.Clear();
            ioScannerEntity.DigitalOutputsIoScanner.Clear();
            ioScannerEntity.RegisterInputsIoScanner.Clear();
            ioScannerEntity.RegisterOutputsIoScanner.Clear();
            ioScannerEntity.Drives.Clear();

            // Populate all entities: Ordered entities addresses will replace the original ones
            ioScannerEntity.RegisterDeviceStatusIoScanner.AddRange(allSortedRegisterDeviceStatusEntities);
            ioScannerEntity.RegisterInputsStatusIoScanner.AddRange(allSortedRegisterInputsStatusEntities);
            ioScannerEntity.DigitalInputsIoScanner.AddRange(allSortedDigitalInputsEntities);
            ioScannerEntity.DigitalOutputsIoScanner.AddRange(allSortedDigitalOutputsEntities);
            ioScannerEntity.RegisterInputsIoScanner.AddRange(allSortedRegisterInputsEntities);
            ioScannerEntity.RegisterOutputsIoScanner.AddRange(allSortedRegisterOutputsEntities);
            ioScannerEntity.Drives.AddRange(allSortedDriveEntities);

            // let entities know their own index
            for (int i = 0; i < ioScannerEntity.RegisterDeviceStatusIoScanner.Count; i++)
            {
                ioScannerEntity.RegisterDeviceStatusIoScanner[i].Index = i;
            }
            for (int i = 0; i < ioScannerEntity.RegisterInputsStatusIoScanner.Count; i++)
            {
                ioScannerEntity.RegisterInputsStatusIoScanner[i].Index = i;
            }
            for (int i = 0; i < ioScannerEntity.DigitalInputsIoScanner.Count; i++)
            {
                ioScannerEntity.DigitalInputsIoScanner[i].Index = i;
            }
            for (int i = 0; i < ioScannerEntity.DigitalOutputsIoScanner.Count; i++)
            {
                ioScannerEntity.DigitalOutputsIoScanner[i].Index = i;
            }
            for (int i = 0; i < ioScannerEntity.RegisterInputsIoScanner.Count; i++)
            {
                ioScannerEntity.RegisterInputsIoScanner[i].Index = i;
            }
            for (int i = 0; i < ioScannerEntity.RegisterOutputsIoScanner.Count; i++)
            {
                ioScannerEntity.RegisterOutputsIoScanner[i].Index = i;
            }
            for (int i = 0; i < ioScannerEntity.Drives.Count; i++)
            {
                ioScannerEntity.Drives[i].Index = i;
            }

            // dissociate symbols and comments from old addresses
            var convertedDrives = ioScannerEntity.Drives.Where(d => driveConversion.ContainsKey(d.Address));
            // Every converted drive is dissociated in this pass before any association is made in
            // the next.
            foreach (var drive in convertedDrives)
            {
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.DissociateSymbolAndComment(drive.Address);
            }
            // associate symbols and comments to new addresses
            foreach (var drive in convertedDrives)
            {
                // The symbol and comment captured from the old address before the save are
                // attached to the drive's new address.
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.Associate(drive.Address, driveConversion[drive.Address].Symbol, driveConversion[drive.Address].Comment);
            }

            // Every DriveAxis value, used to turn address text into an axis through
            // GetStringValue. First throws if the old or new address matches no axis value.
            var allDriveAxes = ((DriveAxis[])Enum.GetValues(typeof(DriveAxis))).Cast<DriveAxis>();
            foreach (var drive in convertedDrives)
            {
                var oldDriveAxis = allDriveAxes.First(ax => ax.GetStringValue() == driveConversion[drive.Address].Address);
                var newDriveAxis = allDriveAxes.First(ax => ax.GetStringValue() == drive.Address);
                // E.g. a device moved from address P to Q: references to P are rewritten to Q,
                // then each drive function block whose axis is P's axis is switched to Q's axis.
                BusinessSearchAndReplaceTools.SearchAndReplace(driveConversion[drive.Address].Address, drive.Address);
                Func<DriveFunctionBlockBase, bool> predicate = (db) => db.Axis.Value == oldDriveAxis;
                foreach (DriveFunctionBlockBase driveFb in SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<DriveFunctionBlockBase>().Where(predicate))
                {
                    driveFb.Axis.Value = newDriveAxis;
                }
            }

            }
            finally
            {
                // Restore previous state
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = oldEnableTransaction;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = oldDisableValidation;
                ongoing = currentState;
            }
        }
    }
}
