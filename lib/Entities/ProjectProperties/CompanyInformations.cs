using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// The company the project is made for or by.
    /// </summary>
    [Serializable]
    public class CompanyInformations : BaseEntity
    {
        private string _name;
        private string _phoneNumber;
        private string _street;
        private string _city;
        private string _zipCode;
        private string _state;
        private string _country;
        private string _webSite;
        private string _logo;

        /// <summary>
        /// Gets or sets the company name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (!Equals(_name, value))
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (!Equals(_phoneNumber, value))
                {
                    _phoneNumber = value;
                    RaisePropertyChanged("PhoneNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the street.
        /// </summary>
        public string Street
        {
            get { return _street; }
            set
            {
                if (!Equals(_street, value))
                {
                    _street = value;
                    RaisePropertyChanged("Street");
                }
            }
        }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        public string City
        {
            get { return _city; }
            set
            {
                if (!Equals(_city, value))
                {
                    _city = value;
                    RaisePropertyChanged("City");
                }
            }
        }

        /// <summary>
        /// Gets or sets the postal code.
        /// </summary>
        public string ZipCode
        {
            get { return _zipCode; }
            set
            {
                if (!Equals(_zipCode, value))
                {
                    _zipCode = value;
                    RaisePropertyChanged("ZipCode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public string State
        {
            get { return _state; }
            set
            {
                if (!Equals(_state, value))
                {
                    _state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        public string Country
        {
            get { return _country; }
            set
            {
                if (!Equals(_country, value))
                {
                    _country = value;
                    RaisePropertyChanged("Country");
                }
            }
        }

        /// <summary>
        /// Gets or sets the web site.
        /// </summary>
        public string WebSite
        {
            get { return _webSite; }
            set
            {
                if (!Equals(_webSite, value))
                {
                    _webSite = value;
                    RaisePropertyChanged("WebSite");
                }
            }
        }

        /// <summary>
        /// Gets or sets the logo (path or encoded image).
        /// </summary>
        public string Logo
        {
            get { return _logo; }
            set
            {
                if (!Equals(_logo, value))
                {
                    _logo = value;
                    RaisePropertyChanged("Logo");
                }
            }
        }

        /// <summary>
        /// Takes the company information of another project, logo included.
        /// </summary>
        public void Load(CompanyInformations source)
        {
            if (source == null)
            {
                return;
            }

            Name = source.Name;
            PhoneNumber = source.PhoneNumber;
            Street = source.Street;
            City = source.City;
            ZipCode = source.ZipCode;
            State = source.State;
            Country = source.Country;
            WebSite = source.WebSite;
            Logo = source.Logo;
        }

        /// <summary>
        /// Takes the company information of another project, except its logo.
        /// </summary>
        public void LoadWithoutImage(CompanyInformations source)
        {
            if (source == null)
            {
                return;
            }

            Name = source.Name;
            PhoneNumber = source.PhoneNumber;
            Street = source.Street;
            City = source.City;
            ZipCode = source.ZipCode;
            State = source.State;
            Country = source.Country;
            WebSite = source.WebSite;
        }
    }
}
