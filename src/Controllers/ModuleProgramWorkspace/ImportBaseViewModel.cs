using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// View model to define settings when import file for SoMachine.
    /// </summary>
    public partial class ImportBaseViewModel : DirtyViewModelBase, IReleaseEvent, IDataErrorInfo, IDirtyViewModel
    {
        #region Consts
        
        /// <summary>
        /// Regular expression mask for csv file extension.
        /// </summary>
        protected const string CsvExt = @"^.*\.csv$";

        #endregion Consts

        #region Properties

        /// <summary>
        /// Property modify in the Ui with enum CsvSeparator.
        /// </summary>
        private CsvSeparator _separator;
        /// <summary>
        /// Gets or sets the Csv Separator of the import CSV.
        /// </summary>
        public CsvSeparator Separator
        {
            get
            {
                return _separator;
            }

            set
            {
                if (_separator != value)
                {
                    _separator = value;
                    OnPropertyChanged("Separator");
                }
            }
        }

        /// <summary>
        /// Path of the csv file
        /// </summary>
        private static string _importfilepath;

        /// <summary>
        /// Gets or sets the ImportFilePath.
        /// </summary>
        public string ImportFilePath
        {
            get
            {
                return _importfilepath;
            }

            set
            {
                // Comparison is called on the stored value, so it relies on the constructor having
                // replaced null with an empty string.
                if (!_importfilepath.Equals(value))
                {
                    _importfilepath = value;
                    OnPropertyChanged("ImportFilePath");
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Constructor for ImportBaseViewModel
        /// </summary>
        public ImportBaseViewModel()
        {
            // Semicolon is the default separator for every new import.
            _separator = CsvSeparator.Semicolon;

            // A remembered path is kept only while the file still exists; otherwise it is reset to
            // empty so validation reports it.
            if (string.IsNullOrEmpty(_importfilepath) || !File.Exists(_importfilepath))
            {
                _importfilepath = string.Empty;
            }
        }

        #region IReleaseEvent Implementation

        /// <summary>
        /// This method unsubscribe all events.
        /// </summary>
        public void UnsubscribeEvent()
        {

        }

        #endregion IReleaseEvent Implementation

        #region IDataErrorInfo Implementation

        /// <summary>
        /// Validate ImportFilePath viewmodel property.
        /// </summary>
        /// <param name="columnName">Name of property to validate.</param>
        /// <returns>An empty string if valid otherwise an error message.</returns>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ImportFilePath":

                        if (string.IsNullOrEmpty(ImportFilePath))
                        {
                            return LocalizationResources.ConstantImportFileInvalid;
                        }

                        // The path may hold several files joined by the helper's separator; each
                        // one is checked.
                        var filesPath = ImportFilePath.Split(FileHelper.FileListSeparator);

                        foreach (var filePath in filesPath)
                        {
                            // Every file must exist and end in .csv, case-insensitively; one bad
                            // entry invalidates the whole selection.
                            if (!FileHelper.IsFileExists(filePath) || !Regex.IsMatch(filePath, CsvExt, RegexOptions.IgnoreCase))
                            {
                                return LocalizationResources.ConstantImportFileInvalid;
                            }
                        }
                        break;
                }

                return string.Empty;
            }
        }

        #region Validation

        /// <summary>
        /// Gets a message that describes any validation errors for this form.
        /// </summary>
        public string Error
        {
            // Only the file path is validated, so the form-level error equals that property's
            // error.
            get { return (this["ImportFilePath"]); }
        }
        #endregion Validation

        #endregion IDataErrorInfo Implementation

        #region IDirtyViewModel Membres

        /// <summary>
        /// Gets or sets whether the viewmodel wants to save or discard its changes
        /// This property is used in the general dirty evaluation system in the framework
        /// </summary>
        public bool DeepDirty { get; private set; }

        /// <summary>
        /// Nothing is written back: the settings are read from the view model when the file is made.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            SetClean();
        }

        /// <summary>
        /// Marks the settings as clean.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            SetClean();
        }

        #endregion IDirtyViewModel Membres

        #region IDataErrorInfo Members

        public bool IsValid
        {
            // Valid when no error message is produced, meaning the path is non-empty and every
            // listed file is an existing CSV.
            get { return string.IsNullOrEmpty(Error); }
        }

        #endregion
    }
}
