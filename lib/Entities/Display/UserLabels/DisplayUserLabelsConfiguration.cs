using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// The user labels of a project's display: the languages (one for each language code, English
    /// activated as reference) and the translations.
    /// </summary>
    [Serializable]
    public class DisplayUserLabelsConfiguration : BaseEntity
    {
        private List<UserLabelLanguage> _languages;
        private UserLabelTranslationCollection _translations = new UserLabelTranslationCollection();

        /// <summary>
        /// Creates a configuration with every language and no label.
        /// </summary>
        public DisplayUserLabelsConfiguration()
        {
            _languages = new List<UserLabelLanguage>();
            foreach (UserLabelLanguageCode code in System.Enum.GetValues(typeof(UserLabelLanguageCode)))
            {
                if (code == UserLabelLanguageCode.Unknown)
                {
                    continue;
                }
                var language = new UserLabelLanguage(code, code.ToString());
                if (code == UserLabelLanguageCode.eng)
                {
                    language.IsActivated = true;
                    language.IsReferenceLanguage = true;
                    language.IsResolvedLanguage = true;
                }
                _languages.Add(language);
            }
        }

        /// <summary>
        /// Gets or sets the languages.
        /// </summary>
        [XmlIgnore]
        public List<UserLabelLanguage> Languages
        {
            get { return _languages; }
            set { _languages = value ?? new List<UserLabelLanguage>(); }
        }

        /// <summary>
        /// Gets or sets the languages as written in the project file; the list read replaces the
        /// default one.
        /// </summary>
        [XmlArray("Languages")]
        [XmlArrayItem("Language")]
        public UserLabelLanguage[] SerializedLanguages
        {
            get { return _languages.ToArray(); }
            set { _languages = value == null ? new List<UserLabelLanguage>() : value.ToList(); }
        }

        /// <summary>
        /// Gets or sets the translations.
        /// </summary>
        public UserLabelTranslationCollection Translations
        {
            get { return _translations; }
            set { _translations = value ?? new UserLabelTranslationCollection(); }
        }

        /// <summary>
        /// Gets the mnemonic of each translation.
        /// </summary>
        [XmlIgnore]
        public UserLabelMnemonic[] Mnemonics
        {
            get { return _translations.Select(item => item.Mnemonic).ToArray(); }
        }

        /// <summary>
        /// Gets the activated languages.
        /// </summary>
        [XmlIgnore]
        public UserLabelLanguage[] ActivatedLanguages
        {
            get { return _languages.Where(item => item.IsActivated).ToArray(); }
        }
    }
}
