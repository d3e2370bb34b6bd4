/*
 * Tracks the link to a connected controller through the shared polling service and turns its state
 * into the many boolean messages, borders and status values shown by the commissioning view.
 * Events from the polling service, the hardware error service, the current project and the
 * application context re-raise batches of property notifications, with most connection work
 * marshalled to the main thread. When a connection is made, the first controller-state event
 * starts a chain of code generator queries: application compatibility, then protection flags,
 * then, for older levels, the stored device password. Each query runs either asynchronously or
 * synchronously, and each finishes by re-raising every notification. Three private flags gate
 * nearly every visible message: a pending compatibility check, a finished synchronization analysis
 * and fetched protection data. An automatic firmware update shows its progress and result through
 * three flags, and a timer hides the result message again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Most visibility properties below AND their own condition with ReadyToShow. While the poller
    /// is refreshing, an operation runs, the application is disconnected or the first analysis
    /// after connecting is not finished, those messages stay hidden and AnyError, AnyWarning and
    /// ProgramOk fall back to their not-ready values.
    /// </summary>
    public class VersioningController : BaseController<IModuleCommissioningView>
    {
        #region Properties

        /// <summary>
        /// This property equals true gives to the backup methods
        /// the possibility to successfully reload the projects stored in the customBackup forlder
        /// </summary>
        public bool IsSyncWithMetadata { get; set; }

        /// <summary>
        /// Program is in error visibility (bad hardware and graphical configuration, compilation error, syntax error, ...)
        /// </summary>
        public bool ProgramIsInErrorVisibility
        {
            // True only when the application's program status is ERROR or FATAL and the view is
            // ready. It also blocks download through CouldWrite.
            get { return ProgramIsInError && ReadyToShow; }
        }

        /// <summary>
        /// Display is in error visibility (hardware or software limits breached)
        /// </summary>
        public bool DisplayIsInErrorVisibility
        {
            get { return DisplayIsInError && ReadyToShow; }
        }

        /// <summary>
        /// Inconsistant Harwareready to show property
        /// </summary>
        public bool InconsistentHardwareVisibility
        {
            get { return InconsistentHardware && ReadyToShow; }
        }

        /// <summary>
        /// External application, read forbidden visibility
        /// </summary>
        public bool UploadForbiddenExternalAppVisibility
        {
            get { return UploadForbiddenExternalApp && ReadyToShow; }
        }

        /// <summary>
        /// Incompatible management level, upload forbidden visibility
        /// </summary>
        public bool UploadIncompatibleFunctionnalLevelVisibility
        {
            get { return UploadManagementLevelIncompatible && ReadyToShow; }
        }

        /// <summary>
        /// Incompatible catalog version, upload forbidden visibility
        /// </summary>
        public bool UploadIncompatibleCatalogVersionVisibility
        {
            // Suppressed while the management-level upload message is shown, so at most one of the
            // two upload incompatibility messages appears even when both causes hold.
            get { return UploadCatalogVersionIncompatible && !UploadManagementLevelIncompatible && ReadyToShow; }
        }

        /// <summary>
        /// Incompatible management level, upload forbidden visibility
        /// </summary>
        public bool DownloadIncompatibleFunctionnalLevelVisibility
        {
            get { return DownloadManagementLevelIncompatible && ReadyToShow; }
        }

        /// <summary>
        /// Read protected visibility
        /// </summary>
        public bool ReadProtectionVisibility
        {
            // Needs CouldRead, so it never shows for an empty controller or before protection data
            // is fetched. It also hides as soon as the project is fully synchronized, which the
            // write counterpart does not do.
            get { return CouldRead && HasReadPassword && !IsReadUnlocked && ReadyToShow && !IsFullySynchronized; }
        }

        /// <summary>
        /// Read forbidden visibility
        /// </summary>
        public bool ReadForbiddenVisibility
        {
            // Raised when the controller has protection active but no read password.
            // GetPlcAppProtection then sets IsReadForbidden, and this message replaces the
            // password prompt.
            get { return CouldRead && IsReadForbidden && ReadyToShow && !IsFullySynchronized; }
        }

        /// <summary>
        /// Write protected visibility
        /// </summary>
        public bool WriteProtectionVisibility
        {
            // Unlike the read prompt, this one stays visible even when the project is fully
            // synchronized. It disappears only once UnlockPassword marks writing as unlocked.
            get { return CouldWrite && HasWritePassword && !IsWriteUnlocked && ReadyToShow; }
        }

        /// <summary>
        /// Write forbidden visibility
        /// </summary>
        public bool WriteForbiddenVisibility
        {
            get { return CouldWrite && IsWriteForbidden && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the warning "your project is not synchronized with the Plc and can not be saved in the Plc. Download it to resolve this issue"
        /// </summary>
        public bool IsNotSynchronizedVisibility
        {
            // IsSynchronized is false while analysis is pending or the controller is empty, so an
            // empty controller shows this warning even if the poller reports it as in sync.
            get { return !IsSynchronized && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the warning "your project resets the memories of the controller"
        /// </summary>
        public bool ResetMemoriesForcedVisibility
        {
            get
            {
                // Depends on the maximum level of the monitored controller. UpdateDownloadSettings
                // reads this same property to force ResetMemories on in the project's download
                // settings.
                return ReadyToShow && !Supports.SupportsDontResetMemOnDownld(LevelMaxPlc);
            }
        }

        /// <summary>
        /// Visibility of the compare button
        /// </summary>
        public bool CompareVisibility
        {
            // Compare needs a built project, no running simulation and an allowed upload.
            // CanUpload already includes ReadyToShow and the read-protection checks.
            get { return CanViewProject && CurrentProject.IsBuilt && !ApplicationContext.IsSimuLaunched && CanUpload && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the warning "Warning : the security was not given the public key of your application. The application is not well protected
        /// </summary>
        public bool InformApplicationNotWellProtectedVisibility
        {
            get
            {
                // Shown only after protection has been configured in the project but is not
                // reported as well protected. Before configuration, the "not set" message below
                // takes over.
                return CurrentProject.GlobalProperties.ApplicationProtection.HasBeenSet && !CurrentProject.GlobalProperties.ApplicationProtection.IsWellProtected && ReadyToShow;
            }
        }

        /// <summary>
        /// Visibility of the warning "Warning : download is prevented by default while no password is given to the security mechanism"
        /// </summary>
        public bool PreventDownloadForApplicationProtectionNotSetVisibility
        {
            // HasBeenSet also appears in CouldWrite, so whenever this message is visible, download
            // is blocked as well.
            get { return !CurrentProject.GlobalProperties.ApplicationProtection.HasBeenSet && ReadyToShow; }
        }

        /// <summary>
        /// Common conditions of the blank password messages
        /// </summary>
        private bool CommonBlankPassword
        {
            // Shared part of both blank-password notices: protection is configured, the project
            // differs from the controller, and download is currently allowed.
            get { return CurrentProject.GlobalProperties.ApplicationProtection.HasBeenSet && !IsSynchronized && CanDownload && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the information "the upload protection is active with a blank password"
        /// </summary>
        public bool InformBlankUploadPassword
        {
            // Password blankness is decided by SStringHelper.IsSet on the project's upload
            // password. ProgramOk counts this notice as an OK state.
            get { return CommonBlankPassword && CurrentProject.GlobalProperties.ApplicationProtection.Active && !SStringHelper.IsSet(CurrentProject.GlobalProperties.ApplicationProtection.Password); }
        }

        /// <summary>
        /// Visibility of the information "the download protection is active with a blank password"
        /// </summary>
        public bool InformBlankDownloadPassword
        {
            // Same rule as the upload notice, applied to the download flag and the download
            // password.
            get { return CommonBlankPassword && CurrentProject.GlobalProperties.ApplicationProtection.DownloadActive && !SStringHelper.IsSet(CurrentProject.GlobalProperties.ApplicationProtection.DownloadPassword); }
        }

        /// <summary>
        /// Visibility of the warning "Warning : download unauthorized because the project was downloaded with a higher version and if the major is different, downgrading is not possible.
        /// </summary>
        public bool PreventDownloadForSecurityReasonsVisibility
        {
            // Uses the project's management level, not the controller's. Because CouldWrite
            // negates this property, a visible message also disables download.
            get { return CurrentProject.GlobalProperties.ApplicationProtection.Active && SStringHelper.IsSet(CurrentProject.GlobalProperties.ApplicationProtection.Password) && !Supports.SupportsCyberSecurityModif(CurrentProject.ManagementLevel) && ReadyToShow; }
        }

        /// <summary>
        /// Whether the Plc supports the cyber security modifications
        /// </summary>
        public bool PlcSupportsCyberSecurityModif
        {
            // Unlike the warning above, this reads the controller's maximum level (LevelMaxPlc),
            // so the view can compare what the controller supports with what the project uses.
            get { return Supports.SupportsCyberSecurityModif(LevelMaxPlc); }
        }

        /// <summary>
        /// Visibility of the warning "Your application is not sufficiently secured"
        /// </summary>
        public bool InformApplicationProtectionNotEnoughVisibility
        {
            // Covers the middle case between the two level checks: the project level supports the
            // cyber security changes but not salted passwords, while a non-empty password is
            // active.
            get { return CurrentProject.GlobalProperties.ApplicationProtection.Active && SStringHelper.IsSet(CurrentProject.GlobalProperties.ApplicationProtection.Password) && Supports.SupportsCyberSecurityModif(CurrentProject.ManagementLevel) && !Supports.SupportsSaltedPassword(CurrentProject.ManagementLevel) && ReadyToShow; }
        }

        /// <summary>
        /// Whether the Plc supports salted passwords
        /// </summary>
        public bool PlcSupportsSaltedPassword
        {
            // Also reads LevelMaxPlc, so it reflects the controller's capability rather than the
            // project's.
            get { return Supports.SupportsSaltedPassword(LevelMaxPlc); }
        }

        /// <summary>
        /// Visibility of the error "You are connecting with the Plc, In the commissionning tab in the non standard port you have no monitoring protocol enabled"
        /// </summary>
        public bool NoProtocolEnabledVisibility
        {
            get
            {
                // Not gated by ReadyToShow and based only on the project's Ethernet configuration.
                // It is true only when the CPU has Ethernet and all four listed protocols are
                // disabled. It also turns an otherwise clean state into a warning in AnyWarning.
                return CurrentProject.HardwareConfiguration.Plc.Cpu.HasEthernet &&
                       !CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ProgrammingProtocolEnabled &&
                       !CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.EthernetIpAdapterEnabled &&
                       !CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusServerEnabled &&
                       !CurrentProject.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.AutoDiscoveryProtocolEnabled;
                
            }
        }

        /// <summary>
        /// Visibility of the warning "Partial download done"
        /// </summary>
        public bool IsPartiallySynchronizedVisibility
        {
            // Synchronized with the controller while the metadata comparison reported a
            // difference. In legacy mode, metadata always counts as in sync, so this stays false.
            get { return IsPartiallySynchronized && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the check "Downloaded" next to the upload button
        /// </summary>
        public bool IsFullySynchronizedVisibility
        {
            // Checked before the backup prompt and ProgramOk, which both depend on a full
            // synchronization including metadata.
            get { return IsFullySynchronized && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the message "Please make a backup of powerless data before downloading program"
        /// </summary>
        public bool IsBackupAvailableVisibility
        {
            get
            {
                // Because of short-circuit evaluation, BackupHelper.AskDoBackup is consulted only
                // once the view is ready, fully synchronized and not in simulation.
                return ReadyToShow && IsFullySynchronized && !ApplicationContext.IsSimuLaunched && BackupHelper.AskDoBackup();
            }
        }

        /// <summary>
        /// Visibility of the "Update firmware" action button
        /// </summary>
        public bool CanUpdateFirmwareVisibility
        {
            // CanFirmwareBeUpdated is set by CheckFirmwareVersion and cleared on disconnect.
            get { return CanFirmwareBeUpdated && ReadyToShow; }
        }

        /// <summary>
        /// Visibility of the "Automatically update firmware" enabled action button
        /// </summary>
        public bool CanUpdateFirmwareConnectedInUsbVisibility
        {
            // Chooses the variant by the runtime type of the monitored CPU. A null CpuToMonitor
            // fails the type test, so it leads to the not-in-USB variant below.
            get { return (_connectionPollingService.CpuToMonitor is UsbCpuViewModel) && CanUpdateFirmwareVisibility; }
        }

        /// <summary>
        /// Visibility of the "Automatically updates firmware" which is not connected in USB
        /// </summary>
        public bool CanUpdateFirmwareConnectedNotInUsbVisibility
        {
            // Exact complement of the USB variant, so at most one of the two buttons is visible at
            // a time.
            get { return !(_connectionPollingService.CpuToMonitor is UsbCpuViewModel) && CanUpdateFirmwareVisibility; }
        }

        /// <summary>
        /// Text of the "can update firmware" main message
        /// </summary>
        public string CanUpdateFwMainMessage
        {
            get
            {
                // With no selected device the version stays null and the message is empty.
                // Otherwise the newest known firmware version for the device reference is
                // formatted into the localized text.
                var lastVersion = _connectionController.ConnectionDevicesController.SelectedDevice == null ? null : 
                                    FirmwareVersionHelper.GetLastFirmwareVersionString(_connectionController.ConnectionDevicesController.SelectedDevice.Reference);
                if (!string.IsNullOrEmpty(lastVersion))
                {
                    return string.Format(CultureInfo.CurrentCulture, 
                                LocalizationResources.CanUpdateFwMainMessage, lastVersion);
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Automatic firmware update ongoing visibility
        /// </summary>
        public bool AutoUpdateOnGoingVisibility 
        { 
            get
            {
                return _autoUpdateOngoing;
            } 
            set 
            {
                // Notifies only on a real change. AnyWarning and ProgramOk read this flag, so they
                // are refreshed together with it.
                if (value != _autoUpdateOngoing)
                {
                    _autoUpdateOngoing = value;
                    RaisePropertyChanged("AutoUpdateOnGoingVisibility");
                    RaisePropertyChanged("AnyWarning");
                    RaisePropertyChanged("ProgramOk");
                }
            }
        }

        /// <summary>
        /// Automatic firmware update done success message visibility
        /// </summary>
        public bool AutoUpdateDoneVisibility 
        { 
            get
            {
                return _autoUpdateDone;
            } 
            set 
            {
                // Same pattern as the ongoing flag. ProgramOk treats a finished, successful update
                // as OK even when the view is not ready.
                if (value != _autoUpdateDone)
                {
                    _autoUpdateDone = value;
                    RaisePropertyChanged("AutoUpdateDoneVisibility");
                    RaisePropertyChanged("AnyWarning");
                    RaisePropertyChanged("ProgramOk");
                }
            }
        }

        /// <summary>
        /// Automatic firmware update done failed message visibility
        /// </summary>
        public bool AutoUpdateFailedVisibility 
        { 
            get
            {
                return _autoUpdateFailed;
            } 
            set 
            {
                // Always set as the opposite of the done flag in AutomaticUpdateDone. While true,
                // it forces AnyWarning, as long as AnyError is false.
                if (value != _autoUpdateFailed)
                {
                    _autoUpdateFailed = value;
                    RaisePropertyChanged("AutoUpdateFailedVisibility");
                    RaisePropertyChanged("AnyWarning");
                    RaisePropertyChanged("ProgramOk");
                }
            }
        }

        /// <summary>
        /// There is an error if the Plc is not protected by the NotProtectedPlc mecanism nor with the device password
        /// </summary>
        public bool AnyError
        {
            // An error means both directions are blocked while ready. For example, an empty
            // controller (no upload) with an unbuilt project (no download) gives an error, and if
            // either direction is allowed it is only a warning.
            get { return !CanDownload && !CanUpload && ReadyToShow; }
        }

        /// <summary>
        /// There is a warning if the Plc is not protected by the NotProtectedPlc mecanism nor with the device password
        /// </summary>
        public bool AnyWarning
        {
            get
            {
                // Because && binds tighter than ||, the inner part reads as (both directions
                // allowed, synchronized, metadata in sync, some protocol enabled, no firmware
                // update) OR not ready. That "all clear" must also hold with the backup,
                // forced-reset, update-running, update-failed and two protection notices all
                // hidden. Example: ready, both allowed, synced, but a newer firmware exists, so
                // the inner part is false and a warning results. The update-running and
                // update-failed flags are not gated by ReadyToShow, so they raise a warning even
                // when not ready.
                return !AnyError &&
                       !((CanDownload && CanUpload && !IsNotSynchronizedVisibility 
                       && IsSyncWithMetadata && !NoProtocolEnabledVisibility && !CanFirmwareBeUpdated || !ReadyToShow) && !IsBackupAvailableVisibility && !ResetMemoriesForcedVisibility && !AutoUpdateOnGoingVisibility && !AutoUpdateFailedVisibility && !InformApplicationProtectionNotEnoughVisibility && !InformApplicationNotWellProtectedVisibility);
            }
        }

        /// <summary>
        /// Program is ok to read and write, project is fully synchronized
        /// </summary>
        public bool ProgramOk
        {
            get
            {
                // Errors and warnings always win over the OK border.
                if (AnyError || AnyWarning)
                    return false;
                // Reads as ((fully synced or a blank-password notice) and ready) or a successful
                // auto-update. A finished firmware update therefore shows OK even while
                // disconnected, unless an error or warning is present.
                return (IsFullySynchronized || InformBlankUploadPassword || InformBlankDownloadPassword) && ReadyToShow || AutoUpdateDoneVisibility;
            }
        }

        /// <summary>
        /// Feeds both IsSynchronized and CouldRead, so an empty controller counts as not
        /// synchronized and cannot be uploaded from. PlcStatusHelper.GetConfigurationOk is only
        /// consulted in the POWERLESS state.
        /// </summary>
        public bool IsPlcEmpty
        {
            //Either we're in CONFIGURATION PlcState, or we're in POWERLESS PlcState and the configuration is not consistent.
            //It means that a download is mandatory
            get { return _connectionPollingService.PlcState == Entities.ProjectProperties.PlcStates.CONFIGURATION || (_connectionPollingService.PlcState == Entities.ProjectProperties.PlcStates.POWERLESS && !PlcStatusHelper.GetConfigurationOk()); }
        }

        /// <summary>
        /// All four parts must hold: the metadata analysis is finished, no compatibility check is
        /// pending, the poller reports the program in sync, and the controller is not empty.
        /// </summary>
        internal bool IsSynchronized
        {
            get { return _synchronizationAnalyzed && !_needCheckAppPlcCompatibility && _connectionPollingService.IsSyncWithPlc && !IsPlcEmpty; }
        }

        /// <summary>
        /// Splits a synchronized state by the metadata comparison; the partial property below is
        /// its exact complement within IsSynchronized.
        /// </summary>
        internal bool IsFullySynchronized
        {
            get { return IsSynchronized && IsSyncWithMetadata; }
        }

        internal bool IsPartiallySynchronized
        {
            get { return IsSynchronized && !IsSyncWithMetadata; }
        }

        private bool ProgramIsInError
        {
            // Only ERROR and FATAL count; warning-level program statuses still allow download.
            get { return ApplicationContext.ProgramStatus == MessageLevel.ERROR || ApplicationContext.ProgramStatus == MessageLevel.FATAL; }
        }

        private bool DisplayIsInError
        {
            // Applies only to one specific modem reference on the serial line, combined with the
            // user-label out-of-bounds display status. For any other modem it is false.
            get { return CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration.ModemReference == "TMH2GDB" && ApplicationContext.DisplayStatus == DeviceMessageLevel.USERLABEL_OUT_OF_BOUNDS; }
        }

        private bool InconsistentHardware
        {
            // Either source is enough: the poller's own consistency check, or an ERROR or FATAL
            // hardware status in the application context.
            get { return !_connectionPollingService.IsHardwareConsistent || ApplicationContext.HardwareStatus == MessageLevel.ERROR || ApplicationContext.HardwareStatus == MessageLevel.FATAL; }
        }

        private bool CouldRead
        {
            // Reading also needs _areProtectionDataFetched. That flag is set only at the end of
            // the protection query and cleared by ResetProtection, so upload stays disabled until
            // the protection answer has arrived after each connection.
            get { return !IsPlcEmpty && !UploadForbiddenExternalApp && !UploadCatalogVersionIncompatible && !UploadManagementLevelIncompatible && _areProtectionDataFetched; }
        }

        internal bool CanUpload
        {
            get { return CouldRead && IsNotReadProtected && ReadyToShow; }
        }

        private bool CouldWrite
        {
            // Every listed condition must hold. It includes the project being built and protection
            // configured, and it excludes any program, display or hardware error, a too-high
            // project level, a security-blocked download and missing protection data.
            get { return CurrentProject.IsBuilt && !ProgramIsInError && !DisplayIsInError && CurrentProject.GlobalProperties.ApplicationProtection.HasBeenSet && !InconsistentHardware && !DownloadManagementLevelIncompatible && !PreventDownloadForSecurityReasonsVisibility && _areProtectionDataFetched; }
        }

        internal bool CanDownload
        {
            get { return CouldWrite && IsNotWriteProtected && ReadyToShow; }
        }

        private bool UploadForbiddenExternalApp
        {
            // Only an instance launched by an external application blocks upload when the hardware
            // is inconsistent. In other cases, inconsistency affects download only.
            get { return InconsistentHardware && SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication; }
        }

        public bool UploadManagementLevelIncompatible
        {
            // Relies on the declared order of ManagementLevel values. Both sides are filled from
            // the compatibility query result; until then they keep their previous values.
            get { return LevelPlcApplication > _levelMaxCompiloSmb; }
        }

        public bool HasReadPassword
        {
            get { return _hasReadPassword; }
            // Like the other protection setters, it notifies only on change. These flags are
            // written from the query continuations, which may run off the main thread in
            // asynchronous mode.
            private set { if (_hasReadPassword != value) { _hasReadPassword = value; RaisePropertyChanged("HasReadPassword"); } }
        }
        public bool IsReadForbidden
        {
            get { return _isReadForbidden; }
            private set { if (_isReadForbidden != value) { _isReadForbidden = value; RaisePropertyChanged("IsReadForbidden"); } }
        }
        public bool IsReadUnlocked
        {
            get { return _isReadUnlocked; }
            // Also refreshes the border status, because CanUpload, and through it AnyError and
            // AnyWarning, depends on this flag.
            private set { if (_isReadUnlocked != value) { _isReadUnlocked = value; RaisePropertyChanged("IsReadUnlocked"); NotifyBordersStatus(); } }
        }

        internal bool IsNotReadProtected
        {
            // A forbidden read stays blocked even though GetPlcAppProtection also marks it
            // unlocked, because both conditions must hold.
            get { return !IsReadForbidden && IsReadUnlocked; }
        }

        public bool HasWritePassword
        {
            get { return _hasWritePassword; }
            private set { if (_hasWritePassword != value) { _hasWritePassword = value; RaisePropertyChanged("HasWritePassword"); } }
        }
        public bool IsWriteForbidden
        {
            get { return _isWriteForbidden; }
            // UpdateApplicationCanWrite runs before the notification, so
            // ApplicationContext.CanWriteController is queued for update on the main thread with
            // the new state.
            private set { if (_isWriteForbidden != value) { _isWriteForbidden = value; UpdateApplicationCanWrite(); RaisePropertyChanged("IsWriteForbidden"); } }
        }
        public bool IsWriteUnlocked
        {
            get { return _isWriteUnlocked; }
            // Same as the read flag, and it also pushes the write state to the application
            // context.
            private set { if (_isWriteUnlocked != value) { _isWriteUnlocked = value; UpdateApplicationCanWrite(); RaisePropertyChanged("IsWriteUnlocked"); NotifyBordersStatus(); } }
        }
        internal bool IsNotWriteProtected
        {
            // Mirrors IsNotReadProtected for the download direction and is the value copied into
            // ApplicationContext.CanWriteController.
            get { return !IsWriteForbidden && IsWriteUnlocked; }
        }

        private bool DownloadManagementLevelIncompatible
        {
            // Compares the project's level with the controller's maximum level. When no CPU is
            // monitored, LevelMaxPlc is INVALID.
            get { return CurrentProject.ManagementLevel > LevelMaxPlc; }
        }

        private bool UploadCatalogVersionIncompatible
        {
            // Incompatible only when the controller application's catalog version is newer than
            // the maximum supported one and the management level service does not accept that
            // version as compatible.
            get { return _catalogVersionPlcApplication > _managementLevelService.GetCatalogVersionMax() && !_managementLevelService.CheckCatalogCompatibility(_catalogVersionPlcApplication); }
        }

        internal bool ReadyToShow
        {
            get
            {
                // Both _synchronizationAnalyzed and !_needCheckAppPlcCompatibility must hold, so
                // the view stays "not ready" from the moment of connection until the first
                // controller-state event and the metadata analysis have completed.
                return !_connectionPollingService.WaitForRefresh &&
                       !ApplicationContext.OperationInProgress &&
                       ApplicationContext.IsConnected &&
                       _synchronizationAnalyzed && !_needCheckAppPlcCompatibility;
            }
        }

        public string CurrentProjectLevelString
        {
            get { return _managementLevelService.GetManagementLevelNumberVersion(CurrentProject.ManagementLevel); }
        }

        public Version CatalogVersionPlcApplication
        {
            get { return _catalogVersionPlcApplication; }
        }

        /// <summary>
        /// Falls back to ManagementLevel.INVALID when no CPU is being monitored, which avoids a
        /// null dereference in the properties that use it.
        /// </summary>
        public ManagementLevel LevelMaxPlc => _connectionPollingService.CpuToMonitor?.LevelMaxPlc ?? ManagementLevel.INVALID;

        public string LevelMaxPlcString => _managementLevelService.GetManagementLevelNumberVersion(LevelMaxPlc);

        public string LevelMaxCompiloSmbString => _managementLevelService.GetManagementLevelNumberVersion(_levelMaxCompiloSmb);

        public string LevelPlcApplicationString => _managementLevelService.GetManagementLevelNumberVersion(LevelPlcApplication);

        /// <summary>
        /// Written by the compatibility continuation from index 2 of the result list; it keeps its
        /// previous value when that entry is null.
        /// </summary>
        public ManagementLevel LevelPlcApplication { get; set; }

        public bool CanFirmwareBeUpdated
        {
            get { return _canFirmwareBeUpdated; }
            // Unlike the other setters, it notifies on every assignment, even when the value does
            // not change.
            set { _canFirmwareBeUpdated = value; RaisePropertyChanged("CanFirmwareBeUpdated"); }
        }

        public bool EnoughSpaceForMatadatasSending
        {
            get { return _enoughSpaceForMatadatasSending; }
            // Selects between full and light metadata, both for the synchronization query and for
            // the checksums stored in the project.
            set { if (_enoughSpaceForMatadatasSending != value) { _enoughSpaceForMatadatasSending = value; RaisePropertyChanged("EnoughSpaceForMatadatasSending"); } }
        }
        #endregion

        #region Private attributes
        private readonly ConnectionController _connectionController;
        private readonly ConnectionPollingService _connectionPollingService;
        private readonly IManagementLevelService _managementLevelService;
        private readonly IAsyncCodeGeneratorService _codeGeneratorService;
        private readonly IHardwareErrorManagementService _hardwareErrorManagementService;

        /// <summary>
        /// Hides the firmware result message. The 5000 ms interval is overwritten in
        /// AutomaticUpdateDone, and System.Timers.Timer raises Elapsed on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer _autoUpdateDoneTimer = new System.Timers.Timer(5000);

        private bool _isReadForbidden;
        private bool _hasReadPassword;
        private bool _isWriteForbidden;
        private bool _hasWritePassword;
        /// <summary>
        /// Stays null until the compatibility query returns a non-null catalog version.
        /// </summary>
        private Version _catalogVersionPlcApplication = null;
        private ManagementLevel _levelMaxCompiloSmb;
        /// <summary>
        /// Set when a connection opens or CheckPasswordAtPlcStateChanged runs, and cleared by the
        /// next PlcState event, which then starts the controller queries. While it is set,
        /// ReadyToShow and IsSynchronized are false.
        /// </summary>
        private bool _needCheckAppPlcCompatibility;
        /// <summary>
        /// False while the metadata comparison for the current connection is still pending. It is
        /// set to true on disconnect, in legacy mode, when out of sync, or in the metadata
        /// callback, and it is cleared by LockPassword.
        /// </summary>
        private bool _synchronizationAnalyzed;

        private bool _isReadUnlocked;
        private bool _isWriteUnlocked;
        /// <summary>
        /// Filled only by GetPlcAppPassword and emptied by ResetProtection.
        /// IsCorrectPasswordOldVersion checks user input against it.
        /// </summary>
        private string _devicePassword;
        /// <summary>
        /// Gate for CouldRead and CouldWrite; set after each protection answer and cleared on
        /// disconnect or reset.
        /// </summary>
        private bool _areProtectionDataFetched;
        private bool _canFirmwareBeUpdated;
        private bool _autoUpdateOngoing;
        private bool _autoUpdateDone;
        private bool _autoUpdateFailed;
        private bool _enoughSpaceForMatadatasSending;

        #endregion

        /// <summary>
        /// Resolves its services from the service locator and the polling singleton, then
        /// subscribes to all events immediately. Callers must use UnsubscribeAllEventHandlers to
        /// detach before discarding the instance.
        /// </summary>
        public VersioningController(ConnectionController connectionController)
        {
            _connectionController = connectionController;
            _connectionPollingService = ConnectionPollingService.Instance;
            _codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
            _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            _hardwareErrorManagementService = ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>();

            // The timer handler hides the firmware result message once the interval has elapsed.
            _autoUpdateDoneTimer.Elapsed += AutoUpdateMessageVisibility;
            SubscribeAllEventHandlers();
        }

        #region Event handler
        /// <summary>
        /// Fires when a modification to the hardware configuration is made in the hardwareView
        /// </summary>
        private void ConnectionStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            // WaitForRefresh changes are handled directly on the raising thread and only re-raise
            // notifications. Every other property change is queued to the main thread.
            if (e.PropertyName != "WaitForRefresh") //special cases because it's regularly updated
            {
                // The lambda captures e, so the property name is read later on the main thread,
                // when the action runs.
                Action action = () =>
                {
                    switch (e.PropertyName)
                    {
                        // Reacts only while both the application and the poller consider
                        // themselves connected, mirroring RUN, HALT and POWERLESS into the
                        // application context.
                        case "PlcState":
                            RaisePropertyChanged("IsPlcEmpty");
                            if (ApplicationContext.IsConnected && _connectionPollingService.IsConnected)
                            {
                                ApplicationContext.IsRunning = _connectionPollingService.PlcState == PlcStates.RUN;
                                ApplicationContext.IsHalted = _connectionPollingService.PlcState == PlcStates.HALT;
                                ApplicationContext.IsPowerLess = _connectionPollingService.PlcState == PlcStates.POWERLESS;
                                // The pending flag limits the fetch to the first PlcState event
                                // after connecting or after CheckPasswordAtPlcStateChanged. It is
                                // cleared before the queries so later state changes do not repeat
                                // them.
                                if (_needCheckAppPlcCompatibility)
                                {
                                    _needCheckAppPlcCompatibility = false;
                                    if (_connectionPollingService.IsConnected)
                                    {
                                        if (_connectionPollingService.PlcState != PlcStates.CONFIGURATION)
                                        {
                                            // Asynchronous by default; its continuation chains to
                                            // the protection and, if needed, the password queries.
                                            GetPlcDatas();
                                        }
                                        else
                                        {
                                            // A controller in CONFIGURATION state has no
                                            // application, so protection is cleared and both
                                            // directions are locked instead of querying.
                                            ApplicationContext.IsRunning = false;
                                            ResetProtection();
                                            LockPassword();
                                            NotifyBordersStatus();
                                        }
                                    }
                                    // Runs in both branches. In the CONFIGURATION state, its
                                    // continuation leaves every protection flag false, which
                                    // unlocks reading and writing.
                                    GetPlcAppProtection();
                                }
                                // Only ever switches ResetMemories on, and only when the
                                // controller cannot keep memories on download.
                                UpdateDownloadSettings();
                            }
                            break;
                        case "IsConnected":
                            // On connect, the compatibility check becomes pending and the analysis
                            // restarts. On disconnect, the analysis counts as finished, so nothing
                            // waits on it.
                            _needCheckAppPlcCompatibility = _connectionPollingService.IsConnected;
                            _synchronizationAnalyzed = !_connectionPollingService.IsConnected;
                            if (!_connectionPollingService.IsConnected)
                            {
                                ApplicationContext.IsRunning = false;
                                ResetProtection();
                                // ResetProtection clears the protection data and flags, and
                                // LockPassword locks both directions and resets the analysis flag.
                                // A new connection therefore always starts from a locked state.
                                LockPassword();
                                
                                CanFirmwareBeUpdated = false;
                            }
                            else //The connection has just been established
                            {
                                // Null-safe through the selected device and its firmware version;
                                // with either one missing, the flag is false.
                                ApplicationContext.IsStep1Firmware = _connectionController.ConnectionDevicesController.SelectedDevice != null && _connectionController.ConnectionDevicesController.SelectedDevice.FirmwareVersion != null && _connectionController.ConnectionDevicesController.SelectedDevice.FirmwareVersion.IsStep1;
                                //Any Automatic Firmware Update should be forgotten at this moment:
                                _autoUpdateDoneTimer.Stop();
                                AutoUpdateOnGoingVisibility = false;
                                AutoUpdateDoneVisibility = false;
                                AutoUpdateFailedVisibility = false;
                                
                                // LevelMaxPlc comes from the newly monitored CPU, so its text and
                                // the forced-reset warning are refreshed.
                                RaisePropertyChanged("LevelMaxPlcString");
                                RaisePropertyChanged("ResetMemoriesForcedVisibility");
                            }

                            // Forwarded for both connect and disconnect, with the second argument
                            // passed as false.
                            _connectionController.SetIsConnected(_connectionPollingService.IsConnected, false);
                            break;
                        case "IsSyncWithPlc":
                            // Compares against the application context copy before it is updated
                            // below. The fetch therefore runs only on a transition to "in sync",
                            // and this order must be kept.
                            if (ApplicationContext.IsSyncWithPlc != _connectionPollingService.IsSyncWithPlc && _connectionPollingService.IsSyncWithPlc)
                            {
                                GetPlcDatas(false);
                            }

                            // The metadata analysis happens once per connection, or again after
                            // LockPassword resets the flag.
                            if (!_synchronizationAnalyzed)
                            {
                                // Device is suitable for partial download
                                if (Supports.SupportsPartiallySync(CurrentProject.ManagementLevel))
                                {
                                    // Check if plc is synchronized with Metadata
                                    if (_connectionPollingService.IsSyncWithPlc)
                                    {
                                        // Asynchronous. _synchronizationAnalyzed stays false until
                                        // GetPlcSynchronizationWithMetadataCallback sets it, so
                                        // messages stay hidden until then.
                                        GetPlcSynchronizationWithMetadata();
                                    }
                                    else
                                    {
                                        // Out of sync, there is nothing to compare, so the
                                        // analysis is considered finished and IsSyncWithMetadata
                                        // keeps its value.
                                        _synchronizationAnalyzed = true;
                                    }
                                }
                                else // legacy mode, metadata are not downloaded, they are always considered in sync.
                                {
                                    // Without partial-sync support, the metadata counts as always
                                    // in sync, so a synchronized project becomes fully
                                    // synchronized at once.
                                    _synchronizationAnalyzed = true;
                                    IsSyncWithMetadata = true;
                                }
                            }

                            if (ApplicationContext.IsSyncWithPlc != _connectionPollingService.IsSyncWithPlc)
                            {
                                // Done only on an actual change, and only after the fetch decision
                                // above.
                                ApplicationContext.IsSyncWithPlc = _connectionPollingService.IsSyncWithPlc;
                                if (ApplicationContext.IsSyncWithPlc)
                                {
                                    // When the program has just become synchronized, the project
                                    // stores the checksum of the full or light metadata program,
                                    // chosen by the available space.
                                    if (EnoughSpaceForMatadatasSending)
                                        CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadataProgram(CurrentProject));
                                    else
                                        CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadataProgram(CurrentProject));
                                }

                                // Switches monitoring of the watch lists on or off with the new
                                // synchronization state.
                                WatchListHelper.Instance.UpdateMonitorProgram(ApplicationContext.IsSyncWithPlc);
                            }
                            break;
                        case "IsHardwareConsistent":
                            RaisePropertyChanged("InconsistentHardware");
                            break;
                    }
                    
                    // After every handled change, all messages and borders are re-raised and WPF
                    // commands re-query their CanExecute state.
                    InvalidateCommand();

                    if (AttachedView != null)
                    {
                        // Returns focus to the attached view, if one is present.
                        AttachedView.SetFocus();
                    }
                };

                AsyncHelper.ExecuteActionInMainThread(action);
            }
            else //(_connectionPollingService.WaitForRefresh)
            {
                NotifyMessagesVisibility();
                NotifyBordersStatus();
            }
        }

        private void PlcViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised for a change in the hardware error list, because InconsistentHardware and its
            // message depend on the hardware status.
            if (e.PropertyName.Equals("GlobalErrors"))
                RaisePropertyChanged("InconsistentHardware");
        }

        private void OnPropertyChangedCurrentProject(object sender, PropertyChangedEventArgs e)
        {
            // Only the management level changes the displayed project level text.
            if (e.PropertyName.Equals("ManagementLevel"))
                RaisePropertyChanged("CurrentProjectLevelString");
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("OperationInProgress"))
            {
                // An operation starting or ending flips ReadyToShow, so every message and the
                // borders must be recomputed.
                NotifyMessagesVisibility();
                NotifyBordersStatus();
            }
            else if (e.PropertyName.Equals("ProgramStatus"))
            {
                RaisePropertyChanged("ProgramIsInError");
            }
            else if (e.PropertyName.Equals("HardwareStatus"))
            {
                RaisePropertyChanged("InconsistentHardware");
            }
            else if (e.PropertyName.Equals("DisplayStatus"))
            {
                RaisePropertyChanged("DisplayIsInError");
            }
        }
        #endregion

        /// <summary>
        /// Also called on every PlcState event while connected. A value forced on here is never
        /// switched back by this controller.
        /// </summary>
        private void UpdateDownloadSettings()
        {
            //Additional protections (only done for Programs)
            if (ResetMemoriesForcedVisibility)
            {
                CurrentProject.GlobalProperties.DownloadSettings.ResetMemories = true;
            }
        }

        /// <summary>
        /// Does not touch the unlock flags; LockPassword does that and is called right after this
        /// wherever a connection ends.
        /// </summary>
        public void ResetProtection()
        {
            _devicePassword = string.Empty;
            _areProtectionDataFetched = false;
            IsReadForbidden = false;
            HasReadPassword = false;
            IsWriteForbidden = false;
            HasWritePassword = false;
        }

        /// <summary>
        /// Returns false if either password is empty. Otherwise it compares both after lower-casing
        /// with the current UI culture, so "Abc" and "aBC" match.
        /// </summary>
        public bool IsCorrectPasswordOldVersion(string password)
        {
            return !string.IsNullOrEmpty(_devicePassword) && !string.IsNullOrEmpty(password) && _devicePassword.ToLower(CultureInfo.CurrentUICulture).Equals(password.ToLower(CultureInfo.CurrentUICulture));
        }

        /// <summary>
        /// Subscribe to all necessary event handlers
        /// </summary>
        public void SubscribeAllEventHandlers()
        {
            //Fires when a modification to the hardware configuration is made in the hardwareView
            _connectionPollingService.PropertyChanged += ConnectionStatusChanged;

            // Subscribing again without unsubscribing would add second handlers, and the
            // constructor already subscribes once.
            _hardwareErrorManagementService.PlcViewModel.PropertyChanged += PlcViewModelOnPropertyChanged;//subscription to checks errors

            CurrentProject.PropertyChanged += OnPropertyChangedCurrentProject;
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;
        }

        /// <summary>
        /// Unsubscribe to all event handlers
        /// </summary>
        public void UnsubscribeAllEventHandlers()
        {
            //Fires when a modification to the hardware configuration is made in the hardwareView
            _connectionPollingService.PropertyChanged -= ConnectionStatusChanged;

            // Must detach exactly the handlers added in SubscribeAllEventHandlers.
            _hardwareErrorManagementService.PlcViewModel.PropertyChanged -= PlcViewModelOnPropertyChanged;

            CurrentProject.PropertyChanged -= OnPropertyChangedCurrentProject;
            ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;
        }

        /// <summary>
        /// Raises the three border properties, then derives the commissioning status. Error takes
        /// precedence over warning, and both require a connection or a running simulation;
        /// otherwise the status is SUCCESS.
        /// </summary>
        public void NotifyBordersStatus()
        {
            RaisePropertyChanged("ProgramOk");
            RaisePropertyChanged("AnyError");
            RaisePropertyChanged("AnyWarning");
            if (AnyError && (ApplicationContext.IsConnected || ApplicationContext.IsSimuLaunched))
            {
                ApplicationContext.CommissioningStatus = MessageLevel.ERROR;
            }
            else if (AnyWarning && (ApplicationContext.IsConnected || ApplicationContext.IsSimuLaunched))
            {
                ApplicationContext.CommissioningStatus = MessageLevel.WARNING;
            }
            else
                ApplicationContext.CommissioningStatus = MessageLevel.SUCCESS;
        }

        /// <summary>
        /// Re-raises every message property at once, because each one is computed on read and none
        /// notifies on its own.
        /// </summary>
        public void NotifyMessagesVisibility()
        {
            RaisePropertyChanged("ProgramIsInErrorVisibility");
            RaisePropertyChanged("DisplayIsInErrorVisibility");
            RaisePropertyChanged("ReadProtectionVisibility");
            RaisePropertyChanged("ReadForbiddenVisibility");
            RaisePropertyChanged("WriteProtectionVisibility");
            RaisePropertyChanged("WriteForbiddenVisibility");
            RaisePropertyChanged("InconsistentHardwareVisibility");
            RaisePropertyChanged("UploadForbiddenExternalAppVisibility");
            RaisePropertyChanged("UploadIncompatibleFunctionnalLevelVisibility");
            RaisePropertyChanged("UploadIncompatibleCatalogVersionVisibility");
            RaisePropertyChanged("DownloadIncompatibleFunctionnalLevelVisibility");
            RaisePropertyChanged("IsNotSynchronizedVisibility");
            RaisePropertyChanged("IsPartiallySynchronizedVisibility");
            RaisePropertyChanged("IsFullySynchronizedVisibility");
            RaisePropertyChanged("CanUpdateFirmwareVisibility");
            RaisePropertyChanged("CanUpdateFirmwareConnectedInUsbVisibility");
            RaisePropertyChanged("CanUpdateFirmwareConnectedNotInUsbVisibility");
            RaisePropertyChanged("CanUpdateFwMainMessage");
            RaisePropertyChanged("AutoUpdateOnGoingVisibility");
            RaisePropertyChanged("AutoUpdateDoneVisibility");
            RaisePropertyChanged("AutoUpdateFailedVisibility");
            RaisePropertyChanged("IsNotDownloadOnly");
            RaisePropertyChanged("CompareVisibility");
            RaisePropertyChanged("InformApplicationNotWellProtectedVisibility");
            RaisePropertyChanged("PreventDownloadForApplicationProtectionNotSetVisibility");
            RaisePropertyChanged("PreventDownloadForSecurityReasonsVisibility");
            RaisePropertyChanged("PlcSupportsCyberSecurityModif");
            RaisePropertyChanged("ResetMemoriesForcedVisibility");
            RaisePropertyChanged("InformApplicationProtectionNotEnoughVisibility");
            RaisePropertyChanged("PlcSupportsSaltedPassword");
            RaisePropertyChanged("IsBackupAvailableVisibility");
            RaisePropertyChanged("NoProtocolEnabledVisibility");
            RaisePropertyChanged("InformBlankUploadPassword");
            RaisePropertyChanged("InformBlankDownloadPassword");
        }
        
        public void ClearErrorsInHardwareView()
        {
            // Delegates clearing to the hardware error management service; its error-list change
            // then comes back through PlcViewModelOnPropertyChanged.
            _hardwareErrorManagementService.ClearGlobalHardwareError();
        }

        /// <summary>
        /// Only arms the pending flag. The actual re-query happens on the next PlcState event, and
        /// ReadyToShow is false in the meantime.
        /// </summary>
        public void CheckPasswordAtPlcStateChanged()
        {
            if (ApplicationContext.IsConnected && _connectionPollingService.IsConnected)
            {
                _needCheckAppPlcCompatibility = true;
            }
        }

        /// <summary>
        /// Skipped during simulation and for an unknown firmware version. When no newer firmware is
        /// registered (lastFw is null), the current flag is left unchanged.
        /// </summary>
        public void CheckFirmwareVersion()
        {
            //Check if a firmware update is necessary
            if (!ApplicationContext.IsSimuLaunched)
            {
                // Assumes a monitored CPU and a selected device are both present.
                var firmwareVersion = _connectionPollingService.CpuToMonitor.FirmwareVersion;
                if (!firmwareVersion.Unknown)
                {
                    //Get the last firmware version for this CPU
                    var lastFw = FirmwareVersionHelper.GetLastFirmwareVersion(_connectionController.ConnectionDevicesController.SelectedDevice.Reference);
                    if (lastFw != null)
                    {
                        // True only when the registered firmware is strictly newer than the one on
                        // the controller.
                        CanFirmwareBeUpdated = lastFw > firmwareVersion;
                    }
                }
            }
        }

        /// <summary>
        /// The firmware file is looked up by the device reference first. If that gives nothing and
        /// the device is a USB CPU, the lookup is tried again with its key.
        /// </summary>
        public void AutomaticallyUpdateFirmware()
        {
            var controller = _connectionController.ConnectionDevicesController.SelectedDevice;
            var fileName = FirmwareVersionHelper.GetLastFirmwareFullName(controller.Reference);
            if (string.IsNullOrEmpty(fileName))
            {
                //Try for debug purpose on unregistered products
                var cpu = controller as UsbCpuViewModel;
                if (cpu != null)
                {
                    fileName = FirmwareVersionHelper.GetLastFirmwareFullName(cpu.Key);
                }
            }

            // Starts the update with AutomaticUpdateDone as the completion callback. The ongoing
            // flag is set right after the call.
            FirmwareUpdateHelper.Update(fileName, AutomaticUpdateDone, null);
            AutoUpdateOnGoingVisibility = true;
        }

        private void AutomaticUpdateDone(object sender, EventArgs e)
        {
            // Ignored unless an update is still marked as running. A reconnection clears that
            // mark, so a late completion then changes nothing.
            if (AutoUpdateOnGoingVisibility)
            {
                AutoUpdateOnGoingVisibility = false;
                var process = sender as Process;
                // Success requires the sender to be a Process that has exited with code 0. Any
                // other outcome, including a non-process sender, counts as failure.
                AutoUpdateDoneVisibility = process != null && process.HasExited && process.ExitCode == 0;
                AutoUpdateFailedVisibility = !AutoUpdateDoneVisibility;
                // A success message stays 5 seconds and a failure message 7 seconds before the
                // timer hides it.
                _autoUpdateDoneTimer.Interval = AutoUpdateDoneVisibility ? 5000 : 7000; //Message will disappear. Timer reset very low to let enough time on slow Pc to reboot the Plc after firmware update
                _autoUpdateDoneTimer.Start();
            }
        }

        private void AutoUpdateMessageVisibility(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer makes it fire only once per update result.
            _autoUpdateDoneTimer.Stop();
            AutoUpdateDoneVisibility = false;
            AutoUpdateFailedVisibility = false;
        }

        private void UpdateApplicationCanWrite()
        {
            // Queued to the main thread, because the protection setters may run on a callback
            // thread.
            AsyncHelper.ExecuteActionInMainThread(() => ApplicationContext.CanWriteController = IsNotWriteProtected);
        }

        private void InvalidateCommand()
        {
            // Re-raises all messages and borders, then makes WPF re-evaluate command availability.
            NotifyMessagesVisibility();
            NotifyBordersStatus();
            CommandManager.InvalidateRequerySuggested();
        }

        public void LockPassword()
        {
            // Clearing the analysis flag makes the next IsSyncWithPlc event run the metadata
            // comparison again.
            _synchronizationAnalyzed = false;
            IsReadUnlocked = false;
            IsWriteUnlocked = false;
        }

        /// <summary>
        /// Upload and download device passwords unlock reading and writing respectively. Any other
        /// password type throws InvalidOperationException.
        /// </summary>
        public void UnlockPassword(PasswordType type)
        {
            if (type == PasswordType.DEVICE_UPLOAD)
            {
                IsReadUnlocked = true;
            }
            else if (type == PasswordType.DEVICE_DOWNLOAD) //This check is made for development purpose only
            {
                IsWriteUnlocked = true;
            }
            else throw new InvalidOperationException("Bad password type");
        }

        /// <summary>
        /// Gets all the informations about the PLC : cpu type, network informations, soft and hard version, etc
        /// </summary>
        /// <param name="synchronous"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void GetPlcDatas(bool synchronous = false)
        {
            // Only the compatibility query is started here; protection and password follow from
            // its continuation.
            GetPlcAppCompatibility(synchronous);
        }

        private void GetPlcAppCompatibility(bool synchronous)
        {
            #region This action will be assign to the EndGetPlcAppCompatibility of codeGeneratorWorker

            // The result list is read by position: 0 is the catalog version, 2 the application
            // level and 3 the compiler's maximum level, and entry 1 is only used when logging a
            // future level. Null entries leave the previous values in place.
            Action<IAsyncResult> continueAction = (t) =>
            {
                ActionResult actionResult = _codeGeneratorService.EndGetPlcAppCompatibility(t);
                AsyncHelper.TestActionResult(actionResult, false);
                
                var listOfValues = (List<object>)actionResult.Result;
                if (listOfValues != null)
                {
                    if (listOfValues[0] != null)
                    {
                        _catalogVersionPlcApplication = (Version)listOfValues[0];
                        this.LogInfo(string.Format("Catalog version in compilator : {0}", _catalogVersionPlcApplication));
                    }

                    if (listOfValues[2] != null)
                    {
                        LevelPlcApplication = (ManagementLevel)listOfValues[2];
                        RaisePropertyChanged("LevelPlcApplicationString");
                        //post condition here
                        if (Supports.IsFromTheFuture(LevelPlcApplication))
                        {
                            // Logs entry 1 of the result list, cast to ushort, when the
                            // application level is newer than this software knows.
                            this.LogError(NonLocalized.ManagementLevelFromTheFutureException, (ushort)listOfValues[1]);
                        }
                        this.LogInfo(string.Format("Level of the application in PLC : {0}", LevelPlcApplication));
                    }

                    if (listOfValues[3] != null)
                    {
                        _levelMaxCompiloSmb = (ManagementLevel)listOfValues[3];
                        RaisePropertyChanged("LevelMaxCompiloSmbString");
                        this.LogInfo(string.Format("Max level compilator : {0}", _levelMaxCompiloSmb));
                    }
                }
                // Chains the protection query with the same synchronous mode, so the whole chain
                // runs either blocking or on callbacks.
                GetPlcAppProtection(synchronous);
                InvalidateCommand();
            };

            #endregion

            // In asynchronous mode, the callback runs the continuation. In synchronous mode, the
            // callback does nothing, and this thread waits on the handle and runs the continuation
            // itself, so it never runs twice.
            var asyncResult = _codeGeneratorService.BeginGetPlcAppCompatibility(
                                                    t => { if (!synchronous) continueAction(t); }, null);
            if (synchronous)
            {
                asyncResult.AsyncWaitHandle.WaitOne();
                continueAction(asyncResult);
            }
        }

        private void GetPlcAppProtection(bool synchronous = false)
        {
            Action<IAsyncResult> continueAction = (t) =>
            {
                ActionResult actionResult = _codeGeneratorService.EndGetPlcAppProtection(t);
                AsyncHelper.TestActionResult(actionResult, false);

                var isProtectionActive = false;
                var hasReadPassword = false;
                var hasWritePassword = false;
                var isDownloadActive = false;
                // In the CONFIGURATION state, the answer is ignored and all flags stay false, so
                // both directions end up unlocked and not forbidden. Otherwise, entries 0 to 3 are
                // protection active, read password, download active and write password.
                if (_connectionPollingService.PlcState != PlcStates.CONFIGURATION)
                {
                    var prot = actionResult.Result as List<bool>;
                    isProtectionActive = prot[0];
                    hasReadPassword = prot[1];
                    hasWritePassword = prot[3];
                    isDownloadActive = prot[2];
                }

                // Active with a password: it requires a password and keeps the current unlock
                // state, which is false after LockPassword. Active without a password: reading is
                // forbidden. Inactive: reading is free and unlocked.
                if (isProtectionActive)
                {
                    if (hasReadPassword)
                    {
                        IsReadForbidden = false;
                        HasReadPassword = true;
                    }
                    else
                    {
                        IsReadForbidden = true;
                        HasReadPassword = false;
                        IsReadUnlocked = true;
                    }
                }
                else
                {
                    IsReadForbidden = false;
                    HasReadPassword = false;
                    IsReadUnlocked = true;
                }

                // Same three cases as reading, driven by the download-active flag and the write
                // password.
                if (isDownloadActive)
                {
                    if (hasWritePassword)
                    {
                        IsWriteForbidden = false;
                        HasWritePassword = true;
                    }
                    else
                    {
                        IsWriteForbidden = true;
                        HasWritePassword = false;
                        IsWriteUnlocked = true;
                    }
                }
                else
                {
                    IsWriteForbidden = false;
                    HasWritePassword = false;
                    IsWriteUnlocked = true;
                }

                // The old device password is fetched only when neither the controller's maximum
                // level nor the application's level supports the cyber security changes.
                if (!Supports.SupportsCyberSecurityModif(LevelMaxPlc) && !Supports.SupportsCyberSecurityModif(LevelPlcApplication))
                {
                    GetPlcAppPassword(synchronous);
                }
                // Set right after the password query has started. In asynchronous mode, the
                // password may arrive after protection data already counts as fetched.
                _areProtectionDataFetched = true;
                InvalidateCommand();
            };

            var asyncResult = _codeGeneratorService.BeginGetPlcAppProtection(
                                                    t => { if (!synchronous) continueAction(t); }, null);
            if (synchronous)
            {
                asyncResult.AsyncWaitHandle.WaitOne();
                continueAction(asyncResult);
            }
        }

        /// <summary>
        /// Called to get the 'old' password stored in the controller
        /// This is done at connection, because this information is also used during upload
        /// </summary>
        /// <param name="synchronous"></param>
        private void GetPlcAppPassword(bool synchronous)
        {
            Action<IAsyncResult> continueAction = (t) =>
            {
                ActionResult actionResult = _codeGeneratorService.EndGetPlcAppPassword(t);
                AsyncHelper.TestActionResult(actionResult, false);
                // On failure, _devicePassword keeps its previous value, which is empty after
                // ResetProtection.
                if (actionResult.Success)
                {
                    _devicePassword = (string)actionResult.Result;
                }
                // Overrides the read flags from the protection query. A non-empty old password
                // locks reading until UnlockPassword is called, and an empty one unlocks it.
                HasReadPassword = !string.IsNullOrEmpty(_devicePassword);
                IsReadUnlocked = !HasReadPassword;
                InvalidateCommand();
            };

            var asyncResult = _codeGeneratorService.BeginGetPlcAppPassword(PasswordType.DEVICE_UPLOAD,
                                                    t => { if (!synchronous) continueAction(t); }, null);
            if (synchronous)
            {
                asyncResult.AsyncWaitHandle.WaitOne();
                continueAction(asyncResult);
            }
        }

        private void GetPlcSynchronizationWithMetadata()
        {
            // The metadata sent for comparison is the full set when there is enough space, and the
            // light set otherwise. The checksums in the callback follow the same choice.
            if (EnoughSpaceForMatadatasSending)
            {
                _codeGeneratorService.BeginGetPlcSynchronizationWithMetadata(
                    MetadatasHelper.BuildMetadata(CurrentProject), GetPlcSynchronizationWithMetadataCallback, null);
            }
            else
            {
                _codeGeneratorService.BeginGetPlcSynchronizationWithMetadata(
                    MetadatasHelper.BuildLightMetadatas(CurrentProject), GetPlcSynchronizationWithMetadataCallback, null);
            }
        }

        private void GetPlcSynchronizationWithMetadataCallback(IAsyncResult iAr)
        {
            ActionResult actionResult = _codeGeneratorService.EndGetPlcSynchronizationWithMetadata(iAr);
            AsyncHelper.TestActionResult(actionResult, false);
            // IsSyncWithMetadata is a plain auto-property without a notification, so the
            // InvalidateCommand at the end is what refreshes the view.
            IsSyncWithMetadata = (bool)actionResult.Result;

            // Marks the analysis finished whatever the result, which lets ReadyToShow become true.
            _synchronizationAnalyzed = true;
            if (IsSyncWithMetadata)
            {
                // When in sync, the project stores checksums of the metadata and metadata program
                // built from its current state, using the same full or light choice as the query.
                if (EnoughSpaceForMatadatasSending)
                {
                    CurrentProject.MetadataChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadata(CurrentProject));
                    CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildMetadataProgram(CurrentProject));
                }
                else
                {
                    CurrentProject.MetadataChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadatas(CurrentProject));
                    CurrentProject.MetadataProgramChecksum = CodeGeneratorHelper.ComputeChecksum(MetadatasHelper.BuildLightMetadataProgram(CurrentProject));
                }
            }
            InvalidateCommand();
        }
    }
}
