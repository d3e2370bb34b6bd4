/*
 * Wraps one user-label language entity for editing. The constructor copies the entity's code, name
 * and flags into local fields and registers the instance with DisplayValidatorManager. The setters
 * change only those fields and raise change notifications. Save writes the fields back to the
 * entity, and Clean reloads name and activation from it. Validation is computed on demand by
 * Validate and ValidateParameter, which serve the IDataErrorInfo indexer, IsValid and
 * UpdateMessages; UpdateMessages rebuilds the Messages list and notifies the validator manager
 * only when that list actually differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    /// <summary>
    /// Acts both as an IDataErrorInfo source for bindings and as an IDisplayValidator whose
    /// Messages list the validator manager reads; Error, Page and Parent return null.
    /// </summary>
    public class UserLabelLanguageViewModel : BaseEntityConfigurationViewModelBase, IDisplayValidator, System.ComponentModel.IDataErrorInfo
    {
        #region Fields

        private string _name = null;
        private UserLabelLanguageCode _code = UserLabelLanguageCode.Unknown;
        private bool _isActivated = false;
        private bool _isResolvedLanguage = false;
        private bool _isReferenceLanguage = false;
        /// <summary>
        /// Holds the current validation messages. UpdateMessages clears and refills this list, so a
        /// message added through AddInformation, AddWarning or AddError lasts only until the next
        /// rebuild.
        /// </summary>
        private List<DisplayMessage> _messages = new List<DisplayMessage>();

        #endregion

        #region Constants

        /// <summary>
        /// Upper bound checked in ValidateParameter: a name of 10 characters passes and one of 11
        /// fails.
        /// </summary>
        public const int LanguageNameMaxLength = 10;

        #endregion

        #region Constructor

        public UserLabelLanguageViewModel(UserLabelLanguage languageEntityObject)
            : base(languageEntityObject)
        {
            // The fields are read from the entity once, here. After construction, entity changes
            // reach them through UpdateWithEntityPropertyName or the property setters.
            _code = languageEntityObject.Code;
            _name = languageEntityObject.Name;
            _isActivated = languageEntityObject.IsActivated;
            _isReferenceLanguage = languageEntityObject.IsReferenceLanguage;
            _isResolvedLanguage = languageEntityObject.IsResolvedLanguage;

            // We must add the visitor
            DisplayValidatorManager.Instance.AddValidator(this, true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Save and Clean dereference this cast, so they require the wrapped entity to be a
        /// UserLabelLanguage; for any other type it yields null.
        /// </summary>
        private UserLabelLanguage LanguageEntityObject
        {
            get
            {
                return _entityObject as UserLabelLanguage;
            }
        }

        public UserLabelLanguageCode Code
        {
            get
            {
                return _code;
            }
        }

        public string VisibleCode
        {
            get
            {
                return StringEnum.GetStringValue(Code);
            }
        }

        public string FullName
        {
            get
            {
                return String.Format("{0} ({1})", Name, VisibleCode);
            }
        }

        /// <summary>
        /// The sort key is the enum's numeric value, so ordering follows the values assigned in
        /// UserLabelLanguageCode, not the names.
        /// </summary>
        public int VisiblePosition
        {
            get
            {
                return (int)Code;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Assigning an equal value returns here, so it triggers no validation and no
                // notifications.
                if (_name == value)
                {
                    return;
                }

                _name = value;

                // Validation runs before the notifications, so Messages is already current when
                // listeners react. FullName is raised as well because it is built from Name.
                UpdateMessages();

                // Update the UI
                OnPropertyChanged(NamePropertyName);
                OnPropertyChanged(FullNamePropertyName);
            }
        }

        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
            set
            {
                if (_isActivated == value)
                {
                    return;
                }

                _isActivated = value;

                // Update the UI
                OnPropertyChanged(IsActivatedPropertyName);
            }
        }

        public bool IsReferenceLanguage
        {
            get
            {
                return _isReferenceLanguage;
            }
            set
            {
                if (_isReferenceLanguage == value)
                {
                    return;
                }

                _isReferenceLanguage = value;

                // Update the UI
                OnPropertyChanged(IsReferenceLanguagePropertyName);
            }
        }

        public bool IsResolvedLanguage
        {
            get
            {
                return _isResolvedLanguage;
            }
            set
            {
                if (_isResolvedLanguage == value)
                {
                    return;
                }

                _isResolvedLanguage = value;

                // Update the UI
                OnPropertyChanged(IsResolvedLanguagePropertyName);
            }
        }

        /// <summary>
        /// Rebuilds Messages from scratch: it copies the list, clears it, adds one Error per
        /// failing property, then calls UpdateValidator only if AreEquals finds the new list
        /// different from the copy. For example, renaming from one valid name to another leaves
        /// both lists empty, so the manager is not called.
        /// </summary>
        public void UpdateMessages()
        {
            // The copy is required because _messages is cleared in place next; keeping a reference
            // instead would compare the list with itself.
            List<DisplayMessage> messagesBeforeUpdate = new List<DisplayMessage>(_messages);

            _messages.Clear();

            // Update the list of messages
            Dictionary<string, string> errors = Validate();
            errors.Values.ToList().ForEach(item =>
            {
                AddError(item);
            });

            // Update the visitor when its messages changed
            if (!DisplayValidatorManager.AreEquals(_messages, messagesBeforeUpdate))
            {
                DisplayValidatorManager.Instance.UpdateValidator(this, true);
            }
        }

        #endregion

        #region Methods

        private void AddMessage(DeviceMessageLevel messageLevel, string message)
        {
            // Both leading constructor arguments are null; the owner type set next tags the
            // message as a user-label language message.
            DisplayMessage displayMessage = new DisplayMessage(null, null, message, messageLevel);
            displayMessage.OwnerType = ApplicationOwnerType.UserLabelsLanguages;

            _messages.Add(displayMessage);
        }

        /// <summary>
        /// Pushes all four local values into the entity, then marks the view model clean.
        /// </summary>
        public override void Save()
        {
            LanguageEntityObject.Name = _name;
            LanguageEntityObject.IsActivated = _isActivated;
            LanguageEntityObject.IsReferenceLanguage = _isReferenceLanguage;
            LanguageEntityObject.IsResolvedLanguage = _isResolvedLanguage;

            // Clean current data
            SetClean();
        }

        /// <summary>
        /// Reloads through the property setters rather than the fields, so change notifications
        /// and, for Name, the message rebuild happen just as for a user edit.
        /// </summary>
        public override void Clean()
        {
            Name = LanguageEntityObject.Name;
            IsActivated = LanguageEntityObject.IsActivated;

            // Clean current data
            SetClean();
        }

        /// <summary>
        /// Runs validation again on every read and leaves Messages untouched.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Is there at least one error message
                Dictionary<string, string> errors = Validate();
                return !errors.Any();
            }
        }

        /// <summary>
        /// Collects errors keyed by property name. Only Name is checked, so the result holds zero
        /// or one entry.
        /// </summary>
        private Dictionary<string, string> Validate()
        {
            Dictionary<string, string> errors = new Dictionary<string, string>();
            List<string> neededPropertyName = new List<string>();

            neededPropertyName.Add(NamePropertyName);

            // Check error for each needed property
            foreach (var propertyName in neededPropertyName)
            {
                string error = ValidateParameter(propertyName);
                if (!String.IsNullOrEmpty(error))
                {
                    errors.Add(propertyName, error);
                }
            }

            return errors;
        }

        private string ValidateParameter(string propertyName)
        {
            switch (propertyName)
            {
                case NamePropertyName:
                    // Null, empty and over-length names fail. For example, a 12-character name, or
                    // an empty one, yields the message with that name and VisibleCode inserted.
                    if (String.IsNullOrEmpty(_name) || _name.Length > LanguageNameMaxLength)
                    {
                        return String.Format(CultureInfo.CurrentCulture, "The language name \"{0}\" ({1}) is invalid", _name, VisibleCode);
                    }
                    break;
            }

            // String.Empty means no error, which matches both what the IsNullOrEmpty test in
            // Validate skips and what IDataErrorInfo bindings read as valid. Unknown property
            // names also end up here.
            return String.Empty;
        }

        /// <summary>
        /// Applies an entity-side change through the matching setter, so notifications and
        /// validation fire. Only Name and IsActivated are mirrored; other names are ignored. The
        /// argument is cast with as, so it must be a UserLabelLanguage.
        /// </summary>
        protected override void UpdateWithEntityPropertyName(BaseEntity entityObject, String propertyName)
        {
            switch (propertyName)
            {
                case NamePropertyName:
                    {
                        Name = (entityObject as UserLabelLanguage).Name;
                    }
                    break;

                case IsActivatedPropertyName:
                    {
                        IsActivated = (entityObject as UserLabelLanguage).IsActivated;
                    }
                    break;
            }
        }

        #endregion

        #region IDisplayValidator Members

        public String Error
        {
            get { return null; }
        }

        /// <summary>
        /// Indexer used by IDataErrorInfo bindings; it returns the same text that Validate would
        /// store for that property.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                return ValidateParameter(propertyName);
            }
        }

        public DisplayPage Page
        {
            get { return null; }
        }

        public IDisplayValidator Parent
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later in-place rebuilds.
        /// </summary>
        public List<DisplayMessage> Messages
        {
            get { return _messages; }
        }

        /// <summary>
        /// These helpers only append to Messages; none of them calls UpdateValidator.
        /// </summary>
        public void AddInformation(string message)
        {
            AddMessage(DeviceMessageLevel.Information, message);
        }

        public void AddWarning(string message, bool usePage = true)
        {
            AddMessage(DeviceMessageLevel.Warning, message);
        }

        public void AddError(string message)
        {
            AddMessage(DeviceMessageLevel.Error, message);
        }

        #endregion

        #region Constants

        /// <summary>
        /// These strings serve both as switch keys in validation and entity sync and as names
        /// passed to OnPropertyChanged, so each must match its property's real name for bindings to
        /// update.
        /// </summary>
        public const string NamePropertyName = "Name";
        public const string FullNamePropertyName = "FullName";
        public const string IsActivatedPropertyName = "IsActivated";
        public const string IsResolvedLanguagePropertyName = "IsResolvedLanguage";
        public const string IsReferenceLanguagePropertyName = "IsReferenceLanguage";
        public const string MessagesPropertyName = "Messages";

        #endregion
    }
}
