using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The user labels of the project's display: the languages activated and each label's text in them.
    /// </summary>
    public class ReportDisplayLabelsData
    {
        private readonly DisplayUserLabelsConfiguration _configuration;

        /// <summary>
        /// Creates the data of <paramref name="configuration"/>.
        /// </summary>
        public ReportDisplayLabelsData(DisplayUserLabelsConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Gets the languages activated: their code and name.
        /// </summary>
        public IEnumerable<KeyValuePair<UserLabelLanguageCode, string>> ActivatedLanguages
        {
            get
            {
                return _configuration == null || _configuration.Languages == null
                    ? Enumerable.Empty<KeyValuePair<UserLabelLanguageCode, string>>()
                    : _configuration.Languages.Where(l => l.IsActivated).Select(l => new KeyValuePair<UserLabelLanguageCode, string>(l.Code, l.Name)).ToList();
            }
        }

        /// <summary>
        /// Returns each label (mnemonic) with its text in the language <paramref name="code"/>.
        /// </summary>
        public IEnumerable<KeyValueData> GetLabelByCodeLanguage(UserLabelLanguageCode code)
        {
            return Translations().Select(t =>
            {
                string text;
                return new KeyValueData(t.Mnemonic == null ? null : t.Mnemonic.Value, t.TranslationValues != null && t.TranslationValues.TryGetValue(code, out text) ? text : string.Empty);
            }).ToList();
        }

        /// <summary>
        /// Returns each label (mnemonic) with its texts in every activated language.
        /// </summary>
        public IEnumerable<KeyValueData> GetLabels()
        {
            return ActivatedLanguages.SelectMany(l => GetLabelByCodeLanguage(l.Key)).ToList();
        }

        private IEnumerable<UserLabelTranslation> Translations()
        {
            return _configuration == null || _configuration.Translations == null
                ? Enumerable.Empty<UserLabelTranslation>()
                : _configuration.Translations;
        }
    }
}
