/*
 * Builds the labels UMS content from the configuration stored by Initialize, which must run before
 * Generate; a null configuration gives a failed result. A kind-1 UmsWriter receives the language
 * count and codes, then the translation count, and for each translation its mnemonic followed by
 * one text per listed language.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;

namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Labels
{
    /// <summary>
    /// Writes the labels file: the languages (count, then each code), then the labels (count, then
    /// each mnemonic followed by its text in each language written).
    /// </summary>
    public class UmsLabelsFileGenerator : IUmsLabelsFileGenerator
    {
        private DisplayUserLabelsConfiguration _configuration;
        private int _version;
        private bool _activatedLanguagesOnly;

        /// <inheritdoc />
        public void Initialize(DisplayUserLabelsConfiguration configuration, int version, bool activatedLanguagesOnly)
        {
            _configuration = configuration;
            _version = version;
            _activatedLanguagesOnly = activatedLanguagesOnly;
        }

        /// <inheritdoc />
        public IUmsFileGenerationResult Generate(bool withHeader)
        {
            if (_configuration == null)
            {
                return new UmsFileGenerationResult(null);
            }

            // The code list is fixed once and reused for the language section and every
            // translation, so the Nth text of each label always belongs to the Nth code written.
            var languages = (_activatedLanguagesOnly ? _configuration.ActivatedLanguages : _configuration.Languages.ToArray())
                .Select(language => language.Code).ToArray();
            var writer = new UmsWriter(1, _version, withHeader);
            writer.WriteCount(languages.Length);
            foreach (var code in languages)
            {
                writer.WriteString(code.ToString());
            }
            // The count comes from the whole Translations collection, whichever languages were
            // selected.
            writer.WriteCount(_configuration.Translations.Count);
            foreach (UserLabelTranslation translation in _configuration.Translations)
            {
                writer.WriteString(translation.Mnemonic.Value);
                foreach (var code in languages)
                {
                    // A null text is written by WriteString as an empty string with length 0,
                    // keeping each translation at exactly one entry per language.
                    writer.WriteString(translation[code]);
                }
            }
            return new UmsFileGenerationResult(writer.ToArray());
        }
    }
}
