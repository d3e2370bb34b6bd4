using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Office.Interop.Excel;
using System.Windows.Input;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Import
{
    /// <summary>
    /// Reads translations from the "Display Translations" sheet of an Excel workbook and merges
    /// them into the current user labels configuration.
    /// </summary>
    internal class UserLabelsXlsImporter : UserLabelsImporter
    {
        #region constructors
        public UserLabelsXlsImporter(DisplayUserLabelsConfiguration userLabelsConfiguration)
            : base (userLabelsConfiguration)
        {
            OpenFileDialog.InitialDirectory = SoMachineBasicContext.Instance.CurrentProject.Name;
            OpenFileDialog.Filter = "Xls |*.xls;*.xlsx";
            OpenFileDialog.FileName = string.Format("{0}_DisplayTranslations.xlsx",
                SoMachineBasicContext.Instance.CurrentProject.Name);
        }
        #endregion

        #region methods
        /// <summary>
        /// An import is accepted only if it has at least one translation and every imported
        /// language code already exists in the project.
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

            // Despite the name, this selects imported mnemonics that already exist; when any do,
            // every imported mnemonic must exist, so an import mixing known and unknown keys is
            // refused.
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

        /// <summary>
        /// Returns null, not an empty string, when the cell holds a non-string value such as a
        /// number, so callers test with IsNullOrEmpty.
        /// </summary>
        private string GetCellValue(Worksheet worksheet, int row, int column)
        {
            Range cell = worksheet.Cells[row, column] as Range;
            if (cell == null)
            {
                return string.Empty;
            }

            return cell.Value as string;
        }

        /// <summary>
        /// The languageCodes argument is not read; the languages come from the sheet headers
        /// instead.
        /// </summary>
        public override bool Import(UserLabelLanguageCode[] languageCodes)
        {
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
                Microsoft.Office.Interop.Excel.Application excelApplication =
                    new Microsoft.Office.Interop.Excel.Application();
                Workbook workbook = excelApplication.Workbooks.Open(OpenFileDialog.FileName);
                Worksheet worksheet = workbook.Sheets["Display Translations"] as Worksheet;

                int mnemonicColumnIndex = -1;
                var languageColumnIndexes = new Dictionary<int, UserLabelLanguageCode>();
                // Headers are scanned left to right until the first empty header cell, so columns
                // after a gap are never read.
                for (int columnIndex = 1; columnIndex <= worksheet.Columns.Count; columnIndex++)
                {
                    string columnHeader = GetCellValue(worksheet, 1/*header row*/, columnIndex);
                    if (string.IsNullOrEmpty(columnHeader))
                    {
                        break;
                    }

                    // The "Key" column holds the mnemonics; if no such header exists the index
                    // stays -1 and reading rows fails, which the catch turns into a false result.
                    if (columnHeader == "Key")
                    {
                        mnemonicColumnIndex = columnIndex;
                    }
                    else
                    {
                        UserLabelLanguageCode columnLanguageCode;
                        // Headers that do not parse as a language code name are skipped, so extra
                        // columns are tolerated.
                        if (Enum.TryParse(columnHeader, out columnLanguageCode))
                        {
                            dataSet.Language.AddLanguageRow((int)columnLanguageCode, columnHeader, true);
                            languageColumnIndexes.Add(columnIndex, columnLanguageCode);
                        }
                    }
                }

                // Each language column is read top to bottom, and the mnemonic rows are reused
                // across columns, so one mnemonic gets one translation per language.
                foreach (var pair in languageColumnIndexes)
                {
                    for (int rowIndex = 2 /*starting from second row as first is header*/; rowIndex <= worksheet.Rows.Count; rowIndex++)
                    {
                        var cellMnemonicValue = GetCellValue(worksheet, rowIndex, mnemonicColumnIndex);
                        string cellTranslationValue = GetCellValue(worksheet, rowIndex, pair.Key);
                        // The first row with an empty key ends the column, so keys after a blank
                        // row are ignored.
                        if (string.IsNullOrEmpty(cellMnemonicValue))
                        {
                            break;
                        }

                        // find or create new mnemonic
                        var mnemonicRow = dataSet.Mnemonic.SingleOrDefault(item => item.Value == cellMnemonicValue);
                        // SingleOrDefault keeps one mnemonic row per key; the same key repeated in
                        // the sheet still throws once it has a translation for the same language,
                        // failing the import through the catch.
                        if (mnemonicRow == null)
                        {
                            mnemonicRow = dataSet.Mnemonic.NewMnemonicRow();
                            mnemonicRow.Value = cellMnemonicValue;
                            dataSet.Mnemonic.AddMnemonicRow(mnemonicRow);
                        }

                        // add translation
                        dataSet.Translation.AddTranslationRow(
                            (int)pair.Value,
                            mnemonicRow,
                            cellTranslationValue,
                            System.Enum.GetName(typeof(UserLabelLanguageCode), pair.Value));
                    }
                }

                // Excel is closed only on success; if reading throws, the workbook and Excel
                // instance are left open.
                workbook.Close();
                excelApplication.Quit();

                importer = UserLabelsDataSet.ConvertToUserLabelsConfiguration(dataSet);
            }
            catch
            {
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
                var existingLanguage = CurrentUserLabelsConfiguration.Languages.SingleOrDefault(item => item.Code == language.Code);
                if (existingLanguage != null)
                {
                    existingLanguage.IsActivated = true;
                }
            }

            // apply translation changes
            foreach (var translation in importer.Translations)
            {
                // Translations are matched by mnemonic text; unmatched ones are added whole,
                // matched ones have each imported language value overwritten while other languages
                // stay as they were.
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
