/*
 * Imports display user-label translations from an XML file that UserLabelsDataSet can read and
 * merges them into the current configuration held by the base importer. Import goes through the
 * base file dialog, loads the file into the data set, converts it to a
 * DisplayUserLabelsConfiguration and checks it with IsImportApplicable before merging. The
 * acceptance rule and the merge steps are the same as in the Excel importer of this namespace;
 * only the reading step differs.
 */
using System.Linq;
using System.Xml;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Win32;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Import
{
    internal class UserLabelsXmlImporter : UserLabelsImporter
    {
        #region constructors
        /// <summary>
        /// The suggested file name has no extension, e.g. project "Pump" gives
        /// "Pump_DisplayTranslations", and the filter limits the dialog to .xml files.
        /// </summary>
        public UserLabelsXmlImporter(DisplayUserLabelsConfiguration userLabelsConfiguration)
            : base (userLabelsConfiguration)
        {
            OpenFileDialog.InitialDirectory = SoMachineBasicContext.Instance.CurrentProject.Name;
            OpenFileDialog.FileName = string.Format("{0}_DisplayTranslations",
                SoMachineBasicContext.Instance.CurrentProject.Name);
            OpenFileDialog.Filter = "XML |*.xml";
        }
        #endregion

        #region methods
        /// <summary>
        /// Rejects an import with no translations, with any language code unknown to the current
        /// configuration, or whose mnemonics mix values already present with values not present;
        /// all-known or all-new mnemonics pass.
        /// </summary>
        private bool IsImportApplicable(DisplayUserLabelsConfiguration importedConfiguration)
        {
            if (!importedConfiguration.Translations.Any())
            {
                return false;
            }

            var newLanguages = importedConfiguration.Languages.Where(
                importedLang => !CurrentUserLabelsConfiguration.Languages.Any(existingLang => existingLang.Code == importedLang.Code));
            if (newLanguages.Any())
            {
                return false;
            }

            var newMnemonics = importedConfiguration.Mnemonics.Where(
                importedMnemonic => CurrentUserLabelsConfiguration.Mnemonics.Any(existingMnemonic => existingMnemonic.Value == importedMnemonic.Value));
            if (newMnemonics.Any())
            {
                var conflictingMnemonics = importedConfiguration.Mnemonics.Where(
                                        importedMnemonic => !CurrentUserLabelsConfiguration.Mnemonics.Any(existingMnemonic => existingMnemonic.Value == importedMnemonic.Value));
                if (conflictingMnemonics.Any())
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Import(UserLabelLanguageCode[] languageCodes)
        {
            // A dialog result of false or null and an empty file name both return false before any
            // file is read.
            bool? result = ShowFileDialog();
            if (result == null || result == false)
            {
                return false;
            }

            if (string.IsNullOrEmpty(OpenFileDialog.FileName))
            {
                return false;
            }

            UserLabelsDataSet dataSet = new UserLabelsDataSet();
            DisplayUserLabelsConfiguration importer = null;
            try
            {
                // The reader prohibits DTDs and has no resolver, so reading a file that contains a
                // DTD throws, and the catch below turns that into false.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(OpenFileDialog.FileName, readerSettings))
                {
                    // ReadXml fills the typed data set's tables from the file; an exception here
                    // or in the conversion also ends the import with false.
                    dataSet.ReadXml(reader);
                }
                importer = UserLabelsDataSet.ConvertToUserLabelsConfiguration(dataSet);
            }
            catch {
                return false;
            }
            if (importer == null)
            {
                return false;
            }
            if (!IsImportApplicable(importer))
            {
                return false;
            }

            // apply languages changes
            foreach (var language in importer.ActivatedLanguages)
            {
                // Only languages whose codes already exist are switched on; none is switched off.
                var existingLanguage = CurrentUserLabelsConfiguration.Languages.SingleOrDefault(item => item.Code == language.Code);
                if (existingLanguage != null)
                {
                    existingLanguage.IsActivated = true;
                }
            }

            // apply translation changes
            foreach (var translation in importer.Translations)
            {
                // Matches by mnemonic value, adding unknown translations whole and overwriting,
                // per language, the values of known ones.
                var existingTranslation = CurrentUserLabelsConfiguration.Translations.SingleOrDefault(item => item.Mnemonic.Value == translation.Mnemonic.Value);
                if (existingTranslation == null)
                {
                    CurrentUserLabelsConfiguration.Translations.Add(translation);
                }
                else 
                {
                    foreach (var existingTranslationPair in translation.TranslationValues)
                    {
                        existingTranslation[existingTranslationPair.Key] = existingTranslationPair.Value;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
