using System;
using System.Collections.Generic;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// The user's settings, shared by every project (saved to UserSettings.xml by the persistence layer).
    /// </summary>
    public sealed class UserSettings : INotifyPropertyChanged
    {
        private static readonly UserSettings _instance = new UserSettings();
        private bool _autoSave = false;
        private int _autoSaveInterval = 5;
        private string _dllVerifierLevel = null;
        private bool _invertHelpShortcut = false;
        private int _ladderColumnCount = IlLadderPou.DefaultColumnCount;
        private string _ladderGridLinesStyle = null;
        private bool _ladderResetPointer = false;
        private string _ladderShortcutSet = null;
        private bool _ladderUseOnlySymbols = false;
        private string _lastFolderDialogPath = null;
        private DateTime _lastLicenseCheck = default(DateTime);
        private bool _multipleViews = false;
        private string _preferedPlcName = null;
        private bool _showComPorts = false;
        private bool _showNetManage = false;
        private bool _smartCodingAutoCompletion = true;
        private bool _smartCodingTooltipHelper = true;
        private List<SerialLineConfigurationEntity> _globalModems = new List<SerialLineConfigurationEntity>();
        private List<string> _globalIps = new List<string>();

        private UserSettings()
        {
        }

        /// <summary>
        /// Raised when a setting changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public static UserSettings Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets or sets whether the project is saved automatically.
        /// </summary>
        public bool AutoSave
        {
            get { return _autoSave; }
            set
            {
                if (!Equals(_autoSave, value))
                {
                    _autoSave = value;
                    RaisePropertyChanged("AutoSave");
                }
            }
        }

        /// <summary>
        /// Gets or sets the auto save interval, in minutes.
        /// </summary>
        public int AutoSaveInterval
        {
            get { return _autoSaveInterval; }
            set
            {
                if (!Equals(_autoSaveInterval, value))
                {
                    _autoSaveInterval = value;
                    RaisePropertyChanged("AutoSaveInterval");
                }
            }
        }

        /// <summary>
        /// Gets or sets the level of the libraries' signature check.
        /// </summary>
        public string DllVerifierLevel
        {
            get { return _dllVerifierLevel; }
            set
            {
                if (!Equals(_dllVerifierLevel, value))
                {
                    _dllVerifierLevel = value;
                    RaisePropertyChanged("DllVerifierLevel");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the help shortcut is inverted.
        /// </summary>
        public bool InvertHelpShortcut
        {
            get { return _invertHelpShortcut; }
            set
            {
                if (!Equals(_invertHelpShortcut, value))
                {
                    _invertHelpShortcut = value;
                    RaisePropertyChanged("InvertHelpShortcut");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of columns of the ladder editor (11 to 30).
        /// </summary>
        public int LadderColumnCount
        {
            get { return _ladderColumnCount; }
            set
            {
                if (!Equals(_ladderColumnCount, value))
                {
                    _ladderColumnCount = value;
                    RaisePropertyChanged("LadderColumnCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ladder grid lines style name.
        /// </summary>
        public string LadderGridLinesStyle
        {
            get { return _ladderGridLinesStyle; }
            set
            {
                if (!Equals(_ladderGridLinesStyle, value))
                {
                    _ladderGridLinesStyle = value;
                    RaisePropertyChanged("LadderGridLinesStyle");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the pointer is reset after an instruction is inserted.
        /// </summary>
        public bool LadderResetPointer
        {
            get { return _ladderResetPointer; }
            set
            {
                if (!Equals(_ladderResetPointer, value))
                {
                    _ladderResetPointer = value;
                    RaisePropertyChanged("LadderResetPointer");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the selected ladder shortcut set.
        /// </summary>
        public string LadderShortcutSet
        {
            get { return _ladderShortcutSet; }
            set
            {
                if (!Equals(_ladderShortcutSet, value))
                {
                    _ladderShortcutSet = value;
                    RaisePropertyChanged("LadderShortcutSet");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the ladder editor uses only symbols.
        /// </summary>
        public bool LadderUseOnlySymbols
        {
            get { return _ladderUseOnlySymbols; }
            set
            {
                if (!Equals(_ladderUseOnlySymbols, value))
                {
                    _ladderUseOnlySymbols = value;
                    RaisePropertyChanged("LadderUseOnlySymbols");
                }
            }
        }

        /// <summary>
        /// Gets or sets the last path chosen in a folder dialog.
        /// </summary>
        public string LastFolderDialogPath
        {
            get { return _lastFolderDialogPath; }
            set
            {
                if (!Equals(_lastFolderDialogPath, value))
                {
                    _lastFolderDialogPath = value;
                    RaisePropertyChanged("LastFolderDialogPath");
                }
            }
        }

        /// <summary>
        /// Gets or sets the date of the last licence check.
        /// </summary>
        public DateTime LastLicenseCheck
        {
            get { return _lastLicenseCheck; }
            set
            {
                if (!Equals(_lastLicenseCheck, value))
                {
                    _lastLicenseCheck = value;
                    RaisePropertyChanged("LastLicenseCheck");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the workspace shows several views.
        /// </summary>
        public bool MultipleViews
        {
            get { return _multipleViews; }
            set
            {
                if (!Equals(_multipleViews, value))
                {
                    _multipleViews = value;
                    RaisePropertyChanged("MultipleViews");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the preferred controller.
        /// </summary>
        public string PreferedPlcName
        {
            get { return _preferedPlcName; }
            set
            {
                if (!Equals(_preferedPlcName, value))
                {
                    _preferedPlcName = value;
                    RaisePropertyChanged("PreferedPlcName");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether COM ports are shown in the connection list.
        /// </summary>
        public bool ShowComPorts
        {
            get { return _showComPorts; }
            set
            {
                if (!Equals(_showComPorts, value))
                {
                    _showComPorts = value;
                    RaisePropertyChanged("ShowComPorts");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the network management devices are shown in the connection list.
        /// </summary>
        public bool ShowNetManage
        {
            get { return _showNetManage; }
            set
            {
                if (!Equals(_showNetManage, value))
                {
                    _showNetManage = value;
                    RaisePropertyChanged("ShowNetManage");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether smart coding auto completion is on.
        /// </summary>
        public bool SmartCodingAutoCompletion
        {
            get { return _smartCodingAutoCompletion; }
            set
            {
                if (!Equals(_smartCodingAutoCompletion, value))
                {
                    _smartCodingAutoCompletion = value;
                    RaisePropertyChanged("SmartCodingAutoCompletion");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the smart coding tooltip helper is on.
        /// </summary>
        public bool SmartCodingTooltipHelper
        {
            get { return _smartCodingTooltipHelper; }
            set
            {
                if (!Equals(_smartCodingTooltipHelper, value))
                {
                    _smartCodingTooltipHelper = value;
                    RaisePropertyChanged("SmartCodingTooltipHelper");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modems shared by every project.
        /// </summary>
        public List<SerialLineConfigurationEntity> GlobalModems
        {
            get { return _globalModems; }
            set
            {
                _globalModems = value ?? new List<SerialLineConfigurationEntity>();
                RaisePropertyChanged("GlobalModems");
            }
        }

        /// <summary>
        /// Gets or sets the IP addresses shared by every project.
        /// </summary>
        public List<string> GlobalIps
        {
            get { return _globalIps; }
            set
            {
                _globalIps = value ?? new List<string>();
                RaisePropertyChanged("GlobalIps");
            }
        }

        /// <summary>
        /// Tells that <see cref="GlobalModems"/> was changed in place.
        /// </summary>
        public void GlobalModemsUpdated()
        {
            RaisePropertyChanged("GlobalModems");
        }

        /// <summary>
        /// Tells that <see cref="GlobalIps"/> was changed in place.
        /// </summary>
        public void GlobalIpsUpdated()
        {
            RaisePropertyChanged("GlobalIps");
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
