/*
 * Lets a maintainer edit the analog input or analog output channels of one device through a
 * DeviceViewModel that wraps the DeviceObject; the view type given to the constructor decides
 * which side is wrapped. Apply writes each dirty channel back to the device, records the selected
 * module on it and clears both dirty flags; for outputs it also passes the fallback value to the
 * register I/O scanner found at the channel's address. Cancel restores the module from the
 * catalogue and discards channel edits. Copy and paste work on the selected channel only when no
 * edits are pending, and paste rebuilds the view model afterwards. View types other than the five
 * analog ones make every command switch throw.
 */
using System;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class IoController : HardwareController<AnalogIoCopyPaste>, IReleaseEvent
    {
        /// <summary>
        /// Device entity that Apply writes into and from which the view model is built, both in the
        /// constructor and again after a paste.
        /// </summary>
        private readonly DeviceObject _deviceSource;
        private DeviceViewModel _device;
        private int _runStopIndex;
        /// <summary>
        /// Resolved once in the constructor; Cancel uses it to look up the device's catalogue entry
        /// by its Reference.
        /// </summary>
        private readonly ICatalogueService _catalogService;
        private AnalogIOViewModel _selectedItem;

        #region Properties

        public DeviceObject DeviceSource
        {
            get
            {
                return _deviceSource;
            }
        }

        public DeviceViewModel Device
        {
            get
            {
                return _device;
            }
            set
            {
                _device = value;
                RaisePropertyChanged("Device");
            }
        }

        public AnalogIOViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        public ConfigurationViewType CurrentViewType { get; private set; }

        protected int RunStopIndex
        {
            get
            {
                return _runStopIndex;
            }
            set
            {
                _runStopIndex = value;
                RaisePropertyChanged("RunStopIndex");
            }
        }

        /// <summary>
        /// True only when every channel has a null or empty FilterUnit, so a device with zero
        /// channels also gives true; false while no view model exists.
        /// </summary>
        public bool IsFilterLevelHeader
        {
            get
            {
                if (_device != null)
                {
                    return _device.AnalogIo.All(io => string.IsNullOrEmpty(io.FilterUnit));
                }
                return false;
            }
        }

        #endregion Properties

        public IoController(DeviceObject deviceSource,
                            ConfigurationViewType currentViewType)
        {
            CurrentViewType = currentViewType;
            _catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();

            _deviceSource = deviceSource;
            // The flag is true for the four input view types and false for AnalogOutputs, e.g.
            // AnalogOutputs gives false, so the view model wraps the output channels.
            _device = new DeviceViewModel(deviceSource, (currentViewType == ConfigurationViewType.AnalogInputs || currentViewType == ConfigurationViewType.CartridgeAnalogInput || currentViewType == ConfigurationViewType.TM2ARI8HTAnalogInputs || currentViewType == ConfigurationViewType.TM3TI8TAnalogInputs));
            //Remove any dirty flag
            CleanDevice(_device);
        }

        //COMMAND APPLY ALL
        public bool ApplyAllCommandCanExecute()
        {
            bool hasNoError = true;
            switch (CurrentViewType)
            {
                case ConfigurationViewType.AnalogInputs:
                case ConfigurationViewType.AnalogOutputs:
                case ConfigurationViewType.TM2ARI8HTAnalogInputs:
                case ConfigurationViewType.TM3TI8TAnalogInputs:
                case ConfigurationViewType.CartridgeAnalogInput:
                    foreach (AnalogIOViewModel io in _device.AnalogIo)
                    {
                        hasNoError &= String.IsNullOrEmpty(io.Error);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return hasNoError && IsDeepDirty(Device);
        }

        public void ApplyAllCommandExecute()
        {
            switch (CurrentViewType)
            {
                case ConfigurationViewType.AnalogInputs:
                case ConfigurationViewType.TM2ARI8HTAnalogInputs:
                case ConfigurationViewType.TM3TI8TAnalogInputs:
                case ConfigurationViewType.CartridgeAnalogInput:

                    // Index i must match the same position in AnalogInputs, because each dirty
                    // view-model channel clears the source channel at the same index.
                    for (int i = 0; i < _device.AnalogIo.Count; i++)
                    {
                        if (_device.AnalogIo[i].Dirty)
                        {
                            // The edits are saved into the entity first, and only then are both
                            // dirty flags cleared; clearing first would leave the channel clean
                            // with its edits unsaved.
                            _device.AnalogIo[i].SaveCurrentViewModel();
                            // Every dirty channel assigns the same selected module, so one dirty
                            // channel is enough to store the module choice.
                            _deviceSource.InputModule = _device.SelectedModule.ValueModule;
                            _device.AnalogIo[i].SetClean();
                            _deviceSource.AnalogInputs[i].SetClean();
                        }
                    }

                    break;
                case ConfigurationViewType.AnalogOutputs:

                    for (int i = 0; i < _device.AnalogIo.Count; i++)
                    {
                        if (_device.AnalogIo[i].Dirty)
                        {
                            _device.AnalogIo[i].SaveCurrentViewModel();
                            _deviceSource.OutputModule = _device.SelectedModule.ValueModule;
                            _device.AnalogIo[i].SetClean();
                            _deviceSource.AnalogOutputs[i].SetClean();
                            SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_device.AnalogIo[i].BaseObject.Address, true, true);
                            // When the object found at the channel's address is a different
                            // instance from the channel's base object, it is cast to
                            // RegisterIoScanner; Convert.ToInt16 throws OverflowException for
                            // fallback values outside -32768..32767.
                            BasePlcObject plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_device.AnalogIo[i].BaseObject.Address, true, true);
                            if (plcObject != _device.AnalogIo[i].BaseObject)
                            {
                                RegisterIoScanner ioScanner = (RegisterIoScanner)plcObject;
                                ioScanner.FallbackValue = Convert.ToInt16(_device.AnalogIo[i].FallbackValue);
                            }
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Validation runs once, after all channels and the module have been written.
            RunValidation();
        }

        //COMMAND CANCEL ALL
        public bool CancelAllCommandCanExecute()
        {
            return IsDeepDirty(Device);
        }

        public void CancelAllCommandExecute()
        {
            //Module catalog information
            Device moduleCatalogObject = _catalogService.GetCatalogueItem(this._deviceSource.Reference);

            //Refresh Current view
            switch (CurrentViewType)
            {
                case ConfigurationViewType.AnalogInputs:
                case ConfigurationViewType.AnalogOutputs:
                case ConfigurationViewType.TM2ARI8HTAnalogInputs:
                case ConfigurationViewType.TM3TI8TAnalogInputs:
                case ConfigurationViewType.CartridgeAnalogInput:
                    // Outputs restore the selected module from OutputModule, inputs from
                    // InputModule. When that module is null, the current selection is kept.
                    if (CurrentViewType == ConfigurationViewType.AnalogOutputs)
                    {
                        if (_deviceSource.OutputModule != null)
                        {
                            this._device.SelectedModule = moduleCatalogObject.ConfigurationMapping.Modules[_deviceSource.OutputModule.Name];
                        }
                    }
                    else if (_deviceSource.InputModule != null)
                    {
                        this._device.SelectedModule = moduleCatalogObject.ConfigurationMapping.Modules[_deviceSource.InputModule.Name];
                    }

                    // Every channel drops its pending edits, whether or not it was dirty.
                    foreach (AnalogIOViewModel io in Device.AnalogIo)
                    {
                        io.CleanCurrentViewModel();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        //COMMAND APPLY SELECTED
        protected void ApplySelectedCommandExecute()
        {
            // When the selected channel qualifies, every dirty channel is applied, because
            // ApplyAllCommandExecute walks the whole channel list.
            if (ApplySelectedCommandCanExecute())
            {
                ApplyAllCommandExecute();
            }
        }

        protected bool ApplySelectedCommandCanExecute()
        {
            // Requires a selection that has unsaved changes and passes its own validation.
            return _selectedItem != null && _selectedItem.DeepDirty && _selectedItem.IsValid;
        }

        //COMMAND CANCEL SELECTED
        protected void CancelSelectedCommandExecute()
        {
            if (CancelSelectedCommandCanExecute())
            {
                // Only the selected channel reverts; other dirty channels keep their edits.
                _selectedItem.CleanCurrentViewModel();
            }
        }

        protected bool CancelSelectedCommandCanExecute()
        {
            return _selectedItem != null && _selectedItem.DeepDirty;
        }

        // CopyPaste

        /// <summary>
        /// Common condition for Copy and Paste
        /// </summary>
        /// <returns>if the cell has to be copied / pasted</returns>
        private bool CopyPasteConfigurationCondition()
        {
            // Copy and paste are refused while any channel has unsaved edits, so the clipboard and
            // the target hold only applied configuration.
            return !CancelAllCommandCanExecute() && this.SelectedItem != null && this.SelectedItem.BaseObject != null;
        }

        #region Copy

        // copy
        protected override bool CopyConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }

            AnalogIoCopyPaste selectedMachineConstantCopyPaste = new AnalogIoCopyPaste { AnalogIo = this.SelectedItem.BaseObject, Reference = this._deviceSource.Reference };
            // A channel still in its default configuration can't be copied even when the other
            // conditions hold.
            return !this.SelectedItem.BaseObject.IsConfigurationByDefault() && CopyConfigurationCommandCanExecute(selectedMachineConstantCopyPaste);
        }

        protected override void CopyConfigurationCommandExecute()
        {
            AnalogIoCopyPaste selectedMachineConstantCopyPaste = new AnalogIoCopyPaste { AnalogIo = this.SelectedItem.BaseObject, Reference = this._deviceSource.Reference };

            CopyConfigurationCommandExecute(selectedMachineConstantCopyPaste);
        }

        #endregion

        #region Paste

        protected override bool PasteConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }
            AnalogIoCopyPaste selectedMachineConstantCopyPaste = new AnalogIoCopyPaste { AnalogIo = this.SelectedItem.BaseObject, Reference = this._deviceSource.Reference };
            return PasteConfigurationCommandCanExecute(selectedMachineConstantCopyPaste);
        }

        protected override void PasteConfigurationCommandExecute()
        {
            // The target's symbol and comment are captured before LoadConfiguration overwrites the
            // channel from the clipboard, then put back, so only the configuration is pasted.
            AnalogIoCopyPaste clipboardAnalogIo = ClipboardHelper.GetCloneXmlDataFromClipboard<AnalogIoCopyPaste>();
            CustomSymbol customSymbol = new CustomSymbol { Comment = this.SelectedItem.BaseObject.Comment, Symbol = this.SelectedItem.BaseObject.Symbol };
            this.SelectedItem.BaseObject.LoadConfiguration(clipboardAnalogIo.AnalogIo);
            this.SelectedItem.BaseObject.LoadSymbolAndComment(customSymbol);

            // The selection is cleared and the old view model unsubscribed before a new one is
            // built from the updated entity, so the grid shows the pasted values; the new one is
            // then marked clean and validated.
            this.SelectedItem = null;
            this.Device.UnsubscribeEvent();
            this.Device = new DeviceViewModel(_deviceSource, CurrentViewType == ConfigurationViewType.AnalogInputs || CurrentViewType == ConfigurationViewType.CartridgeAnalogInput || CurrentViewType == ConfigurationViewType.TM2ARI8HTAnalogInputs || CurrentViewType == ConfigurationViewType.TM3TI8TAnalogInputs);

            CleanDevice(_device);
            RunValidation();
        }

        #endregion

        #region private and protected methods

        public bool IsBehindBusCoupler
        {
            get
            {
                return _deviceSource.IsBehindBusCoupler;
            }
        }

        /// <summary>
        /// A null view model counts as not dirty; otherwise one dirty channel is enough.
        /// </summary>
        protected static bool IsDeepDirty(DeviceViewModel device)
        {
            if (device == null)
                return false;
            return device.AnalogIo.Any(a => a.Dirty);
        }

        /// <summary>
        /// Does nothing for null; otherwise clears the dirty flag on each channel so Apply and
        /// Cancel start disabled.
        /// </summary>
        protected static void CleanDevice(DeviceViewModel device)
        {
            if (device == null)
            {
                return;
            }
            foreach (AnalogIOViewModel io in device.AnalogIo)
            {
                io.SetClean();
            }
            foreach (AnalogIOViewModel io in device.AnalogIo)
            {
                io.SetClean();
            }
        }

        #endregion private and protected methods

        #region IReleaseEvent members

        /// <summary>
        /// Unsubscribe LogicalTreeChangedEvent
        /// </summary>
        public void UnsubscribeEvent()
        {
            // The controller's own resources are released first, then the view model's event
            // subscriptions.
            this.Dispose(true);
            this._device.UnsubscribeEvent();
        }
        #endregion IReleaseEvent members
    }
}
