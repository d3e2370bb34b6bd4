using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// A user label: its mnemonic and its text in each language. A change of one language's text
    /// is announced as the property "[code]", e.g. "[eng]".
    /// </summary>
    [Serializable]
    public class UserLabelTranslation : BaseEntity
    {
        private UserLabelMnemonic _mnemonic;
        private readonly Dictionary<UserLabelLanguageCode, string> _translationValues = new Dictionary<UserLabelLanguageCode, string>();

        /// <summary>
        /// Creates an empty translation (used by the serializer).
        /// </summary>
        public UserLabelTranslation()
        {
            _mnemonic = new UserLabelMnemonic();
        }

        /// <summary>
        /// Creates a translation for a mnemonic, with no text yet.
        /// </summary>
        public UserLabelTranslation(string mnemonic)
        {
            _mnemonic = new UserLabelMnemonic(mnemonic);
        }

        /// <summary>
        /// Gets or sets the mnemonic.
        /// </summary>
        public UserLabelMnemonic Mnemonic
        {
            get { return _mnemonic; }
            set
            {
                _mnemonic = value ?? new UserLabelMnemonic();
                RaisePropertyChanged("Mnemonic");
            }
        }

        /// <summary>
        /// Gets the text of each language.
        /// </summary>
        [XmlIgnore]
        public Dictionary<UserLabelLanguageCode, string> TranslationValues
        {
            get { return _translationValues; }
        }

        /// <summary>
        /// Gets or sets the texts as a list, for the project file.
        /// </summary>
        [XmlArray("TranslationValues")]
        [XmlArrayItem("TranslationValue")]
        public UserLabelTranslationValue[] SerializedTranslationValues
        {
            get { return _translationValues.Select(pair => new UserLabelTranslationValue { Code = pair.Key, Value = pair.Value }).ToArray(); }
            set
            {
                _translationValues.Clear();
                if (value != null)
                {
                    foreach (UserLabelTranslationValue item in value)
                    {
                        _translationValues[item.Code] = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the text of a language; an unknown language reads as an empty text.
        /// </summary>
        public string this[UserLabelLanguageCode code]
        {
            get
            {
                string value;
                return _translationValues.TryGetValue(code, out value) ? value : string.Empty;
            }
            set
            {
                string old;
                if (_translationValues.TryGetValue(code, out old) && old == value)
                {
                    return;
                }
                _translationValues[code] = value;
                RaisePropertyChanged(string.Format("[{0}]", code));
            }
        }
    }
}
