/*
 * Holds and checks the fields of a constant export form: the target file name, the first and last
 * index as text, and the export type. The indexer validates each field and then falls through to
 * the base rules. Error joins the base error with the file, first-index and last-index messages.
 * The file name lives in a static field, so all instances share it and it is kept from one form to
 * the next.
 */
using System;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects
{
    public class ConstantExportViewModel : ExportBaseViewModel
    {
        #region Private Fields

        private static string _exportfile;
        private string _firstIndex;
        private string _lastIndex;
        private ConstantExportType _selectedConstObjType;

        #endregion

         #region Public Properties

        public string ExportFile
        {
            get { return _exportfile; }
            set
            {
                // Relies on the constructor having made _exportfile non-null; assigning the same
                // text again raises no notices.
                if (!_exportfile.Equals(value))
                {
                    _exportfile = value;
                    OnPropertyChanged("ExportFile");
                    // ExportDirectory is announced as well, so bindings on it refresh along with
                    // the file name.
                    OnPropertyChanged("ExportDirectory");
                }

            }
        }

        public ConstantExportType SelectedConstObjType
        {
            get { return _selectedConstObjType; }
            set
            {
                if (_selectedConstObjType != value)
                {
                    _selectedConstObjType = value;
                    OnPropertyChanged("SelectedConstObjType");
                }
            }
        }

        public string FirstIndex
        {
            get { return _firstIndex; }
            set
            {
                if (_firstIndex != value)
                {
                    _firstIndex = value;
                    OnPropertyChanged("FirstIndex");
                    // Both names are raised because each index's message depends on the other.
                    // With first "5" and last "3" both fields report an error, and setting first
                    // to "2" must also clear the error shown on LastIndex.
                    OnPropertyChanged("LastIndex");
                }
            }
        }

        public string LastIndex
        {
            get { return _lastIndex; }
            set
            {
                if (_lastIndex != value)
                {
                    _lastIndex = value;
                    OnPropertyChanged("FirstIndex");
                    OnPropertyChanged("LastIndex");
                }
            }
        }

        #endregion

        #region Constructors
        public ConstantExportViewModel()
        {
            _selectedConstObjType = ConstantExportType.DecimalWord;
            _firstIndex = String.Empty;
            _lastIndex = String.Empty;
            // Reset only when null or empty, so a name left by an earlier instance survives.
            if (string.IsNullOrEmpty(_exportfile))
                _exportfile = string.Empty;
        }

        #endregion

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "FirstIndex":
                        int firstIndex;
                        // Empty, non-numeric or negative text gives the positive-range message.
                        if (!Int32.TryParse(_firstIndex, out firstIndex))
                            return LocalizationResources.ConstantExportMandatoryPositiveRange;
                        if (firstIndex < 0)
                            return LocalizationResources.ConstantExportMandatoryPositiveRange;
                        int lastIndexValue;
                        // The order test runs only when the last index parses; otherwise the
                        // LastIndex case reports it. First "10" with last "4" fails, while equal
                        // indexes pass.
                        if (Int32.TryParse(_lastIndex, out lastIndexValue))
                        {
                            if (lastIndexValue < firstIndex)
                                return LocalizationResources.ConstantExportIndexesValues;
                        }
                        break;
                    case "LastIndex":
                        int lastIndex;
                        if (!Int32.TryParse(_lastIndex, out lastIndex))
                            return LocalizationResources.ConstantExportMandatoryPositiveRange;
                        if (lastIndex < 0)
                            return LocalizationResources.ConstantExportMandatoryPositiveRange;
                        // Reuses the firstIndex variable declared in the FirstIndex case, which is
                        // in scope across the whole switch block.
                        if (Int32.TryParse(_firstIndex, out firstIndex))
                        {
                            if (lastIndex < firstIndex)
                                return LocalizationResources.ConstantExportIndexesValues;
                        }
                   
                        break;
                    case "ExportFile":
                        var fileIsValid = FileHelper.IsValidFileName(_exportfile);
                        // A name without an extension passes, ".CSV" passes because the comparison
                        // ignores case, and ".txt" fails.
                        var extensionIsValid = Path.HasExtension(_exportfile) ? Path.GetExtension(_exportfile).Equals(".csv", StringComparison.CurrentCultureIgnoreCase) : true;
                        if (!fileIsValid || !extensionIsValid)
                        {
                            return LocalizationResources.ConstantExportFileRules;
                        }
                        if (!string.IsNullOrEmpty(ExportDirectory))
                        {
                            // The length is measured with .csv forced on, so "data" and "data.csv"
                            // give the same path. A path whose length is at or above
                            // FileHelper.MaxFilepath is rejected.
                            var filePath = System.IO.Path.Combine(ExportDirectory, Path.GetFileNameWithoutExtension(ExportFile) + ".csv");
                            if (filePath.Length >= FileHelper.MaxFilepath)
                                return LocalizationResources.ConstantExportDirectoryRules;
                        }
                        break;
                }
                // Reached when a field passes or the name is not handled here, so the base rules
                // still apply to it.
                return base[columnName];
            }
        }

        public override string Error
        {
            get
            {
                // Empty only when the base error and all three field messages are empty.
                return base.Error + this["ExportFile"] + this["FirstIndex"] + this["LastIndex"];
            }
        }

    }
}
