/*
 * Holds editable copies of the nine company-information fields of a CompanyInformations entity for
 * a view to bind to. The constructor subscribes to the entity and loads every field, entity
 * changes are copied in one field at a time by ModelPropertyChanged, and SaveCurrentViewModel
 * writes all nine back. No field has a rule, so IsValid is always true and a save always copies.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties.ViewModels
{
    public class CompanyInformationsViewModel : DirtyViewModelBase,IDirtyViewModel
    {
        /// <summary>
        /// Entity being edited; assigned only when the constructor gets a non-null argument, and
        /// read by every load and save.
        /// </summary>
        private readonly CompanyInformations _companyInformations;

        #region Properties
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            // Like every setter here, it stores the value without validation and raises a change
            // even when the value is the same.
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _phoneNumber;
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        private string _street;
        public string Street
        {
            get
            {
                return _street;
            }
            set
            {
                _street = value;
                OnPropertyChanged("Street");
            }
        }

        private string _city;
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }

        private string _zipCode;
        public string ZipCode
        {
            get
            {
                return _zipCode;
            }
            set
            {
                _zipCode = value;
                OnPropertyChanged("ZipCode");
            }
        }

        private string _state;
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        private string _country;
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
                OnPropertyChanged("Country");
            }
        }

        private string _webSite;
        public string WebSite
        {
            get
            {
                return _webSite;
            }
            set
            {
                _webSite = value;
                OnPropertyChanged("WebSite");
            }
        }

        private string _logo;
        public string Logo
        {
            get
            {
                return _logo;
            }
            set
            {
                _logo = value;
                OnPropertyChanged("Logo");
            }
        }  
        #endregion Properties

        #region Constructors

        /// <summary>
        /// With a null argument nothing is subscribed and every field stays null; otherwise the
        /// handler is attached before the first load, and the load ends in SetClean.
        /// </summary>
        public CompanyInformationsViewModel(CompanyInformations companyInformations)
        {
            if (companyInformations != null)
            {
                _companyInformations = companyInformations;

                _companyInformations.PropertyChanged += ModelPropertyChanged;
                CleanCurrentViewModel();
            }
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Copies only the changed entity property into its field, then calls SetClean for every
        /// property name, including ones not listed, so changes coming from the entity count as the
        /// clean state.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                Name = _companyInformations.Name;
            }
            else if (e.PropertyName == "PhoneNumber")
            {
                PhoneNumber = _companyInformations.PhoneNumber;
            }
            else if (e.PropertyName == "Street")
            {
                Street = _companyInformations.Street;
            }
            else if (e.PropertyName == "City")
            {
                City = _companyInformations.City;
            }
            else if (e.PropertyName == "ZipCode")
            {
                ZipCode = _companyInformations.ZipCode;
            }
            else if (e.PropertyName == "State")
            {
                State = _companyInformations.State;
            }
            else if (e.PropertyName == "Country")
            {
                Country = _companyInformations.Country;
            }
            else if (e.PropertyName == "WebSite")
            {
                WebSite = _companyInformations.WebSite;
            }
            else if (e.PropertyName == "Logo")
            {
                Logo = _companyInformations.Logo;
            }

            SetClean();
        }       

        #endregion Private Methods

        /// <summary>
        /// No nested view models, so this is just Dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }

        #region Public Methods

        /// <summary>
        /// Writes all nine fields to the entity in one pass, since the IsValid guard always passes;
        /// it ends with SetClean rather than reloading from the entity.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _companyInformations.Name = _name;
                _companyInformations.PhoneNumber = _phoneNumber;
                _companyInformations.Street = _street;
                _companyInformations.City = _city;
                _companyInformations.ZipCode = _zipCode;
                _companyInformations.State = _state;
                _companyInformations.Country = _country;
                _companyInformations.WebSite = _webSite;
                _companyInformations.Logo = _logo;
                SetClean();
            }
        }

        /// <summary>
        /// Reloads every field from the entity, discarding unsaved edits, then marks the view model
        /// clean; the constructor uses it for the first load.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            Name = _companyInformations.Name;
            PhoneNumber = _companyInformations.PhoneNumber;
            Street = _companyInformations.Street;
            City = _companyInformations.City;
            ZipCode = _companyInformations.ZipCode;
            State = _companyInformations.State;
            Country = _companyInformations.Country;
            WebSite = _companyInformations.WebSite;
            Logo = _companyInformations.Logo;
            SetClean();
        }

        /// <summary>
        /// Constant because no field carries a rule.
        /// </summary>
        public bool IsValid //NOSONAR - YOU CAN'T MAKE A METHOD FROM A PROPERTY. Besides, this is an interface method.
        {
            get { return true; }
        }

        #endregion
    }
}
