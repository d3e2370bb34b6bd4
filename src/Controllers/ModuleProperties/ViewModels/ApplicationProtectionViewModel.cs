/*
 * Edits the read and download protection settings of an ApplicationProtection entity through
 * working copies that a view binds to, and writes them back only on save. The constructor
 * subscribes to the entity and the current project and loads the copies through
 * CleanCurrentViewModel, and later entity changes are copied in by ModelPropertyChanged. Each
 * password pair is checked by PasswordErrorCheck and reported through the IDataErrorInfo indexer
 * and Error, and IsValid gates SaveCurrentViewModel. Saving stores changed passwords as new
 * SecureString values, then reloads the working copies from the entity so the view model ends
 * clean.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using ApplicationProtection = JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties.ApplicationProtection;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using CommonUtility = JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using Supports = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties.ViewModels
{
    public class ApplicationProtectionViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Entity being edited; every load, every password check and every save reads it, and it is
        /// assigned only when the constructor receives a non-null argument.
        /// </summary>
        private readonly ApplicationProtection _applicationProtection;

        /// <summary>
        /// _readHasBeenSet and _writeHasBeenSet record whether a read and a download protection
        /// choice was made; the indexer reports a mandatory-choice message while either is false.
        /// </summary>
        private Boolean _readHasBeenSet;
        private bool _active;
        /// <summary>
        /// Working copies of the password text, holding either what the user typed or what
        /// ResetPasswordFields loaded from the entity; save compares them with the stored value.
        /// </summary>
        private String _password;
        private String _passwordConfirmation;
        private bool _writeHasBeenSet;
        private bool _downloadActive;
        private String _downloadPassword;
        private String _downloadPasswordConfirmation;

        #endregion Fields

        #region Properties

        /// <summary>
        /// True only once both choices have been made; the setters of both flags also raise a
        /// change for this property.
        /// </summary>
        public Boolean HasBeenSet
        {
            get
            {
                return (ReadHasBeenSet && WriteHasBeenSet);
            }
        }

        public Boolean ReadHasBeenSet
        {
            get
            {
                return _readHasBeenSet;
            }
            set
            {
                _readHasBeenSet = value;
                OnPropertyChanged("ReadHasBeenSet");
                OnPropertyChanged("HasBeenSet");
            }
        }

        /// <summary>
        /// Both protections on; Active and DownloadActive raise its change notification whenever
        /// they flip.
        /// </summary>
        public Boolean IsWellProtected
        {
            get { return Active && DownloadActive; }
        }

        public Boolean Active
        {
            get
            {
                return _active;
            }
            set
            {
                // Only a real change counts, so re-assigning the same value from the entity leaves
                // ReadHasBeenSet alone; a change marks the read choice as made and re-raises the
                // password errors, which are empty while protection is off.
                if (_active != value)
                {
                    _active = value;
                    ReadHasBeenSet = true;
                    EvaluatePasswordErrors();
                    OnPropertyChanged("Active");
                    OnPropertyChanged("IsWellProtected");
                }
            }
        }

        public String Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                EvaluatePasswordErrors();
                OnPropertyChanged("Password");
            }
        }

        public String PasswordConfirmation
        {
            get
            {
                return _passwordConfirmation;
            }
            set
            {
                _passwordConfirmation = value;
                EvaluatePasswordErrors();
                OnPropertyChanged("PasswordConfirmation");
            }
        }

        /// <summary>
        /// An inactive protection always passes; when active, a null or empty password also passes
        /// because ValidPassword accepts it before trying the regex.
        /// </summary>
        public Boolean HasValidPassword
        {
            get
            {
                return !_active || (_active && ValidPassword(_password));
            }
        }

        /// <summary>
        /// Passes when inactive or when PasswordErrorCheck returns nothing; since that check also
        /// covers the regex, a badly formed password fails here too, not only a mismatch.
        /// </summary>
        public bool MatchPasswordAndConfirmation
        {
            get
            {
                return !_active || (_active && string.IsNullOrEmpty(PasswordConfirmationError));
            }
        }

        /// <summary>
        /// PasswordError and PasswordConfirmationError run the same check with the same arguments,
        /// so one message shows on both fields; both are empty while read protection is off.
        /// </summary>
        public string PasswordError
        {
            get
            {
                if (_active)
                {
                    return PasswordErrorCheck(_password, _passwordConfirmation, _applicationProtection.Password);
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
                    return PasswordErrorCheck(_password, _passwordConfirmation, _applicationProtection.Password);
                }
                return string.Empty;
            }
        }

        public Boolean WriteHasBeenSet
        {
            get
            {
                return _writeHasBeenSet;
            }
            set
            {
                _writeHasBeenSet = value;
                OnPropertyChanged("WriteHasBeenSet");
                OnPropertyChanged("HasBeenSet");
            }
        }

        public bool DownloadActive
        {
            get
            {
                return _downloadActive;
            }
            set
            {
                // Mirrors Active for download protection: only a change sets WriteHasBeenSet and
                // re-raises the download password errors.
                if (_downloadActive != value)
                {
                    _downloadActive = value;
                    WriteHasBeenSet = true;
                    EvaluateDownloadPasswordErrors();
                    OnPropertyChanged("DownloadActive");
                    OnPropertyChanged("IsWellProtected");
                }
            }
        }

        public string DownloadPassword
        {
            get
            {
                return _downloadPassword;
            }
            set
            {
                _downloadPassword = value;
                EvaluateDownloadPasswordErrors();
                OnPropertyChanged("DownloadPassword");
            }
        }

        public string DownloadPasswordConfirmation
        {
            get
            {
                return _downloadPasswordConfirmation;
            }
            set
            {
                _downloadPasswordConfirmation = value;
                EvaluateDownloadPasswordErrors();
                OnPropertyChanged("DownloadPasswordConfirmation");
            }
        }

        /// <summary>
        /// Same rules as HasValidPassword, applied to the download password.
        /// </summary>
        public Boolean HasValidDownloadPassword
        {
            get
            {
                return !_downloadActive || (_downloadActive && ValidPassword(_downloadPassword));
            }
        }

        public bool MatchDownloadPasswordAndConfirmation
        {
            get
            {
                return !_downloadActive || (_downloadActive && string.IsNullOrEmpty(DownloadPasswordConfirmationError));
            }
        }

        /// <summary>
        /// Same as PasswordError but checked against the entity's stored DownloadPassword.
        /// </summary>
        public string DownloadPasswordError
        {
            get
            {
                if (_downloadActive)
                {
                    return PasswordErrorCheck(_downloadPassword, _downloadPasswordConfirmation, _applicationProtection.DownloadPassword);
                }
                return string.Empty;
            }
        }

        public string DownloadPasswordConfirmationError
        {
            get
            {
                if (_downloadActive)
                {
                    return PasswordErrorCheck(_downloadPassword, _downloadPasswordConfirmation, _applicationProtection.DownloadPassword);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Null or empty is valid here; any other text must match
        /// ApplicationProtection.PasswordApplicationRegex.
        /// </summary>
        private bool ValidPassword(string password)
        {
            return (String.IsNullOrEmpty(password) || Regex.IsMatch(password, ApplicationProtection.PasswordApplicationRegex));
        }

        /// <summary>
        /// Returns an empty string or one localized message. Both fields empty means no password
        /// and is accepted. An empty password with a non-empty confirmation, or a password failing
        /// the regex, gives the bad-expression message. Otherwise a mismatch is reported only when
        /// the pair differs from what the stored value gives through Display and Reverse, which is
        /// exactly the pair ResetPasswordFields loads.
        /// </summary>
        private string PasswordErrorCheck(string password, string confirmation, SecureString entity)
        {
            if (String.IsNullOrEmpty(password) && String.IsNullOrEmpty(confirmation))
            {
                return string.Empty;
            }

            if (String.IsNullOrEmpty(password) || !Regex.IsMatch(password, ApplicationProtection.PasswordApplicationRegex))
            {
                // The message is formatted with the arguments 0 and 32.
                return string.Format(CommonResources.LocalizationResources.dlgBadExpressionPassword, 0, 32);
            }

            // Ordinal, so case counts: password "abc" with confirmation "abd" or "ABC" is a
            // mismatch, and the confirmation message follows unless "abc" equals entity.Display()
            // and the confirmation equals entity.Reverse().
            if (String.Compare(password, confirmation, StringComparison.Ordinal) != 0) // confirmation mismatch
            {
                // read password is empty or has been modified
                // or
                // write password is empty or has been modified
                if (String.Compare(password, ((SecureString)(entity)).Display(), StringComparison.Ordinal) != 0 ||
                    String.Compare(confirmation, ((SecureString)(entity)).Reverse(), StringComparison.Ordinal) != 0)
                {
                    return CommonResources.LocalizationResources.dlgBadConfirmationPassword;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Computed from the current project's management level each time it is read;
        /// CurrentProjectPropertyChanged re-raises it when that level changes.
        /// </summary>
        public bool SupportsDownloadProtection
        {
            get
            {
                return Supports.SupportsDownloadProtection(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel);
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// With a null argument nothing is subscribed and the fields keep their defaults; otherwise
        /// it listens to the entity and the current project, then loads the working copies and ends
        /// clean.
        /// </summary>
        public ApplicationProtectionViewModel(ApplicationProtection applicationProtection)
        {
            if (applicationProtection != null)
            {
                _applicationProtection = applicationProtection;

                _applicationProtection.PropertyChanged += ModelPropertyChanged;
                SoMachineBasicContext.Instance.CurrentProject.PropertyChanged += CurrentProjectPropertyChanged;
                CleanCurrentViewModel();
            }
        }

        #endregion Constructors

        #region Private Methods

        private void ResetPasswordFields()
        {
            // When read protection is on and a password is stored, both fields are filled from it
            // through Display and Reverse so PasswordErrorCheck treats the pair as unchanged;
            // otherwise both are cleared.
            if (Active && _applicationProtection.Password.IsSet())
            {
                Password = _applicationProtection.Password.Display();
                PasswordConfirmation = _applicationProtection.Password.Reverse();
            }
            else
            {
                Password = string.Empty;
                PasswordConfirmation = string.Empty;
            }
        }

        private void ResetDownloadPasswordFields()
        {
            // Same as ResetPasswordFields for the download pair, driven by DownloadActive.
            if (DownloadActive && _applicationProtection.DownloadPassword.IsSet())
            {
                DownloadPassword = _applicationProtection.DownloadPassword.Display();
                DownloadPasswordConfirmation = _applicationProtection.DownloadPassword.Reverse();
            }
            else
            {
                DownloadPassword = string.Empty;
                DownloadPasswordConfirmation = string.Empty;
            }
        }

        /// <summary>
        /// Copies only the changed entity property into its working copy, then calls SetClean for
        /// every property name, listed here or not, so updates coming from the entity count as the
        /// clean state.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active")
            {
                Active = _applicationProtection.Active;
            }
            else if (e.PropertyName == "Password")
            {
                ResetPasswordFields();
            }
            else if (e.PropertyName == "DownloadActive")
            {
                DownloadActive = _applicationProtection.DownloadActive;
            }
            else if (e.PropertyName == "DownloadPassword")
            {
                ResetDownloadPasswordFields();
            }
            else if (e.PropertyName == "ReadHasBeenSet")
            {
                ReadHasBeenSet = _applicationProtection.ReadHasBeenSet;
            }
            else if (e.PropertyName == "WriteHasBeenSet")
            {
                WriteHasBeenSet = _applicationProtection.WriteHasBeenSet;
            }

            SetClean();
        }

        /// <summary>
        /// Only ManagementLevel matters because SupportsDownloadProtection is computed from it; the
        /// notification is raised as a clean one.
        /// </summary>
        private void CurrentProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ManagementLevel")
            {
                OnCleanPropertyChanged("SupportsDownloadProtection");
            }
        }

        /// <summary>
        /// No nested view models, so deep dirtiness is this view model's Dirty flag.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Does nothing unless IsValid. Each protection flag is written before its password:
        /// inactive or empty text sets the stored password to null, text equal to the stored
        /// Display value leaves it untouched, and any other text replaces it. CleanCurrentViewModel
        /// then reloads everything from the entity.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _applicationProtection.Active = _active;
                if (_active)
                {
                    if (String.IsNullOrEmpty(_password))
                    {
                        _applicationProtection.Password = null;
                    }
                    else if (String.Compare(_password, _applicationProtection.Password.Display()) != 0)
                    {
                        // The read password goes through EncryptSha256Salted only when the
                        // project's management level supports the California rules; otherwise the
                        // typed text is stored as given.
                        string pass = Supports.SupportsCaliforniaRules(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel) ? 
                            JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography.EncryptionHelper.EncryptSha256Salted(_password) : 
                            _password;
                        _applicationProtection.Password = pass.Initialize();
                    }
                }
                else
                {
                    _applicationProtection.Password = null;
                }

                _applicationProtection.DownloadActive = _downloadActive;
                if (_downloadActive)
                {
                    if (String.IsNullOrEmpty(_downloadPassword))
                    {
                        _applicationProtection.DownloadPassword = null;
                    }
                    else if (String.Compare(_downloadPassword, _applicationProtection.DownloadPassword.Display()) != 0)
                    {
                        // The download password goes through EncryptSha256Salted whatever the
                        // management level.
                        _applicationProtection.DownloadPassword = JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography.EncryptionHelper.EncryptSha256Salted(_downloadPassword).Initialize();
                    }
                }
                else
                {
                    _applicationProtection.DownloadPassword = null;
                }
                // The choice flags are copied last; the reload below reads them back from the
                // entity.
                _applicationProtection.ReadHasBeenSet = ReadHasBeenSet;
                _applicationProtection.WriteHasBeenSet = WriteHasBeenSet;

                CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Order matters: Active and DownloadActive are set before the password resets, which read
        /// them to decide between loading and clearing, and the HasBeenSet flags come after,
        /// overwriting the true that the Active setters assign on a change. SetClean comes last so
        /// the reload leaves no pending edit.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            Active = _applicationProtection.Active;
            DownloadActive = _applicationProtection.DownloadActive;
            ResetPasswordFields();
            ResetDownloadPasswordFields();
            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            ReadHasBeenSet = _applicationProtection.ReadHasBeenSet;
            WriteHasBeenSet = _applicationProtection.WriteHasBeenSet;
            // ReSharper restore DoNotCallOverridableMethodsInConstructor
            SetClean();
        }

        #endregion

        #region Validation
        /// <summary>
        /// Valid only when all six indexer checks return empty text.
        /// </summary>
        public bool IsValid
        {
            get { return String.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Concatenates every field message; for example with read protection on, both read fields
        /// empty and ReadHasBeenSet false, only the read mandatory-choice message remains and
        /// IsValid is false.
        /// </summary>
        public string Error
        {
            get
            {
                return this["Password"] + this["PasswordConfirmation"] +
                       this["DownloadPassword"] + this["DownloadPasswordConfirmation"] +
                       this["ReadHasBeenSet"] + this["WriteHasBeenSet"];
            }
        }

        /// <summary>
        /// IDataErrorInfo lookup used by the bindings and by Error; any other name yields an empty
        /// string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Password":
                        return PasswordError;
                    case "PasswordConfirmation":
                        return PasswordConfirmationError;
                    case "DownloadPassword":
                        return DownloadPasswordError;
                    case "DownloadPasswordConfirmation":
                        return DownloadPasswordConfirmationError;
                    case "ReadHasBeenSet":
                        return !ReadHasBeenSet ? CommonResources.LocalizationResources.ApplicationReadProtectionChoiceMandatory : string.Empty;
                    case "WriteHasBeenSet":
                        return !WriteHasBeenSet ? CommonResources.LocalizationResources.ApplicationWriteProtectionChoiceMandatory : string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Raises changes for both password fields and both error properties so bindings re-query
        /// the indexer; the group of four is raised twice in a row.
        /// </summary>
        private void EvaluatePasswordErrors()
        {
            OnCleanPropertyChanged("Password");
            OnCleanPropertyChanged("PasswordConfirmation");
            OnCleanPropertyChanged("PasswordError");
            OnCleanPropertyChanged("PasswordConfirmationError");

            OnCleanPropertyChanged("Password");
            OnCleanPropertyChanged("PasswordConfirmation");
            OnCleanPropertyChanged("PasswordError");
            OnCleanPropertyChanged("PasswordConfirmationError");
        }

        /// <summary>
        /// Same notifications for the download fields and their errors.
        /// </summary>
        private void EvaluateDownloadPasswordErrors()
        {
            OnCleanPropertyChanged("DownloadPassword");
            OnCleanPropertyChanged("DownloadPasswordConfirmation");
            OnCleanPropertyChanged("DownloadPasswordError");
            OnCleanPropertyChanged("DownloadPasswordConfirmationError");

            OnCleanPropertyChanged("DownloadPassword");
            OnCleanPropertyChanged("DownloadPasswordConfirmation");
            OnCleanPropertyChanged("DownloadPasswordError");
            OnCleanPropertyChanged("DownloadPasswordConfirmationError");
        }
        #endregion
    }
}
