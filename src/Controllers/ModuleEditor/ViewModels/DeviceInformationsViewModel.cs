/*
 * Gathers what the module editor's information panel shows for one device. It takes the device's
 * reference, asks the catalogue service registered with the service locator for the description
 * and associated samples, and picks the matching hardware device view model from the PlcViewModel
 * according to the configuration view type. A module is searched for first in the PLC's own module
 * list, then under serial line, additional serial line, IO scanner and both cartridge IO scanner
 * groups, stopping at the first match. The IsOptional and DIOFunctionalMode setters copy user
 * edits back to the underlying ModuleExtensionObject only when the matching Show flag allows it.
 * When no device object is given, only the three shadow view types fill in the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// DeviceInformationsViewModel class
    /// </summary>
    public class DeviceInformationsViewModel : ViewModelBase, IReleaseEvent
    {
        #region Fields
        /// <summary>
        /// Device object
        /// </summary>
        private readonly HardwareDeviceViewModel<DeviceObject> _hardwareDeviceViewModel;

        /// <summary>
        /// Device is optional.
        /// </summary>
        private bool _isOptional;

        /// <summary>
        /// DIO functional mode of the device.
        /// </summary>
        private DIOFunctionalMode _dioFunctionalMode;

        /// <summary>
        /// Set to true if the optional information has to be displayed
        /// </summary>
        private readonly bool _showIsOptional;

        /// <summary>
        /// Set to true if the dio functional mode information has to be displayed
        /// </summary>
        private readonly bool _showFunctionalMode;
        
        /// <summary>
        /// Device description
        /// </summary>
        private readonly GlobalObject<string> _deviceDescription;

        /// <summary>
        /// Samples of the device
        /// </summary>
        private readonly List<string> _deviceAssociatedSamples;

        /// <summary>
        /// module image reference
        /// </summary>
        private string _reference;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the reference of the device.
        /// </summary>
        public string Reference 
        {
            get
            {
                // Set only when the constructor receives a device object, so it is null for the
                // shadow view types.
                return _reference;
            }
        }

        /// <summary>
        /// Gets the associated hardware device ViewModel.
        /// </summary>
        public HardwareDeviceViewModel<DeviceObject> HardwareDeviceViewModel
        {
            get
            {
                // Stays null when the device object is null and the view type is not a shadow
                // type, or when a device object comes with a view type that the constructor's
                // switch does not handle.
                return _hardwareDeviceViewModel;
            }
        }

        /// <summary>
        /// Gets or sets IsOptional.
        /// </summary>
        public bool IsOptional
        {
            get
            {
                return _isOptional;
            }
            set
            {
                // The equality guard means setting the current value again neither writes to the
                // device object nor raises PropertyChanged.
                if (_isOptional != value)
                {
                    _isOptional = value;

                    // The as-cast gives null for devices that are not module extensions; in that
                    // case only this view model's field changes.
                    var moduleExtensionDeviceObject = _hardwareDeviceViewModel.DeviceObject as ModuleExtensionObject;
                    // ShowIsOptional is false for the CPU, the cartridges, expanders and shadow
                    // devices, so for those the edit never reaches the device object.
                    if (ShowIsOptional && moduleExtensionDeviceObject != null)
                    {
                        moduleExtensionDeviceObject.IsOptionnal = value;
                    }

                    // Raised whether or not the device object was updated, so the view always
                    // reflects the field.
                    OnPropertyChanged("IsOptional");
                }
            }
        }

        /// <summary>
        /// Gets or sets DioFunctionalMode.
        /// </summary>
        public DIOFunctionalMode DIOFunctionalMode
        {
            get
            {
                return _dioFunctionalMode;
            }
            set
            {
                // Same guard as IsOptional: an unchanged value causes no write-back and no
                // notification.
                if (_dioFunctionalMode != value)
                {
                    _dioFunctionalMode = value;

                    var moduleExtensionDeviceObject = _hardwareDeviceViewModel.DeviceObject as ModuleExtensionObject;
                    // ShowFunctionalMode is true only for a module found in the PLC's top-level
                    // module list whose device supports DIO functional mode; other devices keep
                    // the mode in this view model only.
                    if (ShowFunctionalMode && moduleExtensionDeviceObject != null)
                    {
                        moduleExtensionDeviceObject.DIOFunctionalMode = _dioFunctionalMode;
                    }

                    OnPropertyChanged("DIOFunctionalMode");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the option has to be displayed
        /// </summary>
        public bool ShowIsOptional
        {
            get
            {
                return _showIsOptional;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the functional mode has to be displayed
        /// </summary>
        public bool ShowFunctionalMode
        {
            get
            {
                return _showFunctionalMode;
            }
        }

        /// <summary>
        /// Gets device description.
        /// </summary>
        public GlobalObject<string> DeviceDescription
        {
            get
            {
                return _deviceDescription;
            }
        }
        /// <summary>
        /// Gets device associated samples.
        /// </summary>
        public List<String> DeviceAssociatedSamples
        {
            get
            {
                return _deviceAssociatedSamples;
            }
        }
        /// <summary>
        /// Gets a value indicating whether [are samples visible].
        /// </summary>
        public bool AreSamplesVisible
        {
            get
            {
                // The list is created in the constructor and is never null; it is empty when the
                // device object is null or the catalogue has no entry, which hides the samples.
                return _deviceAssociatedSamples.Any();
            }
        }

        #endregion

        ///<summary>
        /// Builds a new instance of the <see cref="DeviceInformationsViewModel"/> class.
        ///</summary>
        public DeviceInformationsViewModel(PlcViewModel plcViewModel, DeviceObject deviceObject, ConfigurationViewType configurationViewType)
        {
            // Created before anything else so the sample properties work even on the null-device
            // path.
            _deviceAssociatedSamples = new List<string>();
            if (deviceObject != null)
            {
                // The reference is also the key used for the catalogue lookup below.
                _reference = deviceObject.Reference;

                // Gets the registered ICatalogueService.
                var catalog = ServiceLocator.Current.GetInstance<ICatalogueService>();

                // Get the informations
                Device catalogueDevice = catalog.GetCatalogueItem(deviceObject.Reference);
                // With no catalogue entry, the samples stay empty and _deviceDescription stays
                // null.
                if (catalogueDevice != null)
                {
                    _deviceAssociatedSamples.AddRange(catalogueDevice.AssociatedTemplates);
                    _deviceDescription = catalogueDevice.Informations.Description;
                }

                // A view type not listed here leaves the hardware view model null and all flags
                // false.
                switch (configurationViewType)
                {
                    // The CPU and both cartridges are fixed parts: never optional, and neither the
                    // option nor the functional mode is displayed.
                    case ConfigurationViewType.CpuDevice:
                        _hardwareDeviceViewModel = plcViewModel.CpuDeviceViewModel;
                        _isOptional = false;
                        _showIsOptional = false;
                        _showFunctionalMode = false;
                        break;
                    case ConfigurationViewType.Cartridge1:
                        _hardwareDeviceViewModel = plcViewModel.Cartridge1DeviceViewModel;
                        _isOptional = false;
                        _showIsOptional = false;
                        _showFunctionalMode = false;
                        break;
                    case ConfigurationViewType.Cartridge2:
                        _hardwareDeviceViewModel = plcViewModel.Cartridge2DeviceViewModel;
                        _isOptional = false;
                        _showIsOptional = false;
                        _showFunctionalMode = false;
                        break;
                    case ConfigurationViewType.Module:
                        {
                            bool moduleFound = false;
                            // Compares each module view model's DeviceObject with the given one
                            // using ==, so the match is on that operator and not on the reference
                            // string.
                            var module = plcViewModel.ModuleDeviceViewModels.FirstOrDefault(m => m.DeviceObject == deviceObject);

                            if (module != null)
                            {
                                // moduleFound is set only for a hit in this top-level list. A hit
                                // found in one of the nested groups below leaves it false, and
                                // that later keeps the functional mode hidden.
                                moduleFound = true;
                            }
                            else
                            {
                                // Look for the deviceObject into Serial Lines children
                                var serialLineDevices = plcViewModel.SerialLineDevicesViewModel;
                            
                                if (serialLineDevices != null)
                                {
                                    for (int serialLineDeviceCounter = 0; module==null && serialLineDeviceCounter < serialLineDevices.Count ; serialLineDeviceCounter++)
                                    {
                                        module = serialLineDevices[serialLineDeviceCounter].ModuleDeviceViewModels.FirstOrDefault(m => m.DeviceObject == deviceObject);
                                    }
                                }

                                // Look for the deviceObject into Expansion Master Children
                                var additionalSerialLineDevices = plcViewModel.AdditionalSerialLineDevicesViewModel;
                                if (additionalSerialLineDevices != null)
                                {
                                    for (int expansionMasterCounter = 0; module == null && expansionMasterCounter < additionalSerialLineDevices.Count; expansionMasterCounter++)
                                    {
                                        module = additionalSerialLineDevices[expansionMasterCounter].ModuleDeviceViewModels.FirstOrDefault(m => m.DeviceObject == deviceObject);
                                    }
                                }

                                // Look for the deviceObject into IO Scanner children
                                var ioScannerDevice = plcViewModel.IoScannerDevicesViewModel;

                                if (ioScannerDevice != null)
                                {
                                    for (int ioScannerCounter = 0; module == null && ioScannerCounter < ioScannerDevice.Count; ioScannerCounter++)
                                    {
                                        module = ioScannerDevice[ioScannerCounter].ModuleDeviceViewModels.FirstOrDefault(m => m.DeviceObject == deviceObject);
                                    }
                                }

                                // Look for the deviceObject into Cartdrige1 IO Scanner children
                                var cartdrige1IoScannerChildDevices = plcViewModel.Cartdrige1IOScannerChildDevices;
                                if (cartdrige1IoScannerChildDevices != null)
                                {
                                    for (int cartdrige1IoScannerCounter = 0; module == null && cartdrige1IoScannerCounter < cartdrige1IoScannerChildDevices.Count; cartdrige1IoScannerCounter++)
                                    {
                                        module = cartdrige1IoScannerChildDevices[cartdrige1IoScannerCounter].ModuleDeviceViewModels.FirstOrDefault(m => m.DeviceObject == deviceObject);
                                    }
                                }

                                // Look for the deviceObject into Cartdrige2 IO Scanner children
                                var cartdrige2IoScannerChildDevices = plcViewModel.Cartdrige2IOScannerChildDevices;
                                if (cartdrige2IoScannerChildDevices != null)
                                {
                                    for (int cartdrige2IoScannerCounter = 0; module == null && cartdrige2IoScannerCounter < cartdrige2IoScannerChildDevices.Count; cartdrige2IoScannerCounter++)
                                    {
                                        module = cartdrige2IoScannerChildDevices[cartdrige2IoScannerCounter].ModuleDeviceViewModels.FirstOrDefault(m => m.DeviceObject == deviceObject);
                                    }
                                }
                            }

                            // A device object that appears in none of the searched groups makes
                            // construction fail with a plain Exception.
                            if (module == null)
                            {
                                // This should never happen
                                throw new Exception("Internal error");
                            }

                            // From here on, every branch has a non-null module view model to use.
                            _hardwareDeviceViewModel = module;
                            // Expanders cannot be marked optional, so the option is shown only for
                            // non-expander modules.
                            _showIsOptional = !module.IsExpander;
                            // Written straight to the field and not through the property, so
                            // nothing is written back to the device object and no notification is
                            // raised during construction.
                            _isOptional = module.IsOptionnal;
                            var moduleExtensionDeviceObject = deviceObject as ModuleExtensionObject;
                            // Example: a module extension found under an IO scanner has
                            // moduleFound false, so it takes the else branch and its functional
                            // mode is neither shown nor loaded.
                            if (moduleExtensionDeviceObject != null && moduleFound)
                            {
                                _showFunctionalMode = moduleExtensionDeviceObject.SupportDioFunctionalMode;
                                _dioFunctionalMode = moduleExtensionDeviceObject.DIOFunctionalMode;
                            }
                            else
                            {
                                // _dioFunctionalMode keeps the enum's default value in this
                                // branch.
                                _showFunctionalMode = false;
                            }
                            break;
                        }
                }
            }
            else
            {
                // A null device object is handled only for the shadow view types; any other type
                // leaves every field at its default.
                if (configurationViewType == ConfigurationViewType.ShadowModule)
                {
                    // First throws if the module list contains no view model with DeviceType
                    // ShadowModule.
                    _hardwareDeviceViewModel = plcViewModel.ModuleDeviceViewModels.First(m => m.DeviceType == DeviceType.ShadowModule);
                    _isOptional = false;
                    _showIsOptional = false;
                    _showFunctionalMode = false;
                    // Set only as a displayed value; ShowFunctionalMode is false, so the setter
                    // would never push it to a device object.
                    _dioFunctionalMode = DIOFunctionalMode.PositiveLogic;
                }
                else if (configurationViewType == ConfigurationViewType.ShadowCartridge1)
                {
                    // The shadow cartridges reuse the real cartridge view models, with the same
                    // fixed, non-optional settings.
                    _hardwareDeviceViewModel = plcViewModel.Cartridge1DeviceViewModel;
                    _isOptional = false;
                    _showIsOptional = false;
                    _showFunctionalMode = false;
                    _dioFunctionalMode = DIOFunctionalMode.PositiveLogic;
                }
                else if (configurationViewType == ConfigurationViewType.ShadowCartridge2)
                {
                    _hardwareDeviceViewModel = plcViewModel.Cartridge2DeviceViewModel;
                    _isOptional = false;
                    _showIsOptional = false;
                    _showFunctionalMode = false;
                    _dioFunctionalMode = DIOFunctionalMode.PositiveLogic;
                }
            }
        }

        #region IReleaseEvent Members

        /// <summary>
        /// Unsubscribes the event.
        /// </summary>
        public void UnsubscribeEvent()
        {

        }
        #endregion
    }
}
