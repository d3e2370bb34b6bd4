/*
 * Holds an editable copy of a project's protection settings and validates it for data binding
 * through IDataErrorInfo. These settings are the active flag, the view permission, and a password
 * and an encryption password, each with a confirmation. The constructor and CleanCurrentViewModel
 * load the fields from the ProjectProtection model, setting Active before the password fields
 * because the reset methods read it. Each setter re-raises the field and error notifications so
 * bound views re-query validation, and IsValid gates SaveCurrentViewModel, which writes back to
 * the model and reloads. Model-side changes reload the matching field and mark the view model
 * clean, while application protection changes only refresh ShouldWarnUser.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using BusinessLocalizationResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties.ViewModels
{
    public class ProjectProtectionViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// The model being edited; its PropertyChanged events drive ModelPropertyChanged, and
        /// SaveCurrentViewModel writes into it.
        /// </summary>
        private readonly ProjectProtection _projectProtection;
        /// <summary>
        /// Read only for its Active flag, which feeds ShouldWarnUser.
        /// </summary>
        private readonly ApplicationProtection _applicationProtection;

        private bool _active;
        private string _encryptionPassword;
        private string _encryptionPasswordConfirmation;
        private string _password;
        private string _passwordConfirmation;
        /// <summary>
        /// Stays true when the constructor gets a null model, because nothing is loaded over it
        /// then.
        /// </summary>
        private bool _canView = true;
        #endregion

        #region Properties

        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    // Turning protection off while CanView is false first forces CanView back to
                    // true, so deactivating through this setter always leaves CanView true, which
                    // is the value SaveCurrentViewModel then writes.
                    if (!value &&
                        !(CanView))
                        CanView = true;
                    _active = value;
                    // Every error getter depends on _active, so all validation notifications are
                    // raised again before Active itself.
                    EvaluatePasswordErrors();
                    OnPropertyChanged("Active");
                    // ShouldWarnUser is derived from Active and has no setter of its own, so its
                    // notification is raised here.
                    OnPropertyChanged("ShouldWarnUser");
                }
            }
        }

        public string EncryptionPassword
        {
            get { return _encryptionPassword; }
            set
            {
                _encryptionPassword = value;
                // Each password setter re-raises all validation notifications because a
                // confirmation error depends on both fields of its pair, not only on the field
                // being set.
                EvaluatePasswordErrors();
                OnPropertyChanged("EncryptionPassword");
            }
        }

        public string EncryptionPasswordConfirmation
        {
            get { return _encryptionPasswordConfirmation; }
            set
            {
                _encryptionPasswordConfirmation = value;
                EvaluatePasswordErrors();
                OnPropertyChanged("EncryptionPasswordConfirmation");
            }
        }


        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                EvaluatePasswordErrors();
                OnPropertyChanged("Password");
            }
        }

        public string PasswordConfirmation
        {
            get { return _passwordConfirmation; }
            set
            {
                _passwordConfirmation = value;
                EvaluatePasswordErrors();
                OnPropertyChanged("PasswordConfirmation");
            }
        }

        public bool CanView
        {
            get { return _canView; }
            set
            {
                _canView = value;
                // No equality check here; DownloadOnlyError depends on this value, so validation
                // notifications are raised on every assignment.
                EvaluatePasswordErrors();
                OnPropertyChanged("CanView");
            }
        }

        public bool ShouldWarnUser
        {
            get
            {
                // Warn user if Download Security settings is active and Application Protection settings is not active
                return Active && !_applicationProtection.Active;
            }
        }


        public bool HasValidPassword
        {
            get
            {
                // True when inactive; while active the password must match
                // ProjectProtection.PasswordRegex.
                return !_active ||
                       (_active && System.Text.RegularExpressions.Regex.IsMatch(_password, ProjectProtection.PasswordRegex));
            }
        }

        public bool MatchPasswordAndConfirmation
        {
            // True when inactive, or when neither confirmation error getter reports a message, so
            // it inherits their accepted-pair rule instead of comparing the strings directly.
            get { return !_active || _active && string.IsNullOrEmpty(PasswordConfirmationError) && string.IsNullOrEmpty(EncryptionPasswordConfirmationError); }
        }

        public string EncryptionPasswordError
        {
            get
            {
                // Unlike the login password, the encryption password is required while active: an
                // empty value gets the same format error as one that fails PasswordRegex.
                if (_active && (string.IsNullOrEmpty(_encryptionPassword)
                                || (!System.Text.RegularExpressions.Regex.IsMatch(_encryptionPassword, ProjectProtection.PasswordRegex))))
                {
                    return string.Format(LocalizationResources.dlgBadExpressionPassword, 1, 32);
                }
                return string.Empty;
            }
        }

        public string EncryptionPasswordConfirmationError
        {
            get
            {
                if (_active)
                {
                    if (string.IsNullOrEmpty(_encryptionPasswordConfirmation)
                        || (!System.Text.RegularExpressions.Regex.IsMatch(_encryptionPasswordConfirmation, ProjectProtection.PasswordRegex)))
                    {
                        return string.Format(LocalizationResources.dlgBadExpressionPassword, 1, 32);
                    }
                    // Two different values are still accepted when they are exactly the pair the
                    // reset method loads from the model: Display of the stored value in the
                    // password field and Reverse of it in the confirmation. For example, right
                    // after loading a stored value S the fields hold Display(S) and Reverse(S),
                    // which need not be equal, and this check lets them pass; once the user edits
                    // either field, the two must match ordinally.
                    if (string.Compare(_encryptionPassword, _encryptionPasswordConfirmation, StringComparison.Ordinal) != 0)
                    {
                        var x = SStringHelper.Display(_projectProtection.EncryptionPassword);
                        var y = SStringHelper.Reverse(_projectProtection.EncryptionPassword);
                        if (string.Compare(_encryptionPassword, x, StringComparison.Ordinal) != 0 ||
                            string.Compare(_encryptionPasswordConfirmation, y, StringComparison.Ordinal) != 0)
                        {
                            return LocalizationResources.dlgBadConfirmationPassword;
                        }
                    }
                }
                return string.Empty;
            }
        }

        public string PasswordError
        {
            get
            {
                if (_active)
                {
                    // While active, leaving both login password fields empty is valid;
                    // SaveCurrentViewModel then stores null as the password.
                    if (string.IsNullOrEmpty(_password) && string.IsNullOrEmpty(_passwordConfirmation))
                    {
                        return string.Empty;
                    }
                    if (string.IsNullOrEmpty(_password)
                        || (!System.Text.RegularExpressions.Regex.IsMatch(_password, ProjectProtection.PasswordRegex)))
                    {
                        return string.Format(LocalizationResources.dlgBadExpressionPassword, 1, 32);
                    }
                }
                return string.Empty;
            }
        }

        public string PasswordConfirmationError
        {
            get
            {
                if (_active)
                {
                    if (string.IsNullOrEmpty(_password) && string.IsNullOrEmpty(_passwordConfirmation))
                    {
                        return string.Empty;
                    }
                    if (string.IsNullOrEmpty(_passwordConfirmation)
                        || (!System.Text.RegularExpressions.Regex.IsMatch(_passwordConfirmation, ProjectProtection.PasswordRegex)))
                    {
                        return string.Format(LocalizationResources.dlgBadExpressionPassword, 1, 32);
                    }
                    // Same accepted pair as for the encryption password, built from the stored
                    // Password instead.
                    if (string.Compare(_password, _passwordConfirmation, StringComparison.Ordinal) != 0)
                    {
                        var x = SStringHelper.Display(_projectProtection.Password);
                        var y = SStringHelper.Reverse(_projectProtection.Password);
                        if (string.Compare(_password, x, StringComparison.Ordinal) != 0 ||
                            string.Compare(_passwordConfirmation, y, StringComparison.Ordinal) != 0)
                        {
                            return LocalizationResources.dlgBadConfirmationPassword;
                        }
                    }
                }

                return string.Empty;
            }
        }

        public string DownloadOnlyError
        {
            get
            {
                // Active protection with CanView false is reported as an error, so IsValid blocks
                // saving that combination.
                if (_active && !_canView)
                {
                    return BusinessLocalizationResources.DownloadOnlyModeAnymoreAvailableMessage;
                }
                return string.Empty;
            }
        }
        #endregion

        #region ctor

        public ProjectProtectionViewModel(ProjectProtection projectProtection, ApplicationProtection applicationProtection)
        {
            // With a null projectProtection nothing is subscribed or loaded and both model fields
            // stay null; applicationProtection is used only inside this branch.
            if (projectProtection != null)
            {
                _projectProtection = projectProtection;
                _projectProtection.PropertyChanged += ModelPropertyChanged;

                _applicationProtection = applicationProtection;
                _applicationProtection.PropertyChanged += OnApplicationProtectionPropertyChanged;

                // Loads every field from the model and resets the dirty state before the view sees
                // the object.
                CleanCurrentViewModel();
            }
        }

        #endregion

        #region Private methods

        private void ResetPasswordFields()
        {
            // Reads Active, so callers must set Active from the model first; the stored password
            // is shown only when IsSet reports one, otherwise both fields are cleared.
            if (Active && SStringHelper.IsSet(_projectProtection.Password))
            {
                Password = SStringHelper.Display(_projectProtection.Password);
                PasswordConfirmation = SStringHelper.Reverse(_projectProtection.Password);
            }
            else
            {
                Password = string.Empty;
                PasswordConfirmation = string.Empty;
            }
        }

        private void ResetEncryptionPasswordFields()
        {
            // No IsSet check here, unlike ResetPasswordFields; when inactive both fields are
            // cleared.
            EncryptionPassword = Active ? SStringHelper.Display(_projectProtection.EncryptionPassword) : string.Empty;
            EncryptionPasswordConfirmation = Active ? SStringHelper.Reverse(_projectProtection.EncryptionPassword) : string.Empty;
        }

        /// <summary>
        /// Syncs only the field named by the event and then marks the view model clean even if
        /// other fields still hold unsaved edits; unrecognized property names only reset the dirty
        /// state.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active")
            {
                Active = _projectProtection.Active;
            }
            else if (e.PropertyName == "CanView")
            {
                CanView = _projectProtection.CanView;
            }
            else if (e.PropertyName == "Password")
            {
                ResetPasswordFields();
            }
            else if (e.PropertyName == "EncryptionPassword")
            {
                ResetEncryptionPasswordFields();
            }
            SetClean();
        }

        private void OnApplicationProtectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active")
            {
                OnCleanPropertyChanged("ShouldWarnUser");
            }
            // Application protection changes refresh the warning only and leave the edit state as it is.
        }
        #endregion

        #region Interface

        public bool DeepDirty // no children
        {
            get { return Dirty; }
        }

        public void SaveCurrentViewModel()
        {
            // Does nothing unless every per-field error is empty.
            if (IsValid)
            {
                // Active and CanView are written before either password.
                _projectProtection.Active = _active;
                _projectProtection.CanView = _canView;

                if (_active)
                {
                    // Update password
                    if (string.IsNullOrEmpty(_password))
                    {
                        // An empty password field removes the stored password.
                        _projectProtection.Password = null;
                    }
                    else if (string.Compare(_password, SStringHelper.Display(_projectProtection.Password)) != 0)
                    {
                        _projectProtection.Password = SStringHelper.Initialize(_password);
                    }
                    // Update Encryption password
                    if (string.Compare(_encryptionPassword, SStringHelper.Display(_projectProtection.EncryptionPassword)) != 0)
                    {
                        _projectProtection.EncryptionPassword = SStringHelper.Initialize(_encryptionPassword);
                    }
                }
                else
                {
                    // Inactive protection drops both stored passwords.
                    _projectProtection.Password = null;
                    _projectProtection.EncryptionPassword = null;
                }
                // Reloads the fields from the model so they show the saved values in their
                // displayed forms, then marks clean.
                CleanCurrentViewModel();

                // Unlock project if needed
                if (!_active)
                {
                    // Deactivating protection also clears the lock flag on the current project
                    // held by the shared context.
                    SoMachineBasicContext.Instance.CurrentProject.IsPasswordLocked = false;
                }
            }
        }

        /// <summary>
        /// Order matters: Active and CanView first, because both reset methods read Active.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            Active = _projectProtection.Active;
            CanView = _projectProtection.CanView;
            ResetPasswordFields();
            ResetEncryptionPasswordFields();
            
            // Resets the dirty state last, after the setters above have raised their
            // notifications.
            SetClean();
        }

        public bool IsValid
        {
            // True only when all five messages joined in Error are empty.
            get { return String.IsNullOrEmpty(Error); }
        }

        public string Error
        {
            get
            {
                // Joins the five per-field messages; the result is empty only when each one is.
                // Active itself is never validated.
                return this["Password"]+this["PasswordConfirmation"] + this["EncryptionPassword"] + this["EncryptionPasswordConfirmation"] + this["CanView"];
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Maps each validated property name to its error getter; any other name, including
                // Active, reports no error.
                switch (columnName)
                {
                    case "EncryptionPassword":
                        return EncryptionPasswordError;
                    case "EncryptionPasswordConfirmation":
                        return EncryptionPasswordConfirmationError;
                    case "Password":
                        return PasswordError;
                    case "PasswordConfirmation":
                        return PasswordConfirmationError;
                    case "CanView":
                        return DownloadOnlyError;
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Raises notifications for the editable fields and their error properties through
        /// OnCleanPropertyChanged, so bound views re-read both the values and the IDataErrorInfo
        /// messages after any related change.
        /// </summary>
        private void EvaluatePasswordErrors()
        {
            OnCleanPropertyChanged("EncryptionPassword");
            OnCleanPropertyChanged("EncryptionPasswordConfirmation");
            OnCleanPropertyChanged("EncryptionPasswordError");
            OnCleanPropertyChanged("EncryptionPasswordConfirmationError");
            OnCleanPropertyChanged("Password");
            OnCleanPropertyChanged("PasswordConfirmation");
            OnCleanPropertyChanged("PasswordError");
            OnCleanPropertyChanged("PasswordConfirmationError");
            OnCleanPropertyChanged("CanView");
            OnCleanPropertyChanged("DownloadOnlyError");
            OnCleanPropertyChanged("EncryptionPassword");
            OnCleanPropertyChanged("EncryptionPasswordConfirmation");
            OnCleanPropertyChanged("EncryptionPasswordError");
            OnCleanPropertyChanged("EncryptionPasswordConfirmationError");
            OnCleanPropertyChanged("Password");
            OnCleanPropertyChanged("PasswordConfirmation");
            OnCleanPropertyChanged("PasswordError");
            OnCleanPropertyChanged("PasswordConfirmationError");
            OnCleanPropertyChanged("CanView");
            OnCleanPropertyChanged("DownloadOnlyError");
        }
        #endregion
    }
}
