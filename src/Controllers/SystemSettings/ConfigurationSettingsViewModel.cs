/*
 * Shows a CPU catalogue for choosing the preferred PLC and exposes the chosen device's
 * characteristics for display. The constructor loads the catalogue once from ICatalogueService.
 * CleanCurrentViewModel then picks the stored preferred device, or the first entry if none
 * matches. Each assignment to SelectedCpuItem runs UpdateSelectedCpuInformations, which recomputes
 * the image path, type, ports, I/O counts, description and consumption before the selection change
 * is raised. SaveCurrentViewModel persists the selected device's name through UserDataHelper and
 * marks the model clean.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;

using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    public class ConfigurationSettingsViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        /// <summary>
        /// Unit suffix appended to the integer consumption values, so 150 becomes "150 mA"; the
        /// leading space is part of the suffix.
        /// </summary>
        private const string CurrentUnit = " mA";
        /// <summary>
        /// Filled only in the constructor from the catalogue service; CleanCurrentViewModel
        /// searches it in order and falls back to its first item.
        /// </summary>
        private readonly ObservableCollection<Device> _catalogueCpuItems;
        private Device _selectedCpuItem;
        private string _image;
        private string _description;

        // Characteristics fields
        private GlobalObject<string> _moduleType;
        private GlobalObject<string> _commPorts;
        private GlobalObject<string> _output;
        private GlobalObject<string> _input;
        private string _consumption5V;
        private string _consumption24V;

        public ObservableCollection<Device> CatalogueCpuItems { get { return _catalogueCpuItems; } }
        
        /// <summary>
        /// Selection that drives all characteristic properties; null is accepted and leaves the
        /// image and description empty.
        /// </summary>
        public Device SelectedCpuItem
        {
            get { return _selectedCpuItem; }
            set
            {
                // The field must be set before UpdateSelectedCpuInformations, which reads the
                // field rather than the value. There is no equality check, so reassigning the same
                // device recomputes everything and raises the change again.
                _selectedCpuItem = value;
                UpdateSelectedCpuInformations();

                OnPropertyChanged("SelectedCpuItem");
            }
        }

        #region Chacteristics
        /// <summary>
        /// Gets or sets the module type.
        /// </summary>
        /// <value>
        /// The module type.
        /// </value>
        public GlobalObject<string> ModuleType
        {
            get { return _moduleType; }
            set
            {
                _moduleType = value;

                OnPropertyChanged("ModuleType");
            }
        }

        /// <summary>
        /// Gets or sets the comm ports.
        /// </summary>
        /// <value>
        /// The comm ports.
        /// </value>
        public GlobalObject<string> CommPorts
        {
            get { return _commPorts; }
            set
            {
                _commPorts = value;

                OnPropertyChanged("CommPorts");
            }
        }

        /// <summary>
        /// Gets or sets the output.
        /// </summary>
        /// <value>
        /// The output.
        /// </value>
        public GlobalObject<string> Output
        {
            get { return _output; }
            set
            {
                _output = value;

                OnPropertyChanged("Output");
            }
        }

        /// <summary>
        /// Gets or sets the input.
        /// </summary>
        /// <value>
        /// The input.
        /// </value>
        public GlobalObject<string> Input
        {
            get { return _input; }
            set
            {
                _input = value;

                OnPropertyChanged("Input");
            }
        }
        #endregion

        public string Image
        {
            get { return _image; }
            private set
            {
                _image = value;

                OnPropertyChanged("Image");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;

                OnPropertyChanged("Description");
            }
        }
        
        #region Energetic

        /// <summary>
        /// Gets or sets the consumption5 V.
        /// </summary>
        /// <value>
        /// The consumption5 V.
        /// </value>
        public string Consumption5V
        {
            get { return _consumption5V; }
            set
            {
                _consumption5V = value;

                OnPropertyChanged("Consumption5V");
            }
        }

        /// <summary>
        /// Gets or sets the consumption24 V.
        /// </summary>
        /// <value>
        /// The consumption24 V.
        /// </value>
        public string Consumption24V
        {
            get { return _consumption24V; }
            set
            {
                _consumption24V = value;

                OnPropertyChanged("Consumption24V");
            }
        }

        #endregion

        public ConfigurationSettingsViewModel()
        {
            _catalogueCpuItems = new ObservableCollection<Device>(ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueCPUItems());
            CleanCurrentViewModel();
        }

        private void UpdateSelectedCpuInformations()
        {
            // Each link from the device to Informations.Image is null-checked; when all are
            // present, the default image name is joined to the catalogue resource path, otherwise
            // the image is empty.
            Image = _selectedCpuItem!=null && _selectedCpuItem.Informations!=null && _selectedCpuItem.Informations.Image!=null ? Path.Combine(ServiceLocator.Current.GetInstance<ICatalogueService>().ResourcePath, _selectedCpuItem.Informations.Image.Default) : string.Empty;
            ModuleType = CatalogHelper.GetModuleTypeText(_selectedCpuItem);
            CommPorts = CatalogHelper.GetCommPortsText(_selectedCpuItem);
            // When the catalogue gives no output text, the larger of the digital and analog output
            // counts is shown instead, e.g. 8 digital and 2 analog outputs give "8".
            Output = CatalogHelper.GetOutputText(_selectedCpuItem) ?? new GlobalObject<string>(CultureInfo.CurrentCulture, Math.Max(CatalogHelper.GetDigitalOutputsNumber(_selectedCpuItem), CatalogHelper.GetAnalogOutputsNumber(_selectedCpuItem)).ToString(CultureInfo.CurrentCulture));
            Input = CatalogHelper.GetInputText(_selectedCpuItem) ?? new GlobalObject<string>(CultureInfo.CurrentCulture, Math.Max(CatalogHelper.GetDigitalInputsNumber(_selectedCpuItem), CatalogHelper.GetAnalogInputsNumber(_selectedCpuItem)).ToString(CultureInfo.CurrentCulture));

            // The description uses the UI culture through GetLocalisation, while the fallback
            // counts above are formatted with the current culture.
            Description = _selectedCpuItem != null && _selectedCpuItem.Informations != null ? GetLocalisation(_selectedCpuItem.Informations.Description) : string.Empty;

            int maxConsumption;
            int maxConsumptionAt24V;
            // Both maxima come back through out parameters and are shown as plain integers with
            // the mA suffix.
            CatalogHelper.GetPowerCapacity(_selectedCpuItem, out maxConsumption, out maxConsumptionAt24V);

            Consumption5V = maxConsumption + CurrentUnit;
            Consumption24V = maxConsumptionAt24V + CurrentUnit;
        }

        /// <summary>
        /// Returns the text for the current UI culture when the object has that culture, otherwise
        /// its Default text; a null object gives null.
        /// </summary>
        private static string GetLocalisation(GlobalObject<string> localisedObject)
        {
            string localedString = null;
            if (localisedObject != null)
            {
                localedString = localisedObject.AvailableCultures.Contains(CultureInfo.CurrentUICulture) ? localisedObject[CultureInfo.CurrentUICulture] : localisedObject.Default;
            }

            return localedString;
        }

        #region IDirtyVierModel

        public bool DeepDirty { get { return Dirty; } }

        /// <summary>
        /// Stores the name only when the device, its Informations and its Name are all present; the
        /// model is marked clean in every case.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (_selectedCpuItem != null && _selectedCpuItem.Informations != null && _selectedCpuItem.Informations.Name != null)
            {
                UserDataHelper.StorePreferedPlcName(_selectedCpuItem.Informations.Name.ToString());
            }

            SetClean();
        }

        public void CleanCurrentViewModel()
        {
            // With an empty catalogue nothing is selected and the model is only marked clean.
            if (_catalogueCpuItems.Count > 0)
            {
                var isPreferedPlcFound = false;
                var preferedPlcName = UserDataHelper.RetrievePreferedPlcName();
                foreach (var device in _catalogueCpuItems)
                {
                    // Names are compared ordinally on their string form, so any difference in case
                    // counts as a mismatch; the first match wins.
                    if (String.Compare(device.Informations.Name.ToString(), preferedPlcName, StringComparison.Ordinal) == 0)
                    {
                        SelectedCpuItem = device;
                        isPreferedPlcFound = true;
                        break;
                    }
                }

                if(!isPreferedPlcFound)
                {
                    // No stored name matched, so the first catalogue device becomes the preference
                    // and is saved at once. SaveCurrentViewModel already marks the model clean,
                    // hence the early return.
                    SelectedCpuItem = _catalogueCpuItems[0];
                    SaveCurrentViewModel();
                    return;
                }
            }

            SetClean();
        }

        /// <summary>
        /// No field of this page can hold invalid input, so the model always reports itself valid.
        /// </summary>
        public bool IsValid { get { return true; } }
        #endregion
    }
}
