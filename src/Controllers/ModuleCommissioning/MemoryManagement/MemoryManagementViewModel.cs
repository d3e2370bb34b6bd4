/*
 * Drives a memory-management panel where the user picks an action (backup, restore, erase archive,
 * create image, read image), a location (image path or SD card) and the parts to act on (firmware,
 * program, memories, log file, post-configuration). Changing ActionType, LocationFileType or
 * PathFile runs CheckFileTree, which inspects the connected CPU and the file system to set the
 * "found" flags and tooltips. ActivateOptions then sets the checkboxes from those flags. The
 * Enable, visibility and protection properties are computed from the same private fields and
 * refreshed by raising change notifications. CheckFileTree must run before ActivateOptions,
 * because ActivateOptions reads the flags it computes. Memory bit and word ranges are kept as
 * strings and validated through IDataErrorInfo against MemoryBitMax and MemoryWordMax.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.MemoryManagement;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.MemoryManagement
{
    /// <summary>
    /// Holds the current selection in private fields. Every bound value is surfaced through
    /// OnCleanPropertyChanged, so computed properties only refresh in the view when a setter or
    /// helper raises their names explicitly.
    /// </summary>
    public class MemoryManagementViewModel : DirtyViewModelBase, IDataErrorInfo, IDisposable
    {
        #region Properties

        #region Private members

        private MemoryActionTypeEnum _actionType;
        private LocationFileTypeEnum _locationFileType;
        private string _pathFile;
        private string _firmwarePathFile;
        private bool _actionOnFirmware;
        private bool _actionOnProgram;
        private bool _actionOnMemories;
        private bool _actionOnLogFile;
        private bool _actionOnPostConf;
        /// <summary>
        /// Set by CheckFileTree only for a backup to an image location: true when the firmware
        /// helper returns a name for the connected CPU's reference and firmware version. Other
        /// actions leave the previous value in place.
        /// </summary>
        private bool _firmwareFoundInFilePath;
        /// <summary>
        /// Restore-only flags, recomputed by CheckFileTree from the selected path. EnableProgram,
        /// EnableMemories, EnablePostConf and ActivateOptions read them while the action is
        /// Restore.
        /// </summary>
        private bool _programFoundInFilePath;
        private bool _memoriesFoundInFilePath;
        private bool _postConfFoundInFilePath;
        /// <summary>
        /// Written only by the program-status handler, so it stays false until the first status
        /// event arrives. Until then, CreateImage keeps the program and post-configuration options
        /// disabled.
        /// </summary>
        private bool _programNotInError;
        private string _firmwareTooltip;
        private string _programTooltip;
        private string _memoriesTooltip;
        private string _postConfTooltip;
        private string _backupButtonTooltip;
        private string _restoreButtonTooltip;
        private string _eraseButtonTooltip;
        private string _createImageButtonTooltip;
        private string _readImageButtonTooltip;
        private string _firstMemoryBit;
        private string _lastMemoryBit;
        /// <summary>
        /// Limits for the memory range fields. The setters clamp them to zero or more, and they
        /// bound the values accepted by the IDataErrorInfo indexer.
        /// </summary>
        private int _memoryBitMax;
        private string _firstMemoryWord;
        private string _lastMemoryWord;
        private int _memoryWordMax;
        private bool _encryptBackup;
        private bool _isOnline;
        private bool _isFlCompatible;
        private bool _includeRestoreScript;
        private bool _isInPowerLess;
        private string _userPassword;
        private string _downloadPassword;
        private string _plcImage;
        private bool _isXintuCpu;

        #endregion

        #region Options to be applied

        public bool ActionOnFirmware
        {
            get
            {
                return _actionOnFirmware;
            }
            set
            {
                _actionOnFirmware = value;
                // Raising the protection properties here keeps CanBeReadProtected and
                // CanBeWriteProtected in step with the checkbox states they are computed from.
                OnCleanPropertyChanged("ActionOnFirmware");
                PropertyChangePasswords();
            }
        }
       
        public bool ActionOnProgram
        {
            get
            {
                return _actionOnProgram;
            }
            set
            {
                _actionOnProgram = value;
                OnCleanPropertyChanged("ActionOnProgram");
                PropertyChangePasswords();
            }
        }

        public bool ActionOnMemories
        {
            get
            {
                return _actionOnMemories;
            }
            set
            {
                _actionOnMemories = value;
                OnCleanPropertyChanged("ActionOnMemories");
                // EnableMemoriesRanges reads _actionOnMemories, so unchecking memories must also
                // refresh the range fields' enabled state.
                OnCleanPropertyChanged("EnableMemoriesRanges");
                PropertyChangePasswords();
            }
        }

        public bool ActionOnLogFile
        {
            get
            {
                return _actionOnLogFile;
            }
            set
            {
                _actionOnLogFile = value;
                OnCleanPropertyChanged("ActionOnLogFile");
                PropertyChangePasswords();
            }
        }

        public bool ActionOnPostConf
        {
            get
            {
                return _actionOnPostConf;
            }
            set
            {
                _actionOnPostConf = value;
                OnCleanPropertyChanged("ActionOnPostConf");
                PropertyChangePasswords();
            }
        }

        #endregion

        #region Enable options

        public bool EnableDestinationSourcePathPc
        {
            // Enabled for every action except TrashArchive, which has no PC path to choose.
            get { return _actionType != MemoryActionTypeEnum.TrashArchive; }
        }

        public bool EnableDestinationSourcePathSd
        {
            // The SD card destination is offered only for a backup, and only when the powerless
            // state is off.
            get { return _actionType == MemoryActionTypeEnum.Backup && !IsInPowerless; }
        }

        public bool EnableFirmware
        {
            // Firmware can be chosen for a backup to the SD card, for a backup to an image when a
            // firmware matching the connected CPU was found, or when creating an image.
            get { return (_actionType == MemoryActionTypeEnum.Backup && (_locationFileType == LocationFileTypeEnum.SDcard || _firmwareFoundInFilePath)) || _actionType == MemoryActionTypeEnum.CreateImage; }
        }

        public bool EnableFirmwarePath
        {
            get { return _actionType == MemoryActionTypeEnum.CreateImage; }
        }

        public bool EnablePathFileButton
        {
            get { return _actionType == MemoryActionTypeEnum.Restore || _actionType == MemoryActionTypeEnum.ReadImage; }
        }

        public bool EnablePathFolderButton
        {
            get { return _actionType == MemoryActionTypeEnum.Backup || _actionType == MemoryActionTypeEnum.Restore || _actionType == MemoryActionTypeEnum.CreateImage; }
        }

        public bool EnableProgram
        {
            get
            {
                // Backup, TrashArchive and ReadImage always allow the program. Restore allows it
                // only when the selected folder holds exactly one program file. CreateImage allows
                // it only while the project program has no error status.
                if (_actionType == MemoryActionTypeEnum.Backup ||
                    (_actionType == MemoryActionTypeEnum.Restore && _programFoundInFilePath) ||
                    _actionType == MemoryActionTypeEnum.TrashArchive ||
                    (_actionType == MemoryActionTypeEnum.CreateImage && _programNotInError) ||
                    _actionType == MemoryActionTypeEnum.ReadImage)
                    return true;

                return false;
            }
        }

        public bool EnableMemories
        {
            get
            {
                // Memories are never offered for CreateImage or ReadImage. For Restore they depend
                // on the selected path holding usable memory data.
                if (_actionType == MemoryActionTypeEnum.Backup ||
                    (_actionType == MemoryActionTypeEnum.Restore && _memoriesFoundInFilePath) ||
                    _actionType == MemoryActionTypeEnum.TrashArchive)
                    return true;

                return false;
            }
        }

        public bool EnableMemoriesRanges
        {
            // The range fields need the memories checkbox ticked plus either a backup to an image
            // or a restore with memories found. For example, a backup to the SD card keeps the
            // ranges disabled even when memories are checked.
            get { return _actionOnMemories && ((_actionType == MemoryActionTypeEnum.Backup && _locationFileType == LocationFileTypeEnum.Image) || (_actionType == MemoryActionTypeEnum.Restore && _memoriesFoundInFilePath)); }
        }

        public bool EnableLogFile
        {
            // The log file can only be taken from the controller, so it is offered for Backup and
            // TrashArchive only.
            get { return _actionType == MemoryActionTypeEnum.Backup || _actionType == MemoryActionTypeEnum.TrashArchive; }
        }

        public bool EnablePostConf
        {
            get
            {
                // Same pattern as EnableProgram without ReadImage: post-configuration is read from
                // the selected folder for Restore and taken from the error-free project for
                // CreateImage.
                if (_actionType == MemoryActionTypeEnum.Backup ||
                    (_actionType == MemoryActionTypeEnum.Restore && _postConfFoundInFilePath) ||
                    _actionType == MemoryActionTypeEnum.TrashArchive ||
                    (_actionType == MemoryActionTypeEnum.CreateImage && _programNotInError)
                    )
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Tooltips

        public string FirmwareTooltip
        {
            get { return _firmwareTooltip; }
            set
            {
                _firmwareTooltip = value;
                OnCleanPropertyChanged("FirmwareTooltip");
            }
        }

        public string ProgramTooltip
        {
            get { return _programTooltip; }
            set
            {
                _programTooltip = value;
                OnCleanPropertyChanged("ProgramTooltip");
            }
        }

        public string MemoriesTooltip
        {
            get { return _memoriesTooltip; }
            set
            {
                _memoriesTooltip = value;
                OnCleanPropertyChanged("MemoriesTooltip");
            }
        }

        public string PostConfTooltip
        {
            get { return _postConfTooltip; }
            set
            {
                _postConfTooltip = value;
                OnCleanPropertyChanged("PostConfTooltip");
            }
        }

        public string BackupButtonTooltip
        {
            get { return _backupButtonTooltip; }
            set
            {
                _backupButtonTooltip = value;
                OnCleanPropertyChanged("BackupButtonTooltip");
            }
        }

        public string RestoreButtonTooltip
        {
            get { return _restoreButtonTooltip; }
            set
            {
                _restoreButtonTooltip = value;
                OnCleanPropertyChanged("RestoreButtonTooltip");
            }
        }

        public string EraseButtonTooltip
        {
            get { return _eraseButtonTooltip; }
            set
            {
                _eraseButtonTooltip = value;
                OnCleanPropertyChanged("EraseButtonTooltip");
            }
        }

        public string CreateImageButtonTooltip
        {
            get { return _createImageButtonTooltip; }
            set
            {
                _createImageButtonTooltip = value;
                OnCleanPropertyChanged("CreateImageButtonTooltip");
            }
        }

        public string ReadImageButtonTooltip
        {
            get { return _readImageButtonTooltip; }
            set
            {
                _readImageButtonTooltip = value;
                OnCleanPropertyChanged("ReadImageButtonTooltip");
            }
        }

        #endregion

        /// <summary>
        /// State of the connection of the controller: True if connected to an equipment, false if not connected
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                _isOnline = value;
                OnCleanPropertyChanged("IsOnline");

                // Going online moves an image-only action (CreateImage, ReadImage) to Backup, and
                // going offline moves a controller action to CreateImage. Each change goes through
                // the ActionType setter, so path and ranges are reset and options forced.
                if (_isOnline && (_actionType == MemoryActionTypeEnum.CreateImage || _actionType == MemoryActionTypeEnum.ReadImage))
                {
                    ActionType = MemoryActionTypeEnum.Backup;
                }

                else if (!_isOnline && (_actionType == MemoryActionTypeEnum.Backup ||
                    _actionType == MemoryActionTypeEnum.Restore ||
                    _actionType == MemoryActionTypeEnum.TrashArchive))
                {
                    ActionType = MemoryActionTypeEnum.CreateImage;
                }
            }
        }

        /// <summary>
        /// State of the powerless feature: True if it's a powerless state, false if not
        /// </summary>
        public bool IsInPowerless
        {
            get { return _isInPowerLess; }
            set
            {
                if (_isInPowerLess != value)
                {
                    _isInPowerLess = value;
                    OnCleanPropertyChanged("IsInPowerless");
                }
            }
        }

        public bool IsFlCompatible
        {
            get
            {
                return _isFlCompatible;
            }
            set
            {
                _isFlCompatible = value;
                OnCleanPropertyChanged("IsFlCompatible");

                // TrashArchive requires a compatible controller, so losing compatibility falls
                // back to Backup.
                if (!_isFlCompatible && _actionType == MemoryActionTypeEnum.TrashArchive)
                {
                    ActionType = MemoryActionTypeEnum.Backup;
                }
            }
        }

        /// <summary>
        /// State of the controller: True if controller's firmware supports data exchange from/to a SOMB, false if not
        /// </summary>
        public bool IsXintuCpu
        {
            get
            {
                return _isXintuCpu;
            }
            set
            {
                _isXintuCpu = value;
                OnCleanPropertyChanged("IsXintuCpu");
                // MicroSdVisibility and SDcardVisibility both depend on this flag, so the image
                // visibilities are re-raised.
                PropertyChangeImages();
            }
        }

        public MemoryActionTypeEnum ActionType
        {
            get
            {
                return _actionType;
            }
            set
            {
                // The equality guard keeps re-selecting the current action from wiping the chosen
                // path and the ranges.
                if (_actionType != value)
                {
                    // The field is assigned before the resets, so the PathFile setter and
                    // CheckFileTree below already see the new action.
                    _actionType = value;
                    
					// Reseting some settings
					PathFile = string.Empty;
                    FirstMemoryBit = "0";
                    // The last index is the maximum minus one; for example, MemoryBitMax 512 gives
                    // LastMemoryBit "511". Invariant culture keeps the text free of group
                    // separators so the validator's int.TryParse accepts it.
                    LastMemoryBit = (MemoryBitMax - 1).ToString(CultureInfo.InvariantCulture);
                    FirstMemoryWord = "0";
                    LastMemoryWord = (MemoryWordMax - 1).ToString(CultureInfo.InvariantCulture);
                    
                    CheckFileTree();
                    ActivateOptions(true);
                    OnCleanPropertyChanged("ActionType");

                    PropertyChangeImages();
                    PropertyChangePasswords();
                }
            }
        }
               
        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                _userPassword = value;
                OnCleanPropertyChanged("UserPassword");
            }
        }

        public string DownloadPassword
        {
            get { return _downloadPassword; }
            set
            {
                _downloadPassword = value;
                OnCleanPropertyChanged("DownloadPassword");
            }
        }

        public LocationFileTypeEnum LocationFileType
        {
            get { return _locationFileType; }
            set
            {
                if (_locationFileType != value)
                {
                    _locationFileType = value;

                    // Only an image location can hold files to inspect, so the tree is rechecked.
                    // Leaving it empties the path and drops any firmware tooltip computed for the
                    // image location.
                    if (_locationFileType == LocationFileTypeEnum.Image)
                    {
                        CheckFileTree();
                    }
                    else
                    {
                        PathFile = string.Empty;
                        FirmwareTooltip = null;
                    }

                    // Unforced, so options the user already unticked stay unticked.
                    // ActivateOptions may set LocationFileType itself, and the equality guard
                    // above keeps that from re-entering this block.
                    ActivateOptions(false);
                    OnCleanPropertyChanged("LocationFileType");

                    PropertyChangeImages();
                    PropertyChangePasswords();
                }
            }
        }

        public string PathFile
        {
            get { return _pathFile; }
            set
            {
                _pathFile = value;
                // CheckFileTree runs on every assignment, even with an unchanged value, so each
                // set re-reads the file system.
                CheckFileTree();

                // Restore backup/read image : refresh enable options and what can be write/readprotected
                if (_actionType == MemoryActionTypeEnum.Backup || _actionType == MemoryActionTypeEnum.Restore || _actionType == MemoryActionTypeEnum.ReadImage)
                {
                    ActivateOptions(false);
                }
                // Else only refresh what can be enabled
                else
                {
                    OnCleanPropertyChanged("EnableDestinationSourcePathPc");
                    OnCleanPropertyChanged("EnableDestinationSourcePathSd");
                    OnCleanPropertyChanged("EnableFirmware");
                    OnCleanPropertyChanged("EnableFirmwarePath");
                    OnCleanPropertyChanged("EnableProgram");
                    OnCleanPropertyChanged("EnableMemories");
                    OnCleanPropertyChanged("EnableMemoriesRanges");
                    OnCleanPropertyChanged("EnableLogFile");
                    OnCleanPropertyChanged("EnablePostConf");
                }
                OnCleanPropertyChanged("PathFile");
            }
        }

        /// <summary>
        /// Gets or sets the firmware path.
        /// </summary>
        public string FirmwarePathFile
        {
            get { return _firmwarePathFile; }
            set
            {
                _firmwarePathFile = value;
                OnCleanPropertyChanged("FirmwarePathFile");
            }
        }
        
        /// <summary>
        /// Gets or sets the default bit start.
        /// </summary>
        public string FirstMemoryBit
        {
            get { return _firstMemoryBit; }
            set
            {
                // Both names are raised so the first-not-greater-than-last check, which each
                // field's validation performs against the other, is re-evaluated on both fields at
                // once.
                if (_firstMemoryBit != value)
                {
                    _firstMemoryBit = value;
                    OnCleanPropertyChanged("FirstMemoryBit");
                    OnCleanPropertyChanged("LastMemoryBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default last bit.
        /// </summary>
        public string LastMemoryBit
        {
            get { return _lastMemoryBit; }
            set
            {
                if (_lastMemoryBit != value)
                {
                    _lastMemoryBit = value;
                    OnCleanPropertyChanged("FirstMemoryBit");
                    OnCleanPropertyChanged("LastMemoryBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default first word.
        /// </summary>
        public string FirstMemoryWord
        {
            get { return _firstMemoryWord; }
            set
            {
                if (_firstMemoryWord != value)
                {
                    _firstMemoryWord = value;
                    OnCleanPropertyChanged("FirstMemoryWord");
                    OnCleanPropertyChanged("LastMemoryWord");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default last word.
        /// </summary>
        public string LastMemoryWord
        {
            get { return _lastMemoryWord; }
            set
            {
                if (_lastMemoryWord != value)
                {
                    _lastMemoryWord = value;
                    OnCleanPropertyChanged("FirstMemoryWord");
                    OnCleanPropertyChanged("LastMemoryWord");
                }
            }
        }

        /// <summary>
        /// The state of the encrypt option cause for backup. Default value: false.
        /// </summary>
        public bool EncryptBackup
        {
            get { return _encryptBackup; }
            set
            {
                _encryptBackup = value;
                OnCleanPropertyChanged("EncryptBackup");
            }
        }

        /// <summary>
        /// State of the include restore script option cause for backup.
        /// </summary>
        public bool IncludeRestoreScript
        {
            get { return _includeRestoreScript; }
            set
            {
                _includeRestoreScript = value;
                OnCleanPropertyChanged("IncludeRestoreScript");
            }
        }

        /// <summary>
        /// Maximum bit available for memories.
        /// </summary>
        public int MemoryBitMax
        {
            get
            {
                return _memoryBitMax;
            }
            set
            {
                // Negative inputs are clamped to 0, and the bit range is reset to span the new
                // maximum. For example, -5 becomes 0 and LastMemoryBit becomes "0".
                _memoryBitMax = value < 0 ? 0 : value;
                ResetBitRanges();
            }
        }

        /// <summary>
        /// Maximum word available for memories.
        /// </summary>
        public int MemoryWordMax
        {
            get
            {
                return _memoryWordMax;
            }
            set
            {
                // Same clamping and reset as MemoryBitMax, applied to the word range.
                _memoryWordMax = value < 0 ? 0 : value;
                ResetWordRanges();
            }
        }

        #region Visibility

        public bool SombVisibility
        {
            // The removable-storage graphic is shown for the two offline image actions.
            get { return ActionType == MemoryActionTypeEnum.CreateImage || ActionType == MemoryActionTypeEnum.ReadImage; }
        }

        public bool MicroSdVisibility
        {
            // MicroSdVisibility and SDcardVisibility are mutually exclusive, split by IsXintuCpu.
            // Both are hidden for TrashArchive even though that action uses the SD card location.
            get { return !TrashVisibility && IsXintuCpu && LocationFileType == LocationFileTypeEnum.SDcard; }
        }

        public bool SDcardVisibility
        {
            get { return !TrashVisibility && !IsXintuCpu && LocationFileType == LocationFileTypeEnum.SDcard; }
        }

        public bool PlcVisibility
        {
            // The controller graphic appears for the actions that talk to a connected controller.
            get { return ActionType == MemoryActionTypeEnum.Backup || ActionType == MemoryActionTypeEnum.Restore || ActionType == MemoryActionTypeEnum.TrashArchive; }
        }

        public bool ToVisibility
        {
            // ToVisibility and FromVisibility split the actions by direction: data going to a
            // destination versus data read from a source.
            get { return ActionType == MemoryActionTypeEnum.Backup || ActionType == MemoryActionTypeEnum.TrashArchive || ActionType == MemoryActionTypeEnum.CreateImage; }
        }

        public bool FromVisibility
        {
            get { return ActionType == MemoryActionTypeEnum.Restore || ActionType == MemoryActionTypeEnum.ReadImage; }
        }

        public bool ImageVisibility
        {
            get { return !TrashVisibility && LocationFileType == LocationFileTypeEnum.Image; }
        }

        public bool TrashVisibility
        {
            get { return ActionType == MemoryActionTypeEnum.TrashArchive; }
        }

        #endregion

        public string PLCimage
        {
            get { return _plcImage; }
            set
            {
                _plcImage = value;
                OnCleanPropertyChanged("PLCimage");
            }
        }
        
        /// <summary>
        /// Raised whenever the action, location or CPU kind changes, because all of these
        /// visibilities are computed from those values.
        /// </summary>
        public void PropertyChangeImages()
        {
            OnCleanPropertyChanged("SombVisibility");
            OnCleanPropertyChanged("MicroSdVisibility");
            OnCleanPropertyChanged("SDcardVisibility");
            OnCleanPropertyChanged("PlcVisibility");
            OnCleanPropertyChanged("ToVisibility");
            OnCleanPropertyChanged("FromVisibility");
            OnCleanPropertyChanged("ImageVisibility");
            OnCleanPropertyChanged("TrashVisibility");
        }

        public bool CanBeReadProtected
        {
            get
            {
                var action = ActionType;
                // Read protection applies only to a backup written to an image location that
                // contains at least one of program, log file or post-configuration. Memories and
                // firmware alone do not qualify.
                return action == MemoryActionTypeEnum.Backup && (LocationFileType == LocationFileTypeEnum.Image && (ActionOnProgram || ActionOnLogFile || ActionOnPostConf));
            }
        }

        public bool CanBeWriteProtected
        {
            get
            {
                switch (ActionType)
                {
                    case MemoryActionTypeEnum.Restore:
                        // A restore from an image can be write-protected when the program or
                        // post-configuration is restored. Erasing the archive always offers write
                        // protection.
                        return LocationFileType == LocationFileTypeEnum.Image && (ActionOnProgram || ActionOnPostConf);
                    case MemoryActionTypeEnum.TrashArchive:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public void PropertyChangePasswords()
        {
            OnCleanPropertyChanged("CanBeReadProtected");
            OnCleanPropertyChanged("CanBeWriteProtected");
        }

        #endregion

        #region Events

        public MemoryManagementViewModel()
        {
            // Register to program validation change event
            SoMachineBasicContext.Instance.ApplicationContext.ProgramStatusChanged += OnCurrentProjectProgramStatusChanged;

            //Register to Plc property change event to allow us to reset values depending of the Cpu used (Max bits and words values)
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.PropertyChanged += OnPlcPropertyChanged;

            InitializeValues();
        }

        public void Dispose()
        {
            // Detaches the program-status handler so the application context stops calling into
            // this instance.
            SoMachineBasicContext.Instance.ApplicationContext.ProgramStatusChanged -= OnCurrentProjectProgramStatusChanged;
        }

        /// <summary>
        /// Init values and enabled options, unless called from a read image.
        /// </summary>
        public void InitializeValues(bool fromReadImage = false)
        {
            // Passwords are cleared on every call, including the read-image path that keeps
            // everything else.
            UserPassword = string.Empty;
            DownloadPassword = string.Empty;

            if (!fromReadImage)
            {
                // During construction _isOnline is still false, so the panel starts on
                // CreateImage. A caller that later sets IsOnline switches it to Backup through
                // that setter.
                ActionType = _isOnline ? MemoryActionTypeEnum.Backup : MemoryActionTypeEnum.CreateImage;
                LocationFileType = LocationFileTypeEnum.Image;
                PathFile = string.Empty;

                // Pre-fills the firmware path with the latest firmware name the helper finds for
                // the project's CPU reference.
                FirmwarePathFile = FirmwareVersionHelper.GetLastFirmwareFullName(SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);

                // Called explicitly because the ActionType and LocationFileType setters do nothing
                // when the value is unchanged, so the checks and forced defaults would otherwise
                // be skipped on a repeat reset.
                CheckFileTree();
                ActivateOptions(true);
                ResetRanges();
            }
        }

        /// <summary>
        /// Reset values and state of the model
        /// </summary>
        public void ResetValues()
        {
            // Reinitialises through the public setters, which raise change notifications, and then
            // calls SetClean from the base class.
            InitializeValues();
            SetClean();
        }

        public void ResetRanges()
        {
            ResetBitRanges();
            ResetWordRanges();
        }

        public void ResetBitRanges()
        {
            FirstMemoryBit = "0";
            // Clamped to "0" when the maximum is 0 or 1. For example, MemoryBitMax 1 gives 0,
            // which is not greater than 0, so "0"; MemoryBitMax 1000 gives "999".
            LastMemoryBit = MemoryBitMax - 1 > 0 ? (MemoryBitMax - 1).ToString(CultureInfo.InvariantCulture) : "0";
        }

        public void ResetWordRanges()
        {
            FirstMemoryWord = "0";
            // Same clamping as the bit range: MemoryWordMax 0 or 1 gives "0", otherwise the
            // maximum minus one.
            LastMemoryWord = MemoryWordMax - 1 > 0 ? (MemoryWordMax - 1).ToString(CultureInfo.InvariantCulture) : "0";
        }

        private void OnPlcPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new CPU can change firmware, memory sizes and the SD card graphic, so every
            // setting returns to its default.
            if (e.PropertyName == "Cpu")
            {
                // Reset all the settings by default
                ResetValues();
            }
        }

        private void OnCurrentProjectProgramStatusChanged(object sender, ProgramStatusEventArgs programStatusEventArgs)
        {
            // Any status other than Error, such as a warning, counts as usable for building an
            // image.
            _programNotInError = SoMachineBasicContext.Instance.ApplicationContext.ProgramStatus != MessageLevel.Error;
            CheckFileTree();
            // Forced, so a program that just became error-free gets its program and
            // post-configuration options ticked again for CreateImage.
            ActivateOptions(true);
        }

        /// <summary>
        /// Active or deactive options (Firmware, Program ...) depending of the selected action (Backup, Restore ...)
        /// </summary>
        /// <param name="force">True the option will be activated to true, if false wil be activated depending of what the user's choice</param>
        private void ActivateOptions(bool force)
        {
            // With force false, the pattern "if (force || option) option = found" can only keep a
            // ticked option or untick it when no longer available; it never ticks an option the
            // user left empty. With force true, each option is set to the action's default.
            switch (_actionType)
            {
                case MemoryActionTypeEnum.Backup:
                    // A backup stays on the Sdcard location only while that destination is
                    // enabled. Otherwise it is moved back to Image, which re-enters the
                    // LocationFileType setter. The setter's equality guard stops that setter from
                    // calling back here a second time once the value is already set.
                    if (_locationFileType == LocationFileTypeEnum.Sdcard && !EnableDestinationSourcePathSd)
                        LocationFileType = LocationFileTypeEnum.Image;
                    if (force || ActionOnFirmware)
                        ActionOnFirmware = _locationFileType == LocationFileTypeEnum.SDcard || _firmwareFoundInFilePath;
                    if (force)
                        ActionOnProgram = true;
                    if (force)
                        ActionOnMemories = true;
                    if (force)
                        ActionOnLogFile = true;
                    if (force)
                        ActionOnPostConf = true;
                    // Encryption is turned off on every activation for every action, so it must be
                    // chosen again after any change of action, location or path.
                    EncryptBackup = false;
                    if (force)
                        IncludeRestoreScript = true;
                    break;
                case MemoryActionTypeEnum.Restore:
                    // A restore always reads from an image location. Setting it here can trigger
                    // the LocationFileType setter, which runs CheckFileTree and an unforced
                    // ActivateOptions before this branch continues.
                    LocationFileType = LocationFileTypeEnum.Image;
                    ActionOnFirmware = false;
                    // For example, a restore from a folder with no usr\app directory unticks the
                    // program even when force is true, since the flag is false.
                    if (force || ActionOnProgram)
                        ActionOnProgram = _programFoundInFilePath;
                    if (force || ActionOnMemories)
                        ActionOnMemories = _memoriesFoundInFilePath;
                    ActionOnLogFile = false;
                    if (force || ActionOnPostConf)
                        ActionOnPostConf = _postConfFoundInFilePath;
                    IncludeRestoreScript = false;
                    EncryptBackup = false;
                    break;
                case MemoryActionTypeEnum.TrashArchive:
                    // Erasing the archive always targets the SD card. All four data options
                    // default to ticked, and firmware is never erased.
                    LocationFileType = LocationFileTypeEnum.Sdcard;
                    ActionOnFirmware = false;
                    if (force)
                        ActionOnProgram = true;
                    if (force)
                        ActionOnMemories = true;
                    if (force)
                        ActionOnLogFile = true;
                    if (force)
                        ActionOnPostConf = true;
                    EncryptBackup = false;
                    IncludeRestoreScript = false;
                    break;
                case MemoryActionTypeEnum.CreateImage:
                    LocationFileType = LocationFileTypeEnum.Image;
                    if (force)
                        ActionOnFirmware = true;
                    // Program and post-configuration follow the project's error status. Memories
                    // and the log file exist only on a controller, so they are always off for an
                    // image built offline.
                    if (force || ActionOnProgram)
                        ActionOnProgram = _programNotInError;
                    ActionOnMemories = false;
                    ActionOnLogFile = false;
                    if (force || ActionOnPostConf)
                        ActionOnPostConf = _programNotInError;
                    EncryptBackup = false;
                    if (force)
                        IncludeRestoreScript = true;
                    break;
                case MemoryActionTypeEnum.ReadImage:
                    LocationFileType = LocationFileTypeEnum.Image;
                    ActionOnFirmware = false;
                    // Reading an image only offers the program; every other option is cleared.
                    if (force)
                        ActionOnProgram = true;
                    ActionOnMemories = false;
                    ActionOnLogFile = false;
                    ActionOnPostConf = false;
                    EncryptBackup = false;
                    IncludeRestoreScript = false;
                    break;
            }

            // Raised after the switch so the view re-reads every enabled state from the values
            // just applied, including the button states that only depend on the action.
            OnCleanPropertyChanged("EnableDestinationSourcePathPc");
            OnCleanPropertyChanged("EnableDestinationSourcePathSd");
            OnCleanPropertyChanged("EnableFirmware");
            OnCleanPropertyChanged("EnableFirmwarePath");
            OnCleanPropertyChanged("EnablePathFileButton");
            OnCleanPropertyChanged("EnablePathFolderButton");
            OnCleanPropertyChanged("EnableProgram");
            OnCleanPropertyChanged("EnableMemories");
            OnCleanPropertyChanged("EnableMemoriesRanges");
            OnCleanPropertyChanged("EnableLogFile");
            OnCleanPropertyChanged("EnablePostConf");
        }

        /// <summary>
        /// Check available items into file tree to see if there are compatible with the chosen action (Backup, Restore ...)
        /// </summary>
        private void CheckFileTree()
        {
            #region Firmware

            // The firmware tooltip is cleared first so that any action other than a backup to an
            // image shows none.
            FirmwareTooltip = null;
            if (_actionType == MemoryActionTypeEnum.Backup && _locationFileType == LocationFileTypeEnum.Image)
            {
                _firmwareFoundInFilePath = false;
                // Starts with the "no firmware found" text naming the firmware root folder. It is
                // replaced by the PLC-version message when a CPU is being monitored, and cleared
                // once a matching firmware is found.
                FirmwareTooltip = string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFirmwareFound, ApplicationPathHelper.GetFirmwareRootPath());

                // With no monitored CPU there is no reference or version to look up, so the flag
                // stays false and the root-folder tooltip remains.
                if (ConnectionPollingService.Instance.CpuToMonitor != null)
                {
                    FirmwareTooltip = LocalizationResources.NoPlcVersionFirmwareFound;

                    string firmwareFullName = FirmwareVersionHelper.GetFirmwareFullName(ConnectionPollingService.Instance.CpuToMonitor.Reference,
                        ConnectionPollingService.Instance.CpuToMonitor.FirmwareVersion);

                    _firmwareFoundInFilePath = !string.IsNullOrEmpty(firmwareFullName);

                    if (_firmwareFoundInFilePath)
                    {
                        FirmwareTooltip = null;
                    }
                }
            }
            OnCleanPropertyChanged("EnableFirmware");
            OnCleanPropertyChanged("FirmwareTooltip");

            #endregion

            #region Program & Memories & Logfile & PostConf
            ProgramTooltip = null;
            MemoriesTooltip = null;
            PostConfTooltip = null;

            switch (_actionType)
            {
                case MemoryActionTypeEnum.Restore:
                    // Init tooltips
                    var pathFileLocation = _pathFile;
                    // Assumes every part is present, then each failed check below clears the
                    // matching flag and sets a tooltip explaining why.
                    _programFoundInFilePath = true;
                    _memoriesFoundInFilePath = true;
                    _postConfFoundInFilePath = true;

                    // Location file type is image but no file selected
                    if (_locationFileType == LocationFileTypeEnum.Image && string.IsNullOrEmpty(pathFileLocation))
                    {
                        // Init variables
                        _programFoundInFilePath = false;
                        _memoriesFoundInFilePath = false;
                        _postConfFoundInFilePath = false;

                        // Display tooltip
                        ProgramTooltip = LocalizationResources.FillSourcePath;
                        MemoriesTooltip = LocalizationResources.FillSourcePath;
                        PostConfTooltip = LocalizationResources.FillSourcePath;

                        // Display checkboxes
                        OnCleanPropertyChanged("EnableProgram");
                        OnCleanPropertyChanged("EnableMemories");
                        OnCleanPropertyChanged("EnableMemoriesRanges");
                        OnCleanPropertyChanged("EnablePostConf");
                        return;
                    }

                    // A smbimg was selected
                    else if (File.Exists(pathFileLocation))
                    {
                        // For SMBIMG Show only the memory bank part
                        _programFoundInFilePath = false;
                        _postConfFoundInFilePath = false;
                        _memoriesFoundInFilePath = new FileInfo(pathFileLocation).Extension.ToLower() == ".csv";

                        // Display checkboxes
                        OnCleanPropertyChanged("EnableProgram");
                        OnCleanPropertyChanged("EnableMemories");
                        OnCleanPropertyChanged("EnableMemoriesRanges");
                        OnCleanPropertyChanged("EnablePostConf");
                        // The early returns skip the common notifications at the end, so each
                        // branch raises the Enable properties it changed itself.
                        return;
                    }

                    else if (!Directory.Exists(pathFileLocation))
                    {
                        // Init variables
                        _programFoundInFilePath = false;
                        _memoriesFoundInFilePath = false;
                        _postConfFoundInFilePath = false;

                        // Display tooltip
                        ProgramTooltip = LocalizationResources.SourceFilepathNotValid;
                        MemoriesTooltip = LocalizationResources.SourceFilepathNotValid;
                        PostConfTooltip = LocalizationResources.SourceFilepathNotValid;

                        // Display checkboxes
                        OnCleanPropertyChanged("EnableProgram");
                        OnCleanPropertyChanged("EnableMemories");
                        OnCleanPropertyChanged("EnableMemoriesRanges");
                        OnCleanPropertyChanged("EnablePostConf");
                        return;
                    }

                        // A directory was selected: Check files in it
                    else
                    {
                        // Check for a file alone in "*.smbk"
                        if (!Directory.Exists(pathFileLocation + "\\usr\\app"))
                        {
                            _programFoundInFilePath = false;
                            ProgramTooltip = string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFolderFound, @"usr/app");
                        }
                        else
                        {
                            // Subfolders are searched too, and exactly one .smbk file is required.
                            // For example, zero files gives the "no file" tooltip, and two give
                            // the "several files" tooltip.
                            int files = Directory.GetFiles(pathFileLocation + "\\usr\\app", "*.smbk", SearchOption.AllDirectories).Length;
                            if (files != 1)
                            {
                                _programFoundInFilePath = false;
                                ProgramTooltip = files == 0 ? string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFileFound, @".smbk") : string.Format(CultureInfo.CurrentCulture, LocalizationResources.SeveralFilesFound, @".smbk");
                            }
                        }

                        // Check for a file alone in "*.csv"
                        if (!Directory.Exists(pathFileLocation + "\\usr\\mem"))
                        {
                            _memoriesFoundInFilePath = false;
                            MemoriesTooltip = string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFolderFound, @"usr/mem");
                        }
                        else
                        {
                            // Same rule for memories: exactly one .csv anywhere under usr\mem.
                            int files = Directory.GetFiles(pathFileLocation + "\\usr\\mem", "*.csv", SearchOption.AllDirectories).Length;
                            if (files != 1)
                            {
                                _memoriesFoundInFilePath = false;
                                MemoriesTooltip = files == 0 ? string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFileFound, @".csv") : string.Format(CultureInfo.CurrentCulture, LocalizationResources.SeveralFilesFound, @".csv");                                
                            }
                        }

                        // "usr/cfg" may contain multiple cfg files
                        // The only check needed is to find "Machine.cfg"
                        if (!Directory.Exists(pathFileLocation + "\\usr\\cfg"))
                        {
                            _postConfFoundInFilePath = false;
                            PostConfTooltip = string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFolderFound, @"usr/cfg");
                        }
                        else
                        {
                            var usrCfgDirInfo = new DirectoryInfo(pathFileLocation + "\\usr\\cfg");
                            // Unlike the other checks, only the top level of usr\cfg is searched,
                            // and the name is compared case-insensitively against "machine.cfg".
                            // Other cfg files are ignored.
                            List<FileInfo> machineCfgFiles = usrCfgDirInfo.GetFiles().Where(f => f.Name.ToLower(CultureInfo.InvariantCulture).Equals("machine.cfg")).ToList();
                            if (machineCfgFiles.Count != 1)
                            {
                                _postConfFoundInFilePath = false;
                                PostConfTooltip = machineCfgFiles.Count == 0 ? string.Format(CultureInfo.CurrentCulture, LocalizationResources.NoFileFound, @"Machine.cfg") : string.Format(CultureInfo.CurrentCulture, LocalizationResources.SeveralFilesFound, @"Machine.cfg");  
                            }
                        }
                    }
                    break;
                case MemoryActionTypeEnum.CreateImage: 
                    // Only tooltips are set here; EnableProgram and EnablePostConf read
                    // _programNotInError directly for CreateImage. Backup, TrashArchive and
                    // ReadImage leave all three tooltips null.
                    if (!_programNotInError)
                    {
                        ProgramTooltip = LocalizationResources.ProgramImageImpossibleError;
                        PostConfTooltip = LocalizationResources.PostConfImageImpossibleError;
                    }
                    break;
            }

            OnCleanPropertyChanged("EnableProgram");
            OnCleanPropertyChanged("EnableMemories");
            OnCleanPropertyChanged("EnableMemoriesRanges");
            OnCleanPropertyChanged("EnablePostConf");

            #endregion
        }
        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <value>The error.</value>
        public string Error
        {
            // Concatenates the four range messages. An empty result means every range field is
            // valid, including the case where validation is skipped.
            get { return this["FirstMemoryBit"] + this["LastMemoryBit"] + this["FirstMemoryWord"] + this["LastMemoryWord"]; }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Names other than the four range fields always return an empty string, meaning no
                // error.
                switch (columnName)
                {
                    case "FirstMemoryBit":
                        // Ranges are only validated while memories are offered and the controller
                        // is online. Otherwise every field reports no error whatever it contains.
                        if (EnableMemories && IsOnline)
                        {
                            // Check if bit start is empty
                            if (string.IsNullOrEmpty(FirstMemoryBit))
                                return LocalizationResources.RequiredFieldEmpty;

                            // Check if value not in range
                            int valueFirstBit;
                            // Accepted values run from 0 to the maximum minus one. For example,
                            // with MemoryBitMax 100, "100", "-1" or "abc" all return the range
                            // message for 0 to 99.
                            if (int.TryParse(FirstMemoryBit, out valueFirstBit) == false || valueFirstBit < 0 || valueFirstBit > MemoryBitMax - 1)
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.IntegerRangeErrorMsg, 0, MemoryBitMax - 1);

                            // Check if First is > then Last
                            int valueLastBit;
                            // When the last value does not parse, the order check is skipped here
                            // because the last field reports its own error. For example, first
                            // "50" and last "20" return the ordering message on both fields.
                            if (int.TryParse(LastMemoryBit, out valueLastBit))
                            {
                                if (valueFirstBit > valueLastBit)
                                    return LocalizationResources.FirstBitMustBeLowerThanLastBit;
                            }
                        }
                        break;
                    case "LastMemoryBit":
                        if (EnableMemories && IsOnline)
                        {
                            // Check if bit end is empty
                            if (string.IsNullOrEmpty(LastMemoryBit))
                                return LocalizationResources.RequiredFieldEmpty;

                            // Check if values not in range
                            int valueLastBit;
                            // Mirror of the first-bit check: emptiness, parse and range checks on
                            // the last value, then the order check only when the first value
                            // parses.
                            if (int.TryParse(LastMemoryBit, out valueLastBit) == false || valueLastBit < 0 || valueLastBit > MemoryBitMax - 1)
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.IntegerRangeErrorMsg, 0, MemoryBitMax - 1);

                            // Check if First is > then Last
                            int valueFirstBit;
                            if (int.TryParse(FirstMemoryBit, out valueFirstBit))
                            {
                                if (valueFirstBit > valueLastBit)
                                    return LocalizationResources.FirstBitMustBeLowerThanLastBit;
                            }
                        }
                        break;
                    case "FirstMemoryWord":
                        if (EnableMemories && IsOnline)
                        {
                            // Check if word start is empty
                            if (string.IsNullOrEmpty(FirstMemoryWord))
                                return LocalizationResources.RequiredFieldEmpty;

                            // Check if values not in range
                            int valueFirstMw;
                            // The word fields use the same rules against MemoryWordMax. For
                            // example, with MemoryWordMax 2000, "1999" is accepted and "2000" is
                            // rejected.
                            if (int.TryParse(FirstMemoryWord, out valueFirstMw) == false || valueFirstMw < 0 || valueFirstMw > MemoryWordMax - 1)
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.IntegerRangeErrorMsg, 0, MemoryWordMax - 1);

                            // Check if First is > then Last
                            int valueLastMw;
                            if (int.TryParse(LastMemoryWord, out valueLastMw))
                            {
                                if (valueFirstMw > valueLastMw)
                                    return LocalizationResources.FirstWordMustBeLowerThanLastWord;
                            }
                        }
                        break;
                    case "LastMemoryWord":
                        if (EnableMemories && IsOnline)
                        {
                            // Check if word end is empty
                            if (string.IsNullOrEmpty(LastMemoryWord))
                                return LocalizationResources.RequiredFieldEmpty;

                            // Check if values not in range
                            int valueLastMw;
                            if (int.TryParse(LastMemoryWord, out valueLastMw) == false || valueLastMw < 0 || valueLastMw > MemoryWordMax - 1)
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.IntegerRangeErrorMsg, 0, MemoryWordMax - 1);

                            // Check if First is > then Last
                            int valueFirstMw;
                            // Written as last below first, which is the same condition as first
                            // above last used in the other three cases.
                            if (int.TryParse(FirstMemoryWord, out valueFirstMw) && valueLastMw < valueFirstMw)
                            {
                                return LocalizationResources.FirstWordMustBeLowerThanLastWord;
                            }
                        }
                        break;
                }

                return string.Empty;
            }
        }
        #endregion IDataErrorInfo
    }
}
