using System;
using System.ComponentModel;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Base view model to define settings when exporting to a CSV file.
    /// </summary>
    public partial class ExportBaseViewModel : DirtyViewModelBase, IReleaseEvent, IDataErrorInfo, IDirtyViewModel
    {
        #region Fields

        /// <summary>
        /// Property modified in the Ui with enum CsvSeparator.
        /// </summary>
        private CsvSeparator _separator;        

        /// <summary>
        /// Headers
        /// </summary>
        private bool _headers;        

        /// <summary>
        /// Path of export directory
        /// </summary>
        private static string _exportdirectory;               

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the Csv Separator of the export CSV.
        /// </summary>
        public CsvSeparator Separator 
        {
            get { return _separator;}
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
        /// Gets or sets the Headers.
        /// </summary>
        public bool Headers
        {
            get { return _headers;}
            set
            {
                if (_headers != value)
                {
                    _headers = value;
                    OnPropertyChanged("Headers");
                }
            }
        }
                        
        /// <summary>
        /// Gets or sets the ExportDirectory
        /// </summary>
        public string ExportDirectory
        {
            get { return _exportdirectory; }
            set
            {
                // Relies on the constructor having set a non-null value before the first
                // assignment.
                if (!_exportdirectory.Equals(value))
                {
                    _exportdirectory = value;
                    OnPropertyChanged("ExportDirectory");
                    // ExportFile is notified as well because it is derived from the directory.
                    OnPropertyChanged("ExportFile");
                }
            }
        }        

        #endregion Properties

        /// <summary>
        /// Constructor for ExportBaseViewModel
        /// </summary>
        public ExportBaseViewModel()        {
            // Defaults are a semicolon separator with a header row written.
            _separator = CsvSeparator.Semicolon;
            _headers = true;

            // A remembered directory is kept only while it still exists; otherwise it is cleared
            // so validation fails until one is chosen.
            if (string.IsNullOrEmpty(_exportdirectory) || !Directory.Exists(_exportdirectory))
            {
                _exportdirectory = string.Empty;
            }
        }

        #region IReleaseEvent Implementation
        /// <summary>
        /// This method unsubscribe all events.
        /// </summary>
        public virtual void UnsubscribeEvent()
        {          
        }
        #endregion IReleaseEvent Implementation

        #region IDataErrorInfo Implementation
        /// <summary>
        /// Validate viewmodel properties.
        /// </summary>
        /// <param name="columnName">Name of property to validate.</param>
        /// <returns>An empty string if valid otherwise an error message.</returns>
        public virtual string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ExportDirectory":
                        // Only the directory is checked here; derived classes can override the
                        // indexer to validate more properties.
                        bool directoryCorrect = FileHelper.IsDirectoryExists(ExportDirectory);
                        if (!directoryCorrect)
                        {
                            return LocalizationResources.ConstantExportDirectoryRules;
                        }
                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a message that describes any validation errors for this form.
        /// </summary>
        public virtual string Error
        {
            // Virtual so derived exports can combine further property errors.
            get { return this["ExportDirectory"]; }
        }

        #region Validation

        /// <summary>
        /// Gets whether this instance is valid.
        /// </summary>
        public virtual bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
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
    }
}
