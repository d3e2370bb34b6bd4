/*
 * Edits general application preferences: UI language, help-shortcut inversion, auto-save and its
 * interval, simulator listening port, multiple views and DLL verifier level. CleanCurrentViewModel
 * loads each value from LanguageHelper, UserDataHelper, UserSettings and SimulatorHelper.
 * SaveCurrentViewModel writes them back, bounding the interval and re-reading the port. Numeric
 * fields are held as strings so invalid text can stay in the view and be reported through
 * IDataErrorInfo, whose combined Error drives IsValid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    public class GeneralSettingsViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Upper bound for the auto-save interval, used both when validating and when clamping on
        /// save.
        /// </summary>
        private const int MAX_MIN_AUTO_SAVE = 120;
        private string _selectedLanguage;
        /// <summary>
        /// Maps language code to display name. The selection and the current language are held as
        /// display names, so lookups go from code to name and saving goes back from name to code.
        /// </summary>
        private Dictionary<string, string> _allLanguages;
        private bool _isHelpInverted;
        private bool _autoSave;
        private bool _multipleViews;
        private string _autoSaveInterval;
        private string _simulatorPort;
        private string _dllVerifier;

        /// <summary>
        /// Hidden when the application was launched by an external application.
        /// </summary>
        public bool ChangeLanguageVisibility
        {
            get
            {
                return !SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication;
            }
        }

        /// <summary>
        /// True when the running language differs from the stored preferred one, meaning a restart
        /// is needed; if the stored code is not in the map, it compares against the unsaved
        /// selection instead. Because the first branch reads the stored preference, a new selection
        /// usually shows here only after SaveCurrentViewModel raises the change.
        /// </summary>
        public bool RestartVisibility
        {
            get
            {
                var currentPreferedLanguage = LanguageHelper.RetrievePreferedLanguage();
                if (_allLanguages.ContainsKey(currentPreferedLanguage.Name))
                {
                    return (CurrentLanguage != _allLanguages[currentPreferedLanguage.Name]);
                }
                return (CurrentLanguage != SelectedLanguage);
            }
        }

        public string CurrentLanguage
        {
            get
            {
                // Requires the running culture's name to be a key of the map.
                return _allLanguages[SoMachineBasicContext.Instance.ApplicationContext.ApplicationCulture.Name];
            }
        }
        
        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                _selectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
                // RestartVisibility can depend on the selection, so its change is raised too.
                OnPropertyChanged("RestartVisibility");
            }
        }

        public Dictionary<string, string> AllLanguages
        {
            get
            {
                return _allLanguages;
            }
            set
            {
                _allLanguages = value;
                OnPropertyChanged("AllLanguages");
            }
        }

        public string[] AllDllVerifierLevels
        {
            // A new array is returned on each read.
            get { return new []{"Silent", "Advisory", "Error"}; }
        }
        
        public string DllVerifierLevel
        {
            get { return _dllVerifier; }
            set
            {
                // The setters from here on raise a change only when the value actually differs.
                if (_dllVerifier != value)
                {
                    _dllVerifier = value;

                    OnPropertyChanged("DllVerifierLevel");
                }
            }
        }

        public bool IsHelpInverted
        {
            get { return _isHelpInverted; }
            set
            {
                if (_isHelpInverted != value)
                {
                    _isHelpInverted = value;

                    OnPropertyChanged("IsHelpInverted");
                }
            }
        }

        public string SimulatorPort
        {
            get { return _simulatorPort; }
            set
            {
                if (_simulatorPort != value)
                {
                    _simulatorPort = value;

                    OnPropertyChanged("SimulatorPort");
                }
            }
        }

        public bool MultipleViews
        {
            get { return _multipleViews; }
            set
            {
                if (_multipleViews != value)
                {
                    _multipleViews = value;

                    OnPropertyChanged("MultipleViews");
                }
            }
        }

        public bool AutoSave
        {
            get 
            { 
                return _autoSave; 
            }
            set
            {
                if (_autoSave != value)
                {
                    _autoSave = value;

                    OnPropertyChanged("AutoSave");
                }
            }
        }

        public string AutoSaveInterval
        {
            get
            {
                return _autoSaveInterval;
            }
            set
            {
                if (_autoSaveInterval != value)
                {
                    _autoSaveInterval = value;

                    OnPropertyChanged("AutoSaveInterval");
                }
            }
        }

        public GeneralSettingsViewModel()
        {
            _allLanguages = new Dictionary<string, string>();
            foreach (var language in LanguageHelper.AllLanguages)
            {
                // Add throws if two languages share a code.
                _allLanguages.Add(language.Code, language.Name);
            }

            CleanCurrentViewModel();
        }

        #region IDirtyVierModel

        public bool DeepDirty { get { return Dirty; } }

        public void SaveCurrentViewModel()
        {
            // Reverse lookup from the selected display name to its code; if several codes share
            // that name, each is stored in turn and the last one remains.
            foreach (var languageCouple in _allLanguages)
            {
                if (languageCouple.Value == _selectedLanguage)
                {
                    LanguageHelper.StorePreferedLanguage(languageCouple.Key);
                }
            }

            //--- Ui settings --
            UserDataHelper.StoreInvertHelpShortcut(IsHelpInverted);

            //--- User settings ---
            UserSettings.Instance.AutoSave = AutoSave;

            int autoSaveInterval;
            // Unparsable text saves 0 and values above the bound are clamped, so "abc" becomes 0
            // and "500" becomes 120.
            if (!int.TryParse(AutoSaveInterval, out autoSaveInterval))
            {
                autoSaveInterval = 0;
            }
            else if (autoSaveInterval > MAX_MIN_AUTO_SAVE)
            {
                autoSaveInterval = MAX_MIN_AUTO_SAVE;
            }

            UserSettings.Instance.AutoSaveInterval = autoSaveInterval;

            ushort newSimulatorPort = 0;
            // A port is stored only if the text parses as a 16-bit unsigned number. Reading it
            // back afterwards makes the field show the port in effect, so "70000" reverts to the
            // previous port.
            if (ushort.TryParse(SimulatorPort, out newSimulatorPort))
            {
                SimulatorHelper.SetListeningPort(newSimulatorPort);
            }
            SimulatorPort = SimulatorHelper.GetListeningPort().ToString();

            UserSettings.Instance.DllVerifierLevel = DllVerifierLevel;

            UserSettings.Instance.MultipleViews = MultipleViews;
            
            // Saving can change the stored preferred language, on which RestartVisibility depends.
            OnPropertyChanged("RestartVisibility");
            SetClean();
        }

        public void CleanCurrentViewModel()
        {
            //--- Retrieve language ---
            var preferedLanguage = LanguageHelper.RetrievePreferedLanguage();
            // If the stored preferred language is not in the map, the selection is left unchanged,
            // which is null on first construction.
            if (_allLanguages.ContainsKey(preferedLanguage.Name))
            {
                SelectedLanguage = _allLanguages[preferedLanguage.Name];
            }

            //--- Ui settings ---
            IsHelpInverted = UserDataHelper.RetrieveInvertHelpShortcut();

            //--- User settings ---
            //Auto Save
            AutoSave = UserSettings.Instance.AutoSave;

            // The interval is shown as text so it can be edited freely and checked by the indexer.
            AutoSaveInterval = UserSettings.Instance.AutoSaveInterval.ToString();

            //--- Simulator settings
            SimulatorPort = SimulatorHelper.GetListeningPort().ToString();

            //Multiple views
            MultipleViews = UserSettings.Instance.MultipleViews;

            DllVerifierLevel = UserSettings.Instance.DllVerifierLevel;

            // Marking clean comes last, after every setter above has run.
            SetClean();
        }

        public bool IsValid { get { return String.IsNullOrEmpty(Error); } }
        #endregion

        #region IDataErrorInfo
        public string this[string columnName]
        {
            get
            {
                // An empty port is accepted, but any other text must parse as an unsigned 16-bit
                // number, 0 to 65535, or the range message is returned.
                if(columnName == "SimulatorPort")
                {
                    ushort simulatorPort;
                    return (!string.IsNullOrEmpty(SimulatorPort) && !ushort.TryParse(SimulatorPort, out simulatorPort)) ? String.Format(LocalizationResources.IntegerRangeErrorMsg, UInt16.MinValue, UInt16.MaxValue) : String.Empty;
                }
                else if (columnName == "AutoSaveInterval")
                {
                    int autoSaveInterval;
                    // The interval is required and must be an integer from 0 to the bound; for
                    // example, "-1", "121" and "" all return the 0 to 120 range message.
                    return (string.IsNullOrEmpty(AutoSaveInterval) || !int.TryParse(AutoSaveInterval, out autoSaveInterval) || autoSaveInterval < 0 || autoSaveInterval > MAX_MIN_AUTO_SAVE) ? String.Format(LocalizationResources.IntegerRangeErrorMsg, 0, MAX_MIN_AUTO_SAVE) : String.Empty; 
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Concatenates both field errors, so it is empty only when both fields are valid; IsValid
        /// relies on this.
        /// </summary>
        public string Error { get { return this["SimulatorPort"] + this["AutoSaveInterval"]; } }
        #endregion
    }
}
