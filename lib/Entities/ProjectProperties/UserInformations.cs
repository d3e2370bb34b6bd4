/*
 * Holds the author's contact details as ten string fields. Each setter uses the same
 * compare-then-notify pattern, so listeners of the base entity hear of a field only when its value
 * really changes. Load copies another instance field by field through those setters, so a merge
 * raises one PropertyChanged event for each field that differs and none for those that match.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// The author of the project.
    /// </summary>
    [Serializable]
    public class UserInformations : BaseEntity
    {
        /// <summary>
        /// All fields start null and none is validated or trimmed, so the email, phone and postal
        /// code fields accept any text, including empty strings.
        /// </summary>
        private string _firstName;
        private string _lastName;
        private string _phoneNumber;
        private string _cellNumber;
        private string _email;
        private string _street;
        private string _city;
        private string _zipCode;
        private string _state;
        private string _country;

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                // The static object.Equals compares strings by value and accepts nulls: setting
                // "Ana" over "Ana" or null over null raises nothing, while null over "" counts as
                // a change and raises the event.
                if (!Equals(_firstName, value))
                {
                    _firstName = value;
                    // The literal must match the property name exactly; if the property is renamed
                    // without this string, bindings and other listeners will not see the change.
                    RaisePropertyChanged("FirstName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (!Equals(_lastName, value))
                {
                    _lastName = value;
                    RaisePropertyChanged("LastName");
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
        /// Gets or sets the mobile number.
        /// </summary>
        public string CellNumber
        {
            get { return _cellNumber; }
            set
            {
                if (!Equals(_cellNumber, value))
                {
                    _cellNumber = value;
                    RaisePropertyChanged("CellNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the e-mail address.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (!Equals(_email, value))
                {
                    _email = value;
                    RaisePropertyChanged("Email");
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
        /// Takes the user information of another project.
        /// </summary>
        public void Load(UserInformations source)
        {
            // A null source is ignored, with no exception: every field keeps its value and no
            // event is raised.
            if (source == null)
            {
                return;
            }

            // The assignments go through the properties rather than the fields, so each differing
            // field raises its own PropertyChanged. For example, if the source differs only in
            // City, this sequence raises a single event named "City".
            FirstName = source.FirstName;
            LastName = source.LastName;
            PhoneNumber = source.PhoneNumber;
            CellNumber = source.CellNumber;
            Email = source.Email;
            Street = source.Street;
            City = source.City;
            ZipCode = source.ZipCode;
            State = source.State;
            // Load copies every field, unlike the company and project information types, which
            // also offer a variant that leaves their image field alone. Sharing the source's
            // string references is harmless because strings are immutable, so later changes to the
            // source do not reach this instance.
            Country = source.Country;
        }
    }
}
