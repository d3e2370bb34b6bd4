/*
 * Holds an editable copy of ten contact fields of a UserInformations model. The constructor and
 * CleanCurrentViewModel copy every field in through the property setters and then mark the view
 * model clean. SaveCurrentViewModel writes every field back and marks clean again. A change event
 * from the model copies just the field it names and also marks clean. IsValid is constantly true,
 * so saving is never blocked.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties.ViewModels
{
    public class UserInformationsViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        #region Fields
        /// <summary>
        /// The model edited here; its PropertyChanged events feed ModelPropertyChanged, and
        /// SaveCurrentViewModel writes into it.
        /// </summary>
        private readonly UserInformations _userInformations;

        private string _lastName;
        private string _firstName;
        private string _phoneNumber;
        private string _cellNumber;
        private string _email;
        private string _street;
        private string _city;
        private string _zipCode;
        private string _state;
        private string _country;
        #endregion

        #region Properties

        public string LastName
        {
            get { return _lastName; }
            // Setters have no equality check, so assigning the same value still raises
            // OnPropertyChanged; every field below follows this pattern.
            set {
                    _lastName = value;
                    OnPropertyChanged("LastName");
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
            }
        }

        public string PhoneNumber
        {
            get {
                    return _phoneNumber;
            }
            set {
                    _phoneNumber = value;
                    OnPropertyChanged("PhoneNumber");
            }
        }

        public string CellNumber
        {
            get { return _cellNumber; }
            set { 
                    _cellNumber = value;
                    OnPropertyChanged("CellNumber");
            }
        }

        public string Email
        {
            get { return _email; }
            set {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Street
        {
            get { return _street; }
            set {
                    _street = value;
                    OnPropertyChanged("Street");
            }
        }

        public string City
        {
            get { return _city; }
            set {
                    _city = value;
                    OnPropertyChanged("City");
            }
        }

        public string ZipCode
        {
            get { return _zipCode;}
            set
            {
                _zipCode = value;
                OnPropertyChanged("ZipCode");
            }
        }

        public string State
        {
            get { return _state;}
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        public string Country
        {
            get { return _country;}
            set
            {
                _country = value;
                OnPropertyChanged("Country");
            }
        }

        #endregion

        #region Constructor

        public UserInformationsViewModel(UserInformations userInformations)
        {
            // A null model leaves the view model unsubscribed and every field null.
            if (userInformations != null)
            {
                _userInformations = userInformations;
                _userInformations.PropertyChanged += ModelPropertyChanged;
                CleanCurrentViewModel();
            }
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Copies only the field named by the event, then marks clean even if other fields still
        /// hold unsaved edits; unrecognized names only reset the dirty state.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FirstName")
            {
                FirstName = _userInformations.FirstName;
            }
            else if (e.PropertyName == "LastName")
            {
                LastName = _userInformations.LastName;
            }
            else if (e.PropertyName == "PhoneNumber")
            {
                PhoneNumber = _userInformations.PhoneNumber;
            }
            else if (e.PropertyName == "CellNumber")
            {
                CellNumber = _userInformations.CellNumber;
            }
            else if (e.PropertyName == "Email")
            {
                Email = _userInformations.Email;
            }
            else if (e.PropertyName == "Street")
            {
                Street = _userInformations.Street;
            }
            else if (e.PropertyName == "City")
            {
                City = _userInformations.City;
            }
            else if (e.PropertyName == "ZipCode")
            {
                ZipCode = _userInformations.ZipCode;
            }
            else if (e.PropertyName == "State")
            {
                State = _userInformations.State;
            }
            else if (e.PropertyName == "Country")
            {
                Country = _userInformations.Country;
            }
            SetClean();
        } 
        #endregion

        #region Interface

        public bool DeepDirty // no children
        {
            get { return Dirty; }
        }

        public void SaveCurrentViewModel()
        {
            // IsValid is always true here, so all ten fields are always written back, null or
            // empty ones included.
            if (IsValid)
            {
                _userInformations.FirstName = _firstName;
                _userInformations.LastName = _lastName;
                _userInformations.PhoneNumber = _phoneNumber;
                _userInformations.CellNumber = _cellNumber;
                _userInformations.Email = _email;
                _userInformations.Street = _street;
                _userInformations.City = _city;
                _userInformations.ZipCode = _zipCode;
                _userInformations.State = _state;
                _userInformations.Country = _country;
                // Marks clean without reloading the fields from the model.
                SetClean();
            }
        }

        /// <summary>
        /// Loading goes through the setters so each field raises its change notification; SetClean
        /// at the end then resets whatever dirty state those assignments left.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // Load Values
            FirstName = _userInformations.FirstName;
            LastName = _userInformations.LastName;
            PhoneNumber = _userInformations.PhoneNumber;
            CellNumber = _userInformations.CellNumber;
            Email = _userInformations.Email;
            Street = _userInformations.Street;
            City = _userInformations.City;
            ZipCode = _userInformations.ZipCode;
            State = _userInformations.State;
            Country = _userInformations.Country;

            SetClean();
        }

        public bool IsValid
        {
            // There are no validation rules: any combination of values, including empty or null
            // ones, counts as valid.
            get { return true; }
        }

        #endregion
    }
}
