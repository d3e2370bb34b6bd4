/*
 * Drives an Ethernet editor page backed by one of three view models, chosen by the constructor
 * used: plain Ethernet, Modbus TCP (taken from ModbusViewModelSingleton) or EtherNet/IP. Apply and
 * cancel delegate to that view model. Apply adds follow-up steps that depend on the view model's
 * runtime type: project reload events, validation switched off around the Modbus and IO scanner
 * saves, and a hardware check at the end. Copy and paste move the whole CPU Ethernet configuration
 * through the clipboard. Before replacing it, paste checks the IO scanner constraints. It then
 * rebuilds the view model and re-applies it.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using ServiceLocation = Microsoft.Practices.ServiceLocation.ServiceLocator;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class EthernetController : HardwareController<EthernetCopyPaste>, IReleaseEvent
    {
        /// <summary>
        /// Apply, cancel and copy/paste all act on this view model and branch on its runtime type.
        /// Paste replaces it.
        /// </summary>
        private IDirtyViewModel _viewModel;
        public IDirtyViewModel ViewModel { get { return _viewModel; } set { _viewModel = value; RaisePropertyChanged("ViewModel"); } }

        public EthernetController(EthernetEntity ethernetEntity)
        {
            ViewModel = new EthernetViewModel(ethernetEntity, CurrentProject.HardwareConfiguration.Plc.Cpu);
        }

        /// <summary>
        /// Both hooks have empty bodies here, so a subclass can react by overriding them. The
        /// hardware tree hook is called after a Modbus apply and after a paste.
        /// </summary>
        public virtual void NotifyReloadHardwareTree()
        {
           
        }
        public virtual void NotifyReloadView(IoScannerDeviceViewModel SelectedDeviceEntityViewModel)
        {
           
        }

        public EthernetController(ModbusEntity modbusEntity)
        {
            // The Modbus view model is not constructed here: the singleton's main instance is
            // updated from the entity and returned, and this controller is passed along.
            ViewModel = ModbusViewModelSingleton.UpdateMainInstanceModbusViewModel(modbusEntity, CurrentProject.HardwareConfiguration.Plc.Cpu, this);
        }

        public EthernetController(EthernetIpEntity ethernetIpEntity)
        {
            ViewModel = new EthernetIpViewModel(ethernetIpEntity, CurrentProject.HardwareConfiguration.Plc.Cpu);
        }

        /// <summary>
        /// Apply needs both pending edits and a valid view model.
        /// </summary>
        public bool ApplyCommandCanExecute()
        {
            return _viewModel.DeepDirty && _viewModel.IsValid;
        }

        public void ApplyCommandExecute()
        {
            // Any view model other than EthernetViewModel is bracketed by RaiseNewProjectReLoading
            // here and RaiseNewProjectReLoaded after its save. A plain Ethernet apply only saves
            // and then runs the hardware check.
            EthernetViewModel ethernetViewModel = _viewModel as EthernetViewModel;
            if (ethernetViewModel == null)
            {
                CurrentProject.RaiseNewProjectReLoading();
            }
            ModbusViewModel modbus = _viewModel as ModbusViewModel;
            if (modbus != null)
            {
                // The previous setting is kept and restored after the saves, rather than forced
                // back to false. This way a caller that had already disabled validation keeps it
                // disabled.
                bool mainValidationDisabled = ServiceLocation.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocation.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
                _viewModel.SaveCurrentViewModel();
                // This saves the IO scanner devices held by the project's CPU Ethernet
                // configuration, not ones taken from the view model.
                IoScannerVmHelper.SaveIoScannerViewModel(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices, 3);
                ServiceLocation.Current.GetInstance<IProgramValidationService>().DisableValidation = mainValidationDisabled;
                if (ethernetViewModel == null)
                {
                    CurrentProject.RaiseNewProjectReLoaded();
                    ServiceLocation.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                }
                // Udate Modbus data before unloading the ioscanner  
                // because the check of Dirty Address is impacted by the deletion of variables 
                // done by the validation process on variables.
                modbus.UpdateModbus();
                NotifyReloadHardwareTree();

            }
            else
            {
                _viewModel.SaveCurrentViewModel();
                if (ethernetViewModel == null)
                {
                    CurrentProject.RaiseNewProjectReLoaded();
                    ServiceLocation.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                }
            }
            // The offline hardware check runs after every branch.
            ServiceLocation.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
 

        }


        public bool CancelCommandCanExecute()
        {
            // Cancel is enabled by any pending edit, whether or not it is valid.
            return _viewModel.DeepDirty;
        }

        public void CancelCommandExecute()
        {
            _viewModel.CleanCurrentViewModel();
        }

        private bool CopyPasteConfigurationCondition()
        {
            // Copying is allowed only on the plain Ethernet page and only when no edits are
            // pending. Paste does not use this condition.
            return !CancelCommandCanExecute() && (ViewModel is EthernetViewModel);
        }

        protected override bool CopyConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
                return false;

            // The base check receives a snapshot of the current CPU Ethernet configuration
            // together with the CPU reference.
            return CopyConfigurationCommandCanExecute(new EthernetCopyPaste
                {
                    EthernetEntity = CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration,
                    Reference = CurrentProject.HardwareConfiguration.Plc.Cpu.Reference
                });
        }

        protected override void CopyConfigurationCommandExecute()
        {
            CopyConfigurationCommandExecute(new EthernetCopyPaste
            {
                EthernetEntity = CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration,
                Reference = CurrentProject.HardwareConfiguration.Plc.Cpu.Reference
            });
        }

        protected override bool PasteConfigurationCommandCanExecute()
        {
            return PasteConfigurationCommandCanExecute(new EthernetCopyPaste
            {
                EthernetEntity = CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration,
                Reference = CurrentProject.HardwareConfiguration.Plc.Cpu.Reference
            });
        }

        /// <summary>
        /// Paste runs in this order: confirm the removal of an existing IO scanner, validate the
        /// pasted IO scanner, remove the old IO scanner entities, load the pasted configuration,
        /// rebuild the view model, then validate and reload the tree.
        /// </summary>
        protected override void PasteConfigurationCommandExecute()
        {
            if (CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
            {
                // Any answer but Yes returns before the project is touched. On Yes, the shared
                // Modbus view model is cleaned up.
                QuestionResponses answer = AttachedView.Ask(LocalizationResources.AskRemoveTcpIoScanner, LocalizationResources.WarningMessageTitle, InformationLevel.Warning, QuestionResponses.YesNo);
                if (answer != QuestionResponses.Yes)
                {
                    return;
                }
                ModbusViewModelSingleton.Cleanup();
            }

            EthernetCopyPaste ethernetCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<EthernetCopyPaste>();
            EthernetEntity ethernetEntity = ethernetCopyPaste.EthernetEntity;
            // A pasted IO scanner is rejected when the project already has an IO scanner elsewhere
            // while the current Ethernet one is not an IO scanner. It is also rejected when it has
            // more bus couplers than the CPU allows. For example, with a maximum of 2 and 3 pasted
            // bus couplers, the error shows 2.
            if (ethernetEntity.ModbusTcpSlave != null && ethernetEntity.ModbusTcpSlave.IsIoScanner)
            {
                int ioScannerNumber;
                IoScannerEntityBase ioScnerEntity = IoScannerHelper.GetIoScannerEntity(CurrentProject, out ioScannerNumber, false);
                if (ioScnerEntity != null && !CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
                {
                    AttachedView.Display(LocalizationResources.IoScannerAlreadyExists, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                    return;
                }
                else if(CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanTM3BCMax 
                        < ethernetEntity.ModbusTcpSlave.Devices.Count(r => r.DeviceGeneralType == IoScannerDeviceType.BusCoupler))
                {
                    AttachedView.Display(string.Format(LocalizationResources.BusCouplerMaxBusCouplerReached, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.ModbusIoScanTM3BCMax), LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                    return;
                }
            }


            if (CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
            {
                // The current IO scanner entities are unregistered before Load replaces the
                // configuration, so they are not left registered.
                ServiceLocation.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerEntities(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave);
            }
            CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.Load(ethernetEntity);
            if (ethernetEntity.ModbusTcpSlave != null && ethernetEntity.ModbusTcpSlave.IsIoScanner)
            {
                // When the management level lacks TCP IO scanner support, IO scanning is switched
                // off. Every device whose DeviceTypeId is not 23 is removed, and the kept devices
                // lose their channels, init requests and reset variable.
                if (!Supports.SupportsTcpIoScanner(CurrentProject.ManagementLevel))
                {
                    EthernetEntity ethernetConfiguration = CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration;
                    ethernetConfiguration.ModbusTcpSlave.IsIoScanner = false;
                    // Enumerating a ToList copy lets the loop remove devices from the collection
                    // it is walking.
                    foreach (SerialLineIoScannerDeviceEntity device in ethernetConfiguration.ModbusTcpSlave.Devices.ToList())
                    {
                        if (device.DeviceTypeId != 23)
                        {
                            ethernetConfiguration.ModbusTcpSlave.Devices.Remove(device);
                        }
                        else
                        {
                            device.Channels.Clear();
                            device.InitRequests.Clear();
                            device.ResetVariable = string.Empty;
                        }
                    }
                    ViewModel = new EthernetViewModel(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration, CurrentProject.HardwareConfiguration.Plc.Cpu);
                }
                else
                {
                    // Update module image path when necessary
                    foreach (SerialLineIoScannerDeviceEntity ioScannerDevice in CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices)
                    {
                        foreach (ModuleExtensionObject module in ioScannerDevice.ModulesExtensionObject)
                        {
                            // Pasted modules get their image path, common slots and consumption
                            // refreshed from the catalogue.
                            module.ImagePath = PlcHelper.GetImagePath(ServiceLocation.Current.GetInstance<ICatalogueService>().GetCatalogueItem(module.Reference), false);
                            PlcHelper.LoadCommonSlots(module);
                            PlcHelper.SetConsumption(module);
                        }
                    }

                    // After the entities are registered, apply runs twice. The first run uses a
                    // ModbusViewModel and saves the IO scanner with reload events and validation.
                    // The second uses a fresh EthernetViewModel for the Ethernet settings.
                    // ViewModel must be set before each call because apply reads _viewModel.
                    ServiceLocation.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AddIoScannerEntities(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave);
                    ViewModel = new ModbusViewModel(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave, CurrentProject.HardwareConfiguration.Plc.Cpu, this);
                    //This is for modbus controller
                    ApplyCommandExecute();
                    // This is for main controller
                    ViewModel = new EthernetViewModel(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration, CurrentProject.HardwareConfiguration.Plc.Cpu);
                    ApplyCommandExecute();
                }
            }
            else
            {
                ViewModel = new EthernetViewModel(CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration, CurrentProject.HardwareConfiguration.Plc.Cpu);
            }

            // This runs for every paste branch, including the one where the IO scanner was
            // removed.
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.RaiseTcpIoScanner();

            PlcHelper.UpdateNetworkObjects(CurrentProject.HardwareConfiguration.Plc.Cpu);
            RunValidation();

            NotifyReloadHardwareTree();
        }

        public void UnsubscribeEvent()
        {
            Dispose(true);
            // The view model is released only if it implements IReleaseEvent.
            IReleaseEvent releaseEvent = _viewModel as IReleaseEvent;
            if (releaseEvent != null)
            {
                releaseEvent.UnsubscribeEvent();
            }

        }
    }
}
