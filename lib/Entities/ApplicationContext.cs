using System;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// State of the application around the project, with change notification: link with the
    /// controller or the simulator, operation in progress, statuses and what may be edited.
    /// </summary>
    public class ApplicationContext : IApplicationContext
    {
        #region Fields

        private bool _isConnected;
        private bool _isSimuLaunched;
        private bool _isStep1Firmware;
        private bool _operationInProgress;
        private bool _isSyncWithPlc;
        private bool _isRunning;
        private bool _isHalted;
        private bool _isPowerLess;
        private bool _isStep;
        private bool _canWriteController = true;
        private bool _isLaunchedByExternalApplication;
        private bool _allowProjectReload;
        private bool _isValidationButtonEnabled = true;
        private bool _areMonitoredValuesInHexadecimal;
        private MessageLevel _hardwareStatus;
        private MessageLevel _programStatus;
        private DeviceMessageLevel _displayStatus;
        private MessageLevel _globalPropertiesStatus;
        private MessageLevel _commissioningStatus;
        private bool _hasProgressStatus;
        private double _progressValue;
        private string _progressLibelle = string.Empty;
        private CultureInfo _applicationCulture = CultureInfo.CurrentUICulture;

        #endregion

        #region Events

        /// <summary>Raised when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the program status changes.</summary>
        public event EventHandler<ProgramStatusEventArgs> ProgramStatusChanged;

        /// <summary>Raised when an indexed bit value changed while monitoring.</summary>
        public event EventHandler BitIndexedValueChanged;

        #endregion

        #region Properties

        /// <summary>Gets or sets whether the application is connected to a controller or the simulator.</summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (!(_isConnected == value))
                {
                    _isConnected = value;
                    RaisePropertyChanged("IsConnected");
                    RaisePropertyChanged("ConnectedAndSync");
                    RaisePropertyChanged("CanEditConfiguration");
                    RaisePropertyChanged("CanEditProgram");
                    RaisePropertyChanged("CanEditMetadataObject");
                    RaisePropertyChanged("CanEditFunctionalMode");
                }
            }
        }

        /// <summary>Gets or sets whether the simulator runs.</summary>
        public bool IsSimuLaunched
        {
            get { return _isSimuLaunched; }
            set
            {
                if (!(_isSimuLaunched == value))
                {
                    _isSimuLaunched = value;
                    RaisePropertyChanged("IsSimuLaunched");
                }
            }
        }

        /// <summary>Gets or sets whether the connected controller runs a first-step firmware.</summary>
        public bool IsStep1Firmware
        {
            get { return _isStep1Firmware; }
            set
            {
                if (!(_isStep1Firmware == value))
                {
                    _isStep1Firmware = value;
                    RaisePropertyChanged("IsStep1Firmware");
                }
            }
        }

        /// <summary>Gets or sets whether a long operation is in progress.</summary>
        public bool OperationInProgress
        {
            get { return _operationInProgress; }
            set
            {
                if (!(_operationInProgress == value))
                {
                    _operationInProgress = value;
                    RaisePropertyChanged("OperationInProgress");
                    RaisePropertyChanged("CanEditConfiguration");
                    RaisePropertyChanged("CanEditProgram");
                    RaisePropertyChanged("CanEditMetadataObject");
                    RaisePropertyChanged("CanEditFunctionalMode");
                }
            }
        }

        /// <summary>Gets or sets whether the project is the one in the connected controller.</summary>
        public bool IsSyncWithPlc
        {
            get { return _isSyncWithPlc; }
            set
            {
                if (!(_isSyncWithPlc == value))
                {
                    _isSyncWithPlc = value;
                    RaisePropertyChanged("IsSyncWithPlc");
                    RaisePropertyChanged("ConnectedAndSync");
                    RaisePropertyChanged("CanEditProgram");
                    RaisePropertyChanged("CanEditMetadataObject");
                }
            }
        }

        /// <summary>Gets or sets whether the connected controller runs.</summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (!(_isRunning == value))
                {
                    _isRunning = value;
                    RaisePropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>Gets or sets whether the connected controller is halted.</summary>
        public bool IsHalted
        {
            get { return _isHalted; }
            set
            {
                if (!(_isHalted == value))
                {
                    _isHalted = value;
                    RaisePropertyChanged("IsHalted");
                }
            }
        }

        /// <summary>Gets or sets whether the connected controller has no power on its outputs.</summary>
        public bool IsPowerLess
        {
            get { return _isPowerLess; }
            set
            {
                if (!(_isPowerLess == value))
                {
                    _isPowerLess = value;
                    RaisePropertyChanged("IsPowerLess");
                }
            }
        }

        /// <summary>Gets or sets whether the connected controller runs step by step.</summary>
        public bool IsStep
        {
            get { return _isStep; }
            set
            {
                if (!(_isStep == value))
                {
                    _isStep = value;
                    RaisePropertyChanged("IsStep");
                }
            }
        }

        /// <summary>Gets or sets whether the controller may be written.</summary>
        public bool CanWriteController
        {
            get { return _canWriteController; }
            set
            {
                if (!(_canWriteController == value))
                {
                    _canWriteController = value;
                    RaisePropertyChanged("CanWriteController");
                }
            }
        }

        /// <summary>Gets or sets whether the application was started by another application.</summary>
        public bool IsLaunchedByExternalApplication
        {
            get { return _isLaunchedByExternalApplication; }
            set
            {
                if (!(_isLaunchedByExternalApplication == value))
                {
                    _isLaunchedByExternalApplication = value;
                    RaisePropertyChanged("IsLaunchedByExternalApplication");
                }
            }
        }

        /// <summary>Gets or sets whether the project may be reloaded.</summary>
        public bool AllowProjectReload
        {
            get { return _allowProjectReload; }
            set
            {
                if (!(_allowProjectReload == value))
                {
                    _allowProjectReload = value;
                    RaisePropertyChanged("AllowProjectReload");
                }
            }
        }

        /// <summary>Gets or sets whether the validation button is enabled.</summary>
        public bool IsValidationButtonEnabled
        {
            get { return _isValidationButtonEnabled; }
            set
            {
                if (!(_isValidationButtonEnabled == value))
                {
                    _isValidationButtonEnabled = value;
                    RaisePropertyChanged("IsValidationButtonEnabled");
                }
            }
        }

        /// <summary>Gets or sets whether monitored values show in hexadecimal.</summary>
        public bool AreMonitoredValuesInHexadecimal
        {
            get { return _areMonitoredValuesInHexadecimal; }
            set
            {
                if (!(_areMonitoredValuesInHexadecimal == value))
                {
                    _areMonitoredValuesInHexadecimal = value;
                    RaisePropertyChanged("AreMonitoredValuesInHexadecimal");
                }
            }
        }

        /// <summary>Gets or sets the status of the hardware configuration.</summary>
        public MessageLevel HardwareStatus
        {
            get { return _hardwareStatus; }
            set
            {
                if (!(_hardwareStatus == value))
                {
                    _hardwareStatus = value;
                    RaisePropertyChanged("HardwareStatus");
                }
            }
        }

        /// <summary>Gets or sets the status of the program.</summary>
        public MessageLevel ProgramStatus
        {
            get { return _programStatus; }
            set
            {
                if (!(_programStatus == value))
                {
                    _programStatus = value;
                    RaisePropertyChanged("ProgramStatus");
                    OnProgramStatusChanged();
                }
            }
        }

        /// <summary>Gets or sets the status of the display configuration.</summary>
        public DeviceMessageLevel DisplayStatus
        {
            get { return _displayStatus; }
            set
            {
                if (!(_displayStatus == value))
                {
                    _displayStatus = value;
                    RaisePropertyChanged("DisplayStatus");
                }
            }
        }

        /// <summary>Gets or sets the status of the global properties.</summary>
        public MessageLevel GlobalPropertiesStatus
        {
            get { return _globalPropertiesStatus; }
            set
            {
                if (!(_globalPropertiesStatus == value))
                {
                    _globalPropertiesStatus = value;
                    RaisePropertyChanged("GlobalPropertiesStatus");
                }
            }
        }

        /// <summary>Gets or sets the status of the commissioning.</summary>
        public MessageLevel CommissioningStatus
        {
            get { return _commissioningStatus; }
            set
            {
                if (!(_commissioningStatus == value))
                {
                    _commissioningStatus = value;
                    RaisePropertyChanged("CommissioningStatus");
                }
            }
        }

        /// <summary>Gets or sets whether a progress is shown.</summary>
        public bool HasProgressStatus
        {
            get { return _hasProgressStatus; }
            set
            {
                if (!(_hasProgressStatus == value))
                {
                    _hasProgressStatus = value;
                    RaisePropertyChanged("HasProgressStatus");
                }
            }
        }

        /// <summary>Gets or sets the progress value (0 to 100).</summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (!(_progressValue == value))
                {
                    _progressValue = value;
                    RaisePropertyChanged("ProgressValue");
                }
            }
        }

        /// <summary>Gets or sets the text shown with the progress.</summary>
        public string ProgressLibelle
        {
            get { return _progressLibelle; }
            set
            {
                if (!(Equals(_progressLibelle, value)))
                {
                    _progressLibelle = value;
                    RaisePropertyChanged("ProgressLibelle");
                }
            }
        }

        /// <summary>Gets or sets the culture of the application.</summary>
        public CultureInfo ApplicationCulture
        {
            get { return _applicationCulture; }
            set
            {
                if (!(Equals(_applicationCulture, value)))
                {
                    _applicationCulture = value;
                    RaisePropertyChanged("ApplicationCulture");
                }
            }
        }

        /// <summary>Gets whether connected to a controller that holds this project.</summary>
        public bool ConnectedAndSync
        {
            get { return _isConnected && _isSyncWithPlc; }
        }

        /// <summary>Gets whether the configuration may be edited (offline, no operation in progress).</summary>
        public bool CanEditConfiguration
        {
            get { return !_isConnected && !_operationInProgress; }
        }

        /// <summary>Gets whether the program may be edited (offline, or online on the same project).</summary>
        public bool CanEditProgram
        {
            get { return !_operationInProgress && (!_isConnected || _isSyncWithPlc); }
        }

        /// <summary>Gets whether symbols and comments may be edited.</summary>
        public bool CanEditMetadataObject
        {
            get { return !_operationInProgress && (!_isConnected || _isSyncWithPlc); }
        }

        /// <summary>Gets whether the functional level may be changed.</summary>
        public bool CanEditFunctionalMode
        {
            get { return !_isConnected && !_operationInProgress; }
        }

        #endregion

        #region Methods

        /// <summary>Tells the subscribers that an indexed bit value changed.</summary>
        public void RaiseBitIndexedValueChanged()
        {
            EventHandler handler = BitIndexedValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Raises PropertyChanged for the property.</summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnProgramStatusChanged()
        {
            EventHandler<ProgramStatusEventArgs> handler = ProgramStatusChanged;
            if (handler != null)
            {
                handler(this, new ProgramStatusEventArgs());
            }
        }

        #endregion
    }
}
