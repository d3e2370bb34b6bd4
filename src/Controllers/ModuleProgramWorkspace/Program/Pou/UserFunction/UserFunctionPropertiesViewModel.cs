/*
 * View model for editing a user function's description and password protection, built over a
 * UserFunctionPou. The constructor reads the pou into local fields, edits change only those
 * fields, and SaveCurrentViewModel writes the description and password back only when validation
 * passes. Password and confirmation are validated through IDataErrorInfo only while IsProtected is
 * set. The view model subscribes to the pou's PropertyChanged so outside edits refresh its fields,
 * and UnsubscribeEvent must be called to drop that subscription.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction
{
    public class UserFunctionPropertiesViewModel : DirtyViewModelBase, IDirtyViewModel,IDataErrorInfo , IReleaseEvent
    {
        #region Private members 

        private readonly UserFunctionPou _userFunctionPou;
        private bool _isProtected;
        private String _password;
        private String _confirmation;
        private String _description;

        #endregion

        #region Public members

        public bool IsProtected
        {
            get => _isProtected;
            set
            {
                if (_isProtected != value)
                {
                    _isProtected = value;

                    // Turning protection off clears the backing fields directly, bypassing the
                    // setters. The notifications below then refresh both fields and both error
                    // properties, whose results depend on _isProtected.
                    if (!_isProtected)
                    {
                        _password = string.Empty;
                        _confirmation = string.Empty;
                    }

                    OnPropertyChanged("IsProtected");
                    OnPropertyChanged("Password");
                    OnPropertyChanged("PasswordError");
                    OnPropertyChanged("Confirmation");
                    OnPropertyChanged("ConfirmationError");
                }
            }
        }

        public String Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                    OnPropertyChanged("PasswordError");

                    // Confirmation is valid only while it equals Password, so its error is raised
                    // again here; the Confirmation setter does the same for Password.
                    OnPropertyChanged("Confirmation");
                    OnPropertyChanged("ConfirmationError");
                }
            }
        }

        public String Confirmation
        {
            get => _confirmation;
            set
            {
                if (_confirmation != value)
                {
                    _confirmation = value;

                    OnPropertyChanged("Confirmation");
                    OnPropertyChanged("ConfirmationError");

                    OnPropertyChanged("Password");
                    OnPropertyChanged("PasswordError");
                }
            }
        }

        public String Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        #endregion

        #region Constructor
         
        public UserFunctionPropertiesViewModel(UserFunctionPou userFunctionPou)
        {
            // The pou is owned elsewhere; this view model only reads it, writes to it on save and
            // listens to it.
            _userFunctionPou = userFunctionPou;
            _userFunctionPou.PropertyChanged += UserFunctionPouOnPropertyChanged;

            _password = _userFunctionPou.Password;
            // The confirmation starts equal to the stored password, so loading a protected
            // function does not report a mismatch.
            _confirmation = _password;

            // Reloads every field from the pou through the setters, then SetClean so the view
            // model starts without pending changes.
            CleanCurrentViewModel();
        }

        #endregion

        #region Private methods

        private void UserFunctionPouOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from a sender that is not a UserFunctionPou are ignored.
            var userFunctionPouObject = sender as UserFunctionPou;
            if (userFunctionPouObject != null)
            {
                if (e.PropertyName == "Description")
                    Description = userFunctionPouObject.Description;
                else if (e.PropertyName == "Password")
                {
                    // Both fields get the same new value, so the confirmation check stays
                    // satisfied after an outside password change.
                    Password = userFunctionPouObject.Password;
                    Confirmation = userFunctionPouObject.Password;
                }

                // An outside change to the function's description or password resets the dirty
                // state, even when only one field was refreshed from it.
                if (e.PropertyName == "Description" || e.PropertyName == "Password")
                    SetClean();
            }
        }

        #endregion

        #region IDirtyViewModel Members

        /// <summary>
        /// There are no child view models, so the deep dirty state is simply this view model's own
        /// Dirty flag.
        /// </summary>
        public bool DeepDirty => Dirty;

        /// <summary>
        /// This method is called when save is requested
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // With a validation error nothing is written to the pou and the dirty state is kept,
            // so the user can correct the input and save again.
            if (IsValid)
            {
                _userFunctionPou.Description = _description;
                _userFunctionPou.Password = _password;

                SetClean();
            }
        }

        /// <summary>
        /// This method is called when clean is requested.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // Order matters: IsProtected is set before Password, so a setter that turns protection
            // off cannot blank the password assigned afterwards.
            Description = _userFunctionPou.Description;
            IsProtected = _userFunctionPou.IsProtected;
            Password = _userFunctionPou.Password;
            // Copies the password just loaded, so an unchanged stored password never fails the
            // confirmation check.
            Confirmation = Password;

            SetClean();
        }

        #endregion

        #region Error check

        /// <summary>
        /// Indicate if the current viewModel is valid
        /// </summary>
        public bool IsValid => string.IsNullOrEmpty(Error);

        /// <summary>
        /// Returns the error message for the given field.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Only the two password fields are validated; any other column, such as
                // Description, reports no error.
                switch (columnName)
                {
                    case "Password":
                        return PasswordError;
                    case "Confirmation":
                        return ConfirmationError;
                    default:
                        return string.Empty;
                }
            }
        }

        public String PasswordError
        {
            get
            {
                if (_isProtected)
                {
                    // While protected, an empty password or one not matching
                    // ProjectProtection.PasswordRegex yields the localized message, formatted with
                    // the fixed arguments 1 and 32.
                    if (string.IsNullOrEmpty(_password) ||
                        Regex.IsMatch(_password, ProjectProtection.PasswordRegex) != true)
                    {
                        return string.Format(CommonResources.LocalizationResources.dlgBadExpressionPassword,
                            1, 32);
                    }
                }

                return string.Empty;
            }
        }

        public String ConfirmationError
        {
            get
            {
                if (_isProtected)
                {
                    // The comparison is ordinal and so case-sensitive: "Abc" against "abc" is a
                    // mismatch.
                    if (String.IsNullOrEmpty(_confirmation) || string.Compare(_password, _confirmation, StringComparison.Ordinal) != 0)
                    {
                        return CommonResources.LocalizationResources.dlgBadConfirmationPassword;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Indicate the error message for all fields.
        /// </summary>
        public String Error => this["Password"] + this["Confirmation"];

        #endregion

        #region IReleaseEvent members

        public void UnsubscribeEvent()
        {
            // Call this when the view model is released; otherwise the pou keeps a reference to it
            // and keeps pushing changes into it.
            _userFunctionPou.PropertyChanged -= UserFunctionPouOnPropertyChanged;
        }

        #endregion
    }
}
