using System;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// A language of the display user labels: whether it is activated, and whether it is the
    /// reference language (edited first) or the language shown in the designer (resolved).
    /// </summary>
    [Serializable]
    public class UserLabelLanguage : BaseEntity
    {
        private UserLabelLanguageCode _code;
        private string _name;
        private bool _isActivated;
        private bool _isReferenceLanguage;
        private bool _isResolvedLanguage;

        /// <summary>
        /// Creates an empty language (used by the serializer).
        /// </summary>
        public UserLabelLanguage()
        {
        }

        /// <summary>
        /// Creates a language named after its code.
        /// </summary>
        public UserLabelLanguage(UserLabelLanguageCode code, string name)
        {
            _code = code;
            _name = name;
        }

        /// <summary>
        /// Gets or sets the language code.
        /// </summary>
        public UserLabelLanguageCode Code
        {
            get { return _code; }
            set
            {
                if (_code != value)
                {
                    _code = value;
                    RaisePropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name shown for the language.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the language is activated.
        /// </summary>
        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                if (_isActivated != value)
                {
                    _isActivated = value;
                    RaisePropertyChanged("IsActivated");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this is the reference language.
        /// </summary>
        public bool IsReferenceLanguage
        {
            get { return _isReferenceLanguage; }
            set
            {
                if (_isReferenceLanguage != value)
                {
                    _isReferenceLanguage = value;
                    RaisePropertyChanged("IsReferenceLanguage");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this is the language the designer shows labels in.
        /// </summary>
        public bool IsResolvedLanguage
        {
            get { return _isResolvedLanguage; }
            set
            {
                if (_isResolvedLanguage != value)
                {
                    _isResolvedLanguage = value;
                    RaisePropertyChanged("IsResolvedLanguage");
                }
            }
        }
    }
}
