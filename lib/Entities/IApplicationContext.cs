using System;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// State of the application around the project: link with the controller or the simulator,
    /// operation in progress, statuses of each part and what may be edited.
    /// </summary>
    public interface IApplicationContext : INotifyPropertyChanged
    {
        /// <summary>Raised when the program status changes.</summary>
        event EventHandler<ProgramStatusEventArgs> ProgramStatusChanged;

        /// <summary>Raised when an indexed bit value changed while monitoring.</summary>
        event EventHandler BitIndexedValueChanged;

        /// <summary>Gets or sets whether the application is connected to a controller or the simulator.</summary>
        bool IsConnected { get; set; }

        /// <summary>Gets or sets whether the simulator runs.</summary>
        bool IsSimuLaunched { get; set; }

        /// <summary>Gets or sets whether the connected controller runs a first-step firmware.</summary>
        bool IsStep1Firmware { get; set; }

        /// <summary>Gets or sets whether a long operation (build, download …) is in progress.</summary>
        bool OperationInProgress { get; set; }

        /// <summary>Gets or sets whether the project is the one in the connected controller.</summary>
        bool IsSyncWithPlc { get; set; }

        /// <summary>Gets or sets whether the connected controller runs.</summary>
        bool IsRunning { get; set; }

        /// <summary>Gets or sets whether the connected controller is halted.</summary>
        bool IsHalted { get; set; }

        /// <summary>Gets or sets whether the connected controller has no power on its outputs.</summary>
        bool IsPowerLess { get; set; }

        /// <summary>Gets or sets whether the connected controller runs step by step.</summary>
        bool IsStep { get; set; }

        /// <summary>Gets or sets whether the controller may be written.</summary>
        bool CanWriteController { get; set; }

        /// <summary>Gets or sets whether the application was started by another application.</summary>
        bool IsLaunchedByExternalApplication { get; set; }

        /// <summary>Gets or sets whether the project may be reloaded.</summary>
        bool AllowProjectReload { get; set; }

        /// <summary>Gets or sets whether the validation button is enabled.</summary>
        bool IsValidationButtonEnabled { get; set; }

        /// <summary>Gets or sets whether monitored values show in hexadecimal.</summary>
        bool AreMonitoredValuesInHexadecimal { get; set; }

        /// <summary>Gets whether connected to a controller that holds this project.</summary>
        bool ConnectedAndSync { get; }

        /// <summary>Gets whether the configuration may be edited (offline, no operation in progress).</summary>
        bool CanEditConfiguration { get; }

        /// <summary>Gets whether the program may be edited (offline, or online on the same project).</summary>
        bool CanEditProgram { get; }

        /// <summary>Gets whether symbols and comments may be edited.</summary>
        bool CanEditMetadataObject { get; }

        /// <summary>Gets whether the functional level may be changed.</summary>
        bool CanEditFunctionalMode { get; }

        /// <summary>Gets or sets the status of the hardware configuration.</summary>
        MessageLevel HardwareStatus { get; set; }

        /// <summary>Gets or sets the status of the program.</summary>
        MessageLevel ProgramStatus { get; set; }

        /// <summary>Gets or sets the status of the display configuration.</summary>
        DeviceMessageLevel DisplayStatus { get; set; }

        /// <summary>Gets or sets the status of the global properties.</summary>
        MessageLevel GlobalPropertiesStatus { get; set; }

        /// <summary>Gets or sets the status of the commissioning.</summary>
        MessageLevel CommissioningStatus { get; set; }

        /// <summary>Gets or sets whether a progress is shown.</summary>
        bool HasProgressStatus { get; set; }

        /// <summary>Gets or sets the progress value (0 to 100).</summary>
        double ProgressValue { get; set; }

        /// <summary>Gets or sets the text shown with the progress.</summary>
        string ProgressLibelle { get; set; }

        /// <summary>Gets or sets the culture of the application.</summary>
        CultureInfo ApplicationCulture { get; set; }

        /// <summary>Tells the subscribers that an indexed bit value changed.</summary>
        void RaiseBitIndexedValueChanged();
    }
}
