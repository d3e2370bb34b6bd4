/*
 * Edits the configuration of one serial line of a device and applies, cancels, copies and pastes
 * it. A constructor picks a protocol-specific view model over the shared SerialLineEntity; apply
 * saves that view model back into the entity through DoApplyCommandExecute, and cancel reverts the
 * view model. Paste reads a cloned configuration from the clipboard, rebuilds IO scanner addresses
 * for the current port, checks it against the project's other serial lines, loads it into the
 * entity, then applies and revalidates the program. Leaving the Display or IO scanner protocol, by
 * apply or by paste, first asks the user to confirm. When built by the first constructor, the
 * instance rebuilds its view model on project reload, and UnsubscribeEvent detaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using UserNotification = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Class managing the View model and the View used to configure the serial line
    /// </summary>
    public class SerialLineController : HardwareController<SerialLineCopyPaste>, IReleaseEvent
    {
        /// <summary>
        /// Serial line configuration
        /// </summary>
        private SerialLineProtocolBaseViewModel _serialLineConfiguration;

        /// <summary>
        /// PLC holding every serial line of the project; it is assigned only by the second
        /// constructor, and CanModemBeConfigured reads it to compare the edited line with the other
        /// lines.
        /// </summary>
        protected readonly PlcEntity _plc;
        private DeviceObject _device;
        /// <summary>
        /// The entity edited in place: paste loads into it and apply saves into it, so other
        /// holders of the same reference see the changes.
        /// </summary>
        private SerialLineEntity _source;
        /// <summary>
        /// Port of the edited line; paste only handles 1 and 2, for address generation and for
        /// choosing which other lines to check.
        /// </summary>
        private readonly int _portNumber;

        /// <summary>
        /// Gets device associated
        /// </summary>
        public DeviceObject Device
        {
            get
            {
                return _device;
            }
        }

        /// <summary>
        /// Serial line configuration's view model
        /// </summary>
        public SerialLineProtocolBaseViewModel SerialLineConfiguration
        {
            get
            {
                return _serialLineConfiguration;
            }
            set
            {
                _serialLineConfiguration = value;
                // Notifies the bound view so it switches to the new view model after paste or
                // reload replace it.
                RaisePropertyChanged("SerialLineConfiguration");
            }
        }

        /// <summary>
        /// Gets source (serial line configuration of the device)
        /// </summary>
        public SerialLineEntity Source
        {
            get
            {
                return _source;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialLineController"/> class
        /// </summary>
        /// <param name="device">The device to which is attached the serial line whose configuration will be edited</param>
        /// <param name="source">The serial line whose configuration will be edited</param>
        public SerialLineController(DeviceObject device, SerialLineEntity source, int portNumber)
        {
            // Builds a plain SerialLineViewModel whatever the protocol is, and is the only
            // constructor that follows project reloads.
            _device = device;
            _source = source; 
            _portNumber = portNumber;

            _serialLineConfiguration = new SerialLineViewModel(device, source, portNumber, CurrentProject.ManagementLevel);
            // Lets OnCurrentProjectReloaded rebuild the view model after each reload;
            // UnsubscribeEvent removes this handler.
            CurrentProject.NewProjectReLoaded += OnCurrentProjectReloaded;
        }

        public SerialLineController(bool isSingleton, PlcEntity plc, DeviceObject device, SerialLineEntity source, int portNumber, Protocol protocol)
        {
            // Stores the context first, because the view models and CanModemBeConfigured read
            // these fields.
            _plc = plc;
            _device = device;
            _source = source; 
            _portNumber = portNumber;

            // Chooses the view model class from the protocol passed in, not from the protocol
            // already stored in source.
            switch (protocol)
            {
                case Protocol.Modbus:
                    _serialLineConfiguration = new SerialLineProtocolModbusViewModel(device, source, CurrentProject.ManagementLevel);
                    // The view model must be assigned before this call, because
                    // CanModemBeConfigured checks its type and returns false for anything but the
                    // Modbus or Ascii view models.
                    _serialLineConfiguration.IsModemAvailable = CanModemBeConfigured();
                    break;
                case Protocol.Ascii:
                    _serialLineConfiguration = new SerialLineProtocolAsciiViewModel(device, source, CurrentProject.ManagementLevel);
                    _serialLineConfiguration.IsModemAvailable = CanModemBeConfigured();
                    break;
                case Protocol.Display:
                    _serialLineConfiguration = new SerialLineProtocolDisplayViewModel(device, source, CurrentProject.ManagementLevel);
                    break;
                case Protocol.IoScanner:
                    // With isSingleton the shared IO scanner view model is updated and reused;
                    // otherwise a separate instance is built with its last argument set to false.
                    if(isSingleton)
                        _serialLineConfiguration = SerialLineProtocolIoScannerViewModelSingleton.UpdateMainInstanceSerialLine(device, source, CurrentProject.ManagementLevel, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration, this);
                    else
                        _serialLineConfiguration = new SerialLineProtocolIoScannerViewModel(device, source, CurrentProject.ManagementLevel, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration, this, false);
                    break;
                // No protocol falls back to the plain view model that also takes the port number.
                case Protocol.None:
                    _serialLineConfiguration = new SerialLineViewModel(device, source, portNumber, CurrentProject.ManagementLevel);
                    break;
            }
        }

        /// <summary>
        /// Determines if the apply command can be executed
        /// </summary>
        /// <returns>True/False according to the validity of the entire configuration</returns>
        protected bool ApplyCommandCanExecute()
        {
            // Apply is offered only when something in the view model tree has changed and the
            // whole configuration is valid.
            return _serialLineConfiguration.DeepDirty && _serialLineConfiguration.IsValid;
        }

        /// <summary>
        /// Empty hook for derived controllers; DoApplyCommandExecute calls it after an IO scanner
        /// configuration has been saved.
        /// </summary>
        public virtual void NotifyReloadHardwareTree()
        {
        }

        /// <summary>
        /// Empty hook for derived controllers to refresh a view for the given IO scanner device.
        /// </summary>
        public virtual void NotifyReloadView(IoScannerDeviceViewModel SelectedDeviceEntityViewModel)
        {
        }

        /// <summary>
        /// Executes the apply command
        /// </summary>
        /// <remarks>The configuration view model will be saved in the model and a message indicating that the project has changed will be thrown</remarks>
        protected void ApplyCommandExecute()
        {
            //Need to check if Display or IoScanner protocol is defined to warn the user that the Annotation or IO Scanner configuration in the memory map will be deleted
            SerialLineViewModel serialLine = _serialLineConfiguration as SerialLineViewModel;
            // The protocol-specific view models built by the second constructor may not be
            // SerialLineViewModel; then the cast gives null and the configuration is applied with
            // no question asked.
            if (serialLine != null)
            {
                // Both checks compare the edited protocol with the one being left, so a
                // confirmation is needed only when a Display or IO scanner setup is about to be
                // dropped.
                bool hasDisplayChangedToSomethingElse = serialLine.HasChangedFromDisplayProtocolToOther();
                bool hasIoScannerChangedToSomethingElse = serialLine.HasChangedFromIoScannerProtocolToOther();
                if (hasDisplayChangedToSomethingElse || hasIoScannerChangedToSomethingElse)
                {
                    // If both flags were ever true, the Display message is the one shown.
                    JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses response = AttachedView.Ask((hasDisplayChangedToSomethingElse ? LocalizationResources.RemovingDisplayProtocolMessage : LocalizationResources.RemovingIoScannerProtocolMessage), LocalizationResources.WarningMessageTitle, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Information, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses.YesNo);
                    if (response == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses.Yes)
                    {
                        // The shared IO scanner view model is cleaned up and the project's IO
                        // scanner addresses and lists are emptied before saving, so the memory map
                        // no longer holds them.
                        if (hasIoScannerChangedToSomethingElse)
                        {
                            SerialLineProtocolIoScannerViewModelSingleton.Cleanup();
                            ResetIoScannerAddress();
                        }

                        DoApplyCommandExecute();
                    }
                    else
                    {
                        // Refusing reverts the view model to the model, so the dropped protocol
                        // stays as it was.
                        CancelCommandExecute();
                        return;
                    }
                }
                else
                {
                    DoApplyCommandExecute();
                }
            }
            else
            {
                // View models that are not SerialLineViewModel skip the protocol change warning.
                DoApplyCommandExecute();
            }
        }

        /// <summary>
        /// Determines if the cancel command can be executed
        /// </summary>
        /// <returns>True/False according to the state of the configuration</returns>
        protected bool CancelCommandCanExecute()
        {
            // Cancel has something to undo only while the view model tree is dirty.
            return _serialLineConfiguration.DeepDirty;
        }

        /// <summary>
        /// Executes the cancel command
        /// </summary>
        /// <remarks>The configuration view model will be refreshed from the model</remarks>
        protected void CancelCommandExecute()
        {
            // Reloads the view model from the entity, dropping unsaved edits.
            _serialLineConfiguration.CleanCurrentViewModel();
        }

        private bool CopyPasteConfigurationCondition()
        {
            // Copy is only allowed when there is nothing to cancel, so the clipboard gets the
            // saved entity and not pending edits.
            return !CancelCommandCanExecute();
        }

        protected override bool CopyConfigurationCommandCanExecute()
        {
            //can't copy paste in dirty mode
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }

            SerialLineCopyPaste copy;
            // Bundles the saved entity, its IO scanner entity and the device reference that the
            // base class checks before copying.
            copy = new SerialLineCopyPaste { SerialLineEntity = _source, SerialLineIoScannerEntity = _source.IoScannerEntity, Reference = _device.Reference };

            return CopyConfigurationCommandCanExecute(copy);
        }

        protected override void CopyConfigurationCommandExecute()
        {
            SerialLineCopyPaste copy;
            // Same bundle as in the can-execute check, so what was checked is what gets copied.
            copy = new SerialLineCopyPaste { SerialLineEntity = _source, SerialLineIoScannerEntity = _source.IoScannerEntity, Reference = _device.Reference };

            CopyConfigurationCommandExecute(copy);
        }

        protected override bool PasteConfigurationCommandCanExecute()
        {
            SerialLineCopyPaste copy;
            // The base class decides from this bundle whether the clipboard content can be pasted
            // onto this device.
            copy = new SerialLineCopyPaste { SerialLineEntity = _source, SerialLineIoScannerEntity = _source.IoScannerEntity, Reference = _device.Reference };

            return PasteConfigurationCommandCanExecute(copy);
        }

        protected override void PasteConfigurationCommandExecute()
        {
            //Need to check if Display or IoScanner protocol is defined to warn the user that the Annotation or IO Scanner configuration in the memory map will be deleted
            if (_source.Protocol == Protocol.Display || _source.Protocol == Protocol.IoScanner)
            {
                // The warning is based on the protocol currently stored, since the paste replaces
                // it whatever the clipboard holds.
                JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses response = AttachedView.Ask((_source.Protocol == Protocol.Display ? LocalizationResources.RemovingDisplayProtocolMessage : LocalizationResources.RemovingIoScannerProtocolMessage), LocalizationResources.WarningMessageTitle, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Information, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses.YesNo);
                if (response != JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses.Yes)
                {
                    // Declining leaves the entity and the clipboard content untouched.
                    return;
                }
                else
                {
                    if (_source.Protocol == Protocol.IoScanner)
                    {
                        // Only the shared IO scanner view model is cleaned here; the old addresses
                        // are removed later, after all checks pass.
                        SerialLineProtocolIoScannerViewModelSingleton.Cleanup();
                    }
                }
            }

            // Works on a clone, so the address rewrites below do not touch the clipboard data.
            SerialLineCopyPaste copy = ClipboardHelper.GetCloneXmlDataFromClipboard<SerialLineCopyPaste>();

            // Addresses in the clipboard belong to the line they were copied from, so they are
            // regenerated for this port while user symbols and comments are kept by Index.
            if (copy.SerialLineEntity.Protocol == Protocol.IoScanner)
            {
                //init index.

                Dictionary<int, CustomSymbol> customDrivesSymbol = copy.SerialLineIoScannerEntity.Drives.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });

                // Each map, like the drive map above, keys symbol and comment by Index;
                // ToDictionary throws ArgumentException if two entries of one list share an Index.
                Dictionary<int, CustomSymbol> customDigitalInputSymbol = copy.SerialLineIoScannerEntity.DigitalInputsIoScanner.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });


                Dictionary<int, CustomSymbol> customDigitalOutputSymbol = copy.SerialLineIoScannerEntity.DigitalOutputsIoScanner.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });

                Dictionary<int, CustomSymbol> customRegisterInputsSymbol = copy.SerialLineIoScannerEntity.RegisterInputsIoScanner.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });


                Dictionary<int, CustomSymbol> customRegisterOutputsSymbol = copy.SerialLineIoScannerEntity.RegisterOutputsIoScanner.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });


                Dictionary<int, CustomSymbol> customRegisterDeviceStatusSymbol = copy.SerialLineIoScannerEntity.RegisterDeviceStatusIoScanner.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });

                Dictionary<int, CustomSymbol> customRegisterStatusInputsSymbol = copy.SerialLineIoScannerEntity.RegisterInputsStatusIoScanner.ToDictionary(k => k.Index, v => { CustomSymbol s = new CustomSymbol(); s.Symbol = v.Symbol; s.Comment = v.Comment; return s; });

                //max Bus Coupler automatic device.
                SerialLineIoScannerEntity ioScannerEntity = (copy.SerialLineIoScannerEntity);
                if (ioScannerEntity != null)
                {
                    // Aborts when the clipboard holds more bus couplers than the CPU allows; for
                    // example, a maximum of 2 with 3 bus coupler devices gives 2 < 3 and shows the
                    // error.
                    if (CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanTM3BCMax < ioScannerEntity.Devices.Count(r => r.DeviceGeneralType == (IoScannerDeviceType.BusCoupler)))
                    {
                        AttachedView.Display(string.Format(LocalizationResources.BusCouplerMaxBusCouplerReached, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanTM3BCMax), LocalizationResources.ErrorMessageTitle, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Error);
                        return;
                    }
                }
                //clean address.
                copy.SerialLineIoScannerEntity.Drives.Clear();
                // Emptied so that CreateAllDeviceAddresses rebuilds every list from the devices
                // alone.
                copy.SerialLineIoScannerEntity.DigitalInputsIoScanner.Clear();
                copy.SerialLineIoScannerEntity.DigitalOutputsIoScanner.Clear();
                copy.SerialLineIoScannerEntity.RegisterInputsIoScanner.Clear();
                copy.SerialLineIoScannerEntity.RegisterOutputsIoScanner.Clear();
                copy.SerialLineIoScannerEntity.RegisterDeviceStatusIoScanner.Clear();
                // Addresses are then rebuilt with base 100 for port 1 and 200 for port 2; any
                // other port throws NotImplementedException.
                copy.SerialLineIoScannerEntity.RegisterInputsStatusIoScanner.Clear();

                //init address.
                if (_portNumber == 1)
                    IoScannerHelper.CreateAllDeviceAddresses(100, copy.SerialLineIoScannerEntity);
                else if (_portNumber == 2)
                    IoScannerHelper.CreateAllDeviceAddresses(200, copy.SerialLineIoScannerEntity);
                else
                    throw new NotImplementedException();

                //preload address.
                foreach (Drive drive in copy.SerialLineIoScannerEntity.Drives)
                {
                    // A regenerated entry takes back the symbol and comment stored under its
                    // Index; entries with no match keep what the generation gave them.
                    if (customDrivesSymbol.ContainsKey(drive.Index))
                    {
                        drive.LoadSymbolAndComment(customDrivesSymbol[drive.Index]);
                    }
                }

                // Same Index matching for digital inputs, and for every list below.
                foreach (DigitalIoScanner digitalIo in copy.SerialLineIoScannerEntity.DigitalInputsIoScanner)
                {
                    if (customDigitalInputSymbol.ContainsKey(digitalIo.Index))
                    {
                        digitalIo.LoadSymbolAndComment(customDigitalInputSymbol[digitalIo.Index]);
                    }
                }

                foreach (DigitalIoScanner digitalIo in copy.SerialLineIoScannerEntity.DigitalOutputsIoScanner)
                {
                    if (customDigitalOutputSymbol.ContainsKey(digitalIo.Index))
                    {
                        digitalIo.LoadSymbolAndComment(customDigitalOutputSymbol[digitalIo.Index]);
                    }
                }

                // Register inputs are matched to the symbols of the clipboard register inputs, not
                // of other lists.
                foreach (RegisterIoScanner reg in copy.SerialLineIoScannerEntity.RegisterInputsIoScanner)
                {
                    if (customRegisterInputsSymbol.ContainsKey(reg.Index))
                    {
                        reg.LoadSymbolAndComment(customRegisterInputsSymbol[reg.Index]);
                    }
                }

                foreach (RegisterIoScanner reg in copy.SerialLineIoScannerEntity.RegisterOutputsIoScanner)
                {
                    if (customRegisterOutputsSymbol.ContainsKey(reg.Index))
                    {
                        reg.LoadSymbolAndComment(customRegisterOutputsSymbol[reg.Index]);
                    }
                }

                foreach (RegisterIoScannerStatus reg in copy.SerialLineIoScannerEntity.RegisterDeviceStatusIoScanner)
                {
                    if (customRegisterDeviceStatusSymbol.ContainsKey(reg.Index))
                    {
                        reg.LoadSymbolAndComment(customRegisterDeviceStatusSymbol[reg.Index]);
                    }
                }

                foreach (RegisterIoScannerStatus reg in copy.SerialLineIoScannerEntity.RegisterInputsStatusIoScanner)
                {
                    if (customRegisterStatusInputsSymbol.ContainsKey(reg.Index))
                    {
                        reg.LoadSymbolAndComment(customRegisterStatusInputsSymbol[reg.Index]);
                    }
                }


            }

            // Find all serial lines in controller and in expansions modules
            Dictionary<int, SerialLineEntity> serialLines = new Dictionary<int, SerialLineEntity>();

            // The keys 1 and 2 name the other port relative to the edited one. When
            // port 1 of the CPU is edited, the CPU's additional line is listed as 2. When port 2
            // is edited, the main line is listed as 1. Cartridge lines use keys 3 and 4.
            if (_device is CpuDeviceObject)
            {

                // Port 1 of the CPU is compared with the CPU's additional line, stored under key
                // 2.
                if (_portNumber == 1)
                {
                    SerialLineEntity cpuSerialLine = CurrentProject.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration;
                    if (cpuSerialLine != null)
                    {
                        serialLines.Add(2, cpuSerialLine);
                    }
                }
                else if (_portNumber == 2)
                {
                    SerialLineEntity usbSerialLine = CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration;
                    if (usbSerialLine != null)
                    {
                        serialLines.Add(1, usbSerialLine);
                    }
                }

                // The cartridge lines are checked in addition to the other CPU line, each only if
                // the cartridge and its line exist.
                if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
                {
                    SerialLineEntity cartridge1SecondSerialLine = CurrentProject.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration;
                    if (cartridge1SecondSerialLine != null)
                    {
                        serialLines.Add(3, cartridge1SecondSerialLine);
                    }
                }

                if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
                {
                    SerialLineEntity cartridge2SecondSerialLine = CurrentProject.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration;
                    if (cartridge2SecondSerialLine != null)
                    {
                        serialLines.Add(4, cartridge2SecondSerialLine);
                    }
                }
            }
            else if (_device is CartridgeObject)
            {
                // From a cartridge, only the two CPU lines are gathered. For any other device type
                // the dictionary stays empty, so only the Display and IO scanner enable checks can
                // refuse the paste.
                SerialLineEntity usbSerialLine = CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration;
                if (usbSerialLine != null)
                {
                    serialLines.Add(1, usbSerialLine);
                }

                SerialLineEntity cpuSerialLine = CurrentProject.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration;
                if (cpuSerialLine != null)
                {
                    serialLines.Add(2, cpuSerialLine);
                }
            }

            /******** check protocol paste *************/
            String errorMessage = SerialLineConfigurationConflict(serialLines, copy.SerialLineEntity);
            // A non-empty message means the paste is refused before anything has been changed.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                AttachedView.Display(errorMessage, LocalizationResources.dlgInvalidOperationTitle, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Error);
                return;
            }

            // Everything from here changes the project, so it runs under the operation lock until
            // UnlockOperation below.
            AsyncHelper.LockOperation();

            // The earlier flag is kept and restored later instead of being set to false, so a
            // caller that had disabled validation keeps it disabled.
            bool oldValidationState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            // Remove this IO Scanner entities from IoScannerAddresses
            ISoMachineBasicContext ctx = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            // Takes the addresses of the current IO scanner entities out of the context before
            // Load replaces them; the new entities are added back by AddIoScannerEntities.
            foreach (BasePlcObject entity in _source.IoScannerEntity.DigitalInputsIoScanner.Concat<BasePlcObject>(_source.IoScannerEntity.DigitalOutputsIoScanner).Concat(_source.IoScannerEntity.RegisterInputsIoScanner).Concat(_source.IoScannerEntity.RegisterOutputsIoScanner).Concat(_source.IoScannerEntity.RegisterDeviceStatusIoScanner).Concat(_source.IoScannerEntity.RegisterInputsStatusIoScanner).Concat(_source.IoScannerEntity.Drives))
            {
                ctx.PlcObjects.RemoveIoScannerAddress(entity);
            }

            // Saved before Load overwrites it, so an unsupported pasted medium can be reverted.
            PhysicalMedium pMedium = _source.PhysicalMedium;

            // Load copies the line settings, then the IO scanner, Ascii and Display parts are
            // loaded one by one from the clone.
            _source.Load(copy.SerialLineEntity);
            _source.IoScannerEntity.Load(copy.SerialLineIoScannerEntity);
            _source.AsciiEntity.Load(copy.SerialLineEntity.AsciiEntity);
            _source.DisplayEntity.Load(copy.SerialLineEntity.DisplayEntity);

            // The catalog item of this device tells which physical mediums it supports.
            JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device deviceObject = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(_device.Reference);
            int serialLineNumber = JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CatalogHelper.GetSerialLineNumber(deviceObject);

            // A pasted RS232 medium is kept only if the device lists a medium whose name contains
            // 232; otherwise the previous medium returns. The RS485 check below works the same way
            // with 485.
            if (_source.PhysicalMedium == PhysicalMedium.RS232 && deviceObject.SupportedPhysicalMediums.Find(pm => !String.IsNullOrEmpty(pm.Name) && pm.Name.Contains("232")) == null)
            {
                _source.PhysicalMedium = pMedium;
            }
            if (_source.PhysicalMedium == PhysicalMedium.RS485 && deviceObject.SupportedPhysicalMediums.Find(pm => !String.IsNullOrEmpty(pm.Name) && pm.Name.Contains("485")) == null)
            {
                _source.PhysicalMedium = pMedium;
            }
            // On port 2 the previous medium is always kept unless the catalog helper returns 1 for
            // this device.
            if (_portNumber == 2 && serialLineNumber != 1)
            {
                _source.PhysicalMedium = pMedium;
            }

            // Counts devices so that each gets its own address prefix.
            int driveAdressCount = 0;
            foreach (SerialLineIoScannerDeviceEntity deviceEntity in _source.IoScannerEntity.Devices)
            {
                foreach (ModuleExtensionObject module in deviceEntity.ModulesExtensionObject)
                {
                    module.ImagePath = PlcHelper.GetImagePath(ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(module.Reference), false);
                    PlcHelper.LoadCommonSlots(module);

                    // The prefix is the port followed by the device position on two digits; port 1
                    // and the third device (count 2) give "102".
                    IoScannerVmHelper.UpdateModulesExtensionObjectAddresses(module, _portNumber.ToString() + driveAdressCount.ToString("D2"));
                    PlcHelper.SetConsumption(module);
                }
                driveAdressCount++;
            }

            // Registers the new IO scanner entities in the context after the old ones were removed
            // above.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AddIoScannerEntities(_source.IoScannerEntity);

            // Validation is restored before the view model is rebuilt, the configuration applied,
            // decompositions cleared and the main validation run.
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = oldValidationState;

            // Update the serial line to recreate new views model encapsulate device entity
            if (_source.Protocol == Protocol.IoScanner)
                SerialLineConfiguration = new SerialLineProtocolIoScannerViewModel(_device, _source, CurrentProject.ManagementLevel, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration, this, false);
            else
                SerialLineConfiguration = new SerialLineViewModel(_device, _source, _portNumber, CurrentProject.ManagementLevel);


            //Apply modification for io scanner and display branch to update memory map and program decomposition
            DoApplyCommandExecute();

            // clear
            ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ClearAllDecomposition();
            // re start validation
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();

            // Runs after the main validation so the offline hardware check sees the pasted
            // configuration.
            ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();

            // Releases the lock taken before the changes; the early returns above happen before it
            // is taken.
            AsyncHelper.UnlockOperation();

        }


        /// <summary>
        /// Compare newConfitionSL config with serial lines config in parameter serialLines (multiple screen on the same protocol.
        /// </summary>
        /// <param name="serialLines">Dictionary: key device number, value : serialLine configuration</param>
        /// <param name="newConfiguration">config of the serial line that i try past</param>
        /// <returns></returns>
        private String SerialLineConfigurationConflict(Dictionary<int, SerialLineEntity> serialLines, SerialLineEntity newConfiguration)
        {
            ///check display ///
            if (newConfiguration.Protocol == Protocol.Display)
            {
                //check other display protocols and consumption
                String enableMessage = ((SerialLineViewModel)_serialLineConfiguration).EnableDisplayProtocolString;
                // A non-empty string from the view model means Display cannot be enabled here, and
                // it is returned as the error.
                if (!String.IsNullOrEmpty(enableMessage))
                {
                    return enableMessage;
                }
            }
               
            ///check IoScanner///
            if (newConfiguration.Protocol == Protocol.IoScanner)
            {
                //check other IoScanner protocols and consumption
                String enableMessage = ((SerialLineViewModel)_serialLineConfiguration).EnableIoScannerProtocolString;
                // Same check for the IO scanner protocol, with its own message from the view
                // model.
                if (!String.IsNullOrEmpty(enableMessage))
                {
                    return enableMessage;
                }
            }

            //check general protocols presence
            List<KeyValuePair<int, SerialLineEntity>> sameProtocol = serialLines.Where(sl => sl.Value.Protocol == newConfiguration.Protocol).ToList();
            // Only lines in the dictionary that already use the pasted protocol are compared.
            if (sameProtocol.Any())
            {
                // A second Display line is refused whatever its settings.
                if (newConfiguration.Protocol == Protocol.Display)
                {
                    return LocalizationResources.PasteIncompatibleDoubleDisplay;
                }
                else if (newConfiguration.Protocol == Protocol.IoScanner)
                {
                    // A second IO scanner line is refused whatever its settings.
                    return LocalizationResources.IoScannerAlreadyExists;
                }
                else if ((newConfiguration.Protocol == Protocol.Ascii || newConfiguration.Protocol == Protocol.Modbus) && newConfiguration.ModemReference != "No Modem")
                {
                    //Enable configuration of only one modem
                    if (sameProtocol.Any(sl => sl.Value.ModemReference != "No Modem"))
                    {
                        return LocalizationResources.PasteIncompatibleDoubleModem;
                    }
                }

            }

            // An empty string means no conflict; the caller tests with IsNullOrEmpty.
            return String.Empty;
        }

        /// <summary>
        /// Empties the project's IO scanner configuration after the user agreed to leave that
        /// protocol; the portIndex output is not read here.
        /// </summary>
        private void ResetIoScannerAddress()
        {
            int portIndex;
            // Nothing is done if the project has no serial line IO scanner entity.
            SerialLineIoScannerEntity ioScannerEntity = IoScannerHelper.GetIoScannerEntity(CurrentProject, out portIndex, false) as SerialLineIoScannerEntity;

            if (ioScannerEntity != null)
            {
                ISoMachineBasicContext ctx = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                // Addresses leave the context first, while the entities are still in their lists.
                foreach (BasePlcObject entity in ioScannerEntity.DigitalInputsIoScanner.Concat<BasePlcObject>(ioScannerEntity.DigitalOutputsIoScanner).Concat(ioScannerEntity.RegisterInputsIoScanner).Concat(ioScannerEntity.RegisterOutputsIoScanner).Concat(ioScannerEntity.RegisterDeviceStatusIoScanner).Concat(ioScannerEntity.RegisterInputsStatusIoScanner).Concat(ioScannerEntity.Drives))
                {
                    ctx.PlcObjects.RemoveIoScannerAddress(entity);
                }
                // Devices are cleared too, unlike in paste, because the IO scanner setup is
                // dropped rather than replaced.
                ioScannerEntity.Drives.Clear();
                ioScannerEntity.Devices.Clear();
                ioScannerEntity.DigitalInputsIoScanner.Clear();
                ioScannerEntity.DigitalOutputsIoScanner.Clear();
                ioScannerEntity.RegisterInputsIoScanner.Clear();
                ioScannerEntity.RegisterOutputsIoScanner.Clear();
                ioScannerEntity.RegisterDeviceStatusIoScanner.Clear();
                ioScannerEntity.RegisterInputsStatusIoScanner.Clear();

                // Leaves the emptied entity in master mode.
                ioScannerEntity.TransmissionMode = TransmissionMode.Master;

                // Revalidates the program and the drive-related mapping grids, whose entries may
                // refer to the drives just removed.
                ServiceLocator.Current.GetInstance<IProgramValidationService>().UpdateProgramValidation();
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McMoveVelAtv);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McJogAtv);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McPowerAtv);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McReadMotionStateAtv);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McReadStatusAtv);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McResetAtv);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType.McStopAtv);
            }
        }



        /// <summary>
        /// Saves the view model into the entity between the project reloading and reloaded
        /// notifications, then runs the offline hardware check.
        /// </summary>
        private void DoApplyCommandExecute()
        {
            // Announces the reload before any entity changes, so listeners can prepare.
            CurrentProject.RaiseNewProjectReLoading();

            // Do specific save actions for io scanner protocol
            SerialLineProtocolIoScannerViewModel ioScannerSerialLine = _serialLineConfiguration as SerialLineProtocolIoScannerViewModel;
            if (ioScannerSerialLine != null)
            {
                // The validation flag is saved and restored around the IO scanner save, like in
                // paste.
                bool oldValue = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                //Save model used to simplify BC configuration
                ioScannerSerialLine.SaveCurrentViewModel();
                // Saves the device entities of the IO scanner with this port number after the view
                // model itself was saved.
                IoScannerVmHelper.SaveIoScannerViewModel(_serialLineConfiguration.SerialLineEntity.IoScannerEntity.Devices, _portNumber);

                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = oldValue;

                // The reload is raised before UpdateModbus and before the hardware tree hook.
                CurrentProject.RaiseNewProjectReLoaded(false);

                //update modbus configuration
                ioScannerSerialLine.UpdateModbus();

                // Lets a derived controller refresh the hardware tree once the IO scanner save is
                // done.
                NotifyReloadHardwareTree();
            }
            else
            {
                // Other protocols only need the view model save and the reloaded notification.
                _serialLineConfiguration.SaveCurrentViewModel();
                CurrentProject.RaiseNewProjectReLoaded(false);
            }

            // Runs after either branch so hardware errors reflect the saved configuration.
            ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
        }

        /// <summary>
        /// Handler for NewProjectReLoaded, subscribed only by the first constructor.
        /// </summary>
        private void OnCurrentProjectReloaded(object sender, ProjectLoadedEventArgs projectLoadedEventArgs)
        {
            // Renew the control with new entities
            if (_serialLineConfiguration is SerialLineViewModel)
            {
                SerialLineViewModel sl = (SerialLineViewModel)_serialLineConfiguration;
                // The old view model is detached before being replaced, so it stops reacting to
                // events.
                sl.UnsubscribeEvent();
                // Rebuilt from the same device, source and port, so the view shows the reloaded
                // entity values through the setter.
                SerialLineConfiguration = new SerialLineViewModel(_device, _source, _portNumber, CurrentProject.ManagementLevel);
            }
        }

        /// <summary>
        /// Tells whether a modem can be configured on the edited line: at most one line of the PLC
        /// may hold a modem, other than "No Modem" or the other reference this method accepts.
        /// </summary>
        private bool CanModemBeConfigured()
        {
            // Without modem support on the second line, only port 1 can have a modem, whatever the
            // other lines hold.
            if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsModemOnSL2(CurrentProject.ManagementLevel))
            {
                return (_portNumber == 1);
            }

            // Only the Modbus and Ascii view models can carry a modem; all other types fall
            // through to false.
            if (_serialLineConfiguration is SerialLineProtocolModbusViewModel || _serialLineConfiguration is SerialLineProtocolAsciiViewModel)
            {
                // Current serial line (SL) on which we are applying the modem configuration : _source 
                // Other SL on which the application of the modem configuration is not already configured with a modem : other SL     
                if (_plc.SerialLineConfiguration == _source)
                {
                    // For the main line, each other line must be missing or set to "No Modem" or
                    // to the other accepted reference; for example, a cartridge line with a
                    // different modem makes the result false.
                    if ((_plc.Cpu.AdditionalSerialLineConfiguration == null || (_plc.Cpu.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cpu.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")) &&
                        (_plc.Cartridge1 == null || _plc.Cartridge1.AdditionalSerialLineConfiguration == null || (_plc.Cartridge1.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cartridge1.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")) &&
                        (_plc.Cartridge2 == null || _plc.Cartridge2.AdditionalSerialLineConfiguration == null || (_plc.Cartridge2.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cartridge2.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")))
                    {
                        return true;
                    }
                }
                else if (_plc.Cpu.AdditionalSerialLineConfiguration == _source)
                {
                    // Same rule when the edited line is the CPU additional line, checked against
                    // the main line and both cartridge lines.
                    if ((_plc.SerialLineConfiguration == null || _plc.SerialLineConfiguration.ModemReference == "No Modem" || _plc.SerialLineConfiguration.ModemReference == "TMH2GDB") &&
                        (_plc.Cartridge1 == null || _plc.Cartridge1.AdditionalSerialLineConfiguration == null || (_plc.Cartridge1.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cartridge1.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")) &&
                        (_plc.Cartridge2 == null || _plc.Cartridge2.AdditionalSerialLineConfiguration == null || (_plc.Cartridge2.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cartridge2.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")))
                    {
                        return true;
                    }
                }
                else if (_plc.Cartridge1 != null && _plc.Cartridge1.AdditionalSerialLineConfiguration == _source)
                {
                    // Same rule for the cartridge 1 line, checked against both CPU lines and
                    // cartridge 2.
                    if ((_plc.SerialLineConfiguration == null || _plc.SerialLineConfiguration.ModemReference == "No Modem" || _plc.SerialLineConfiguration.ModemReference == "TMH2GDB") &&
                        (_plc.Cpu.AdditionalSerialLineConfiguration == null || _plc.Cpu.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cpu.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB") &&
                        (_plc.Cartridge2 == null || _plc.Cartridge2.AdditionalSerialLineConfiguration == null || (_plc.Cartridge2.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cartridge2.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")))
                    {
                        return true;
                    }
                }
                else if (_plc.Cartridge2 != null && _plc.Cartridge2.AdditionalSerialLineConfiguration == _source)
                {
                    // Same rule for the cartridge 2 line, checked against both CPU lines and
                    // cartridge 1.
                    if ((_plc.SerialLineConfiguration == null || _plc.SerialLineConfiguration.ModemReference == "No Modem" || _plc.SerialLineConfiguration.ModemReference == "TMH2GDB") &&
                        (_plc.Cpu.AdditionalSerialLineConfiguration == null || _plc.Cpu.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cpu.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB") &&
                        (_plc.Cartridge1 == null || _plc.Cartridge1.AdditionalSerialLineConfiguration == null || (_plc.Cartridge1.AdditionalSerialLineConfiguration.ModemReference == "No Modem" || _plc.Cartridge1.AdditionalSerialLineConfiguration.ModemReference == "TMH2GDB")))
                    {
                        return true;
                    }
                }
            }
            // Reached when another line holds a different modem or the edited line is none of the
            // four lines of the PLC.
            return false;
        }

        /// <summary>
        /// Detaches this controller and its view model; afterwards Device and Source return null
        /// and the commands that read them cannot run.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Runs the base class disposal before the view model is unsubscribed.
            Dispose(true);

            // Stops the current view model from handling events.
            _serialLineConfiguration.UnsubscribeEvent();

            CurrentProject.NewProjectReLoaded -= OnCurrentProjectReloaded;

            // Clearing the references lets the device and entity be released once nothing else
            // holds them.
            _device = null;
            _source = null;
        }
    }
}
