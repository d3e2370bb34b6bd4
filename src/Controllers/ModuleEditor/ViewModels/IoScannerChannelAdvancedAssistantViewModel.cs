/*
 * Holds the editable settings of one I/O scanner channel as bindable properties, validates them
 * through IDataErrorInfo and drives the Apply and Cancel commands of the assistant view. Numeric
 * fields are kept as text. The indexer checks each field against ranges that depend on the access
 * type or the trigger and, when a value passes, writes a canonical form back through its setter,
 * so reading an error or IsValid can itself change properties and raise notifications. The
 * AccessType setter resets the read or write fields that the new type does not use, and the
 * Trigger setter re-notifies the fields whose checks depend on it. Apply is enabled while Error is
 * empty and hands saving to the parent channel view model; Cancel is enabled while dirty and
 * copies the fields back from the ViewModelBase snapshot.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Input;
    using CustomerSoftware.Pace.ShellToolkit.ViewModel;
    using Entities;
    using Entities.PLCObjects.SerialLine;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using Business.Controllers.Common;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Helpers;

    /// <summary>
    /// This class handles the logic behind the IoScannerChannelAdvancedAssistant view.
    /// </summary>
    public class IoScannerChannelAdvancedAssistantViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, ICloneable
    {
        #region Fields
        /// <summary>
        /// The command properties create these on first access and keep them, so every later read
        /// returns the same command instance.
        /// </summary>
        private ICommand _applyChannelAdvancedAssistantCommand;
        private ICommand _cancelChannelAdvancedAssistantCommand;

        private string _name;

        private IoScannerChannelAccessType _accessType;

        private IoScannerChannelTrigger _trigger;

        /// <summary>
        /// Cycling time, offsets and lengths are stored as strings, so any typed text is kept as
        /// entered and is judged and reported by the indexer instead of being refused when it is
        /// assigned.
        /// </summary>
        private string _cyclingTime;

        private string _memoryBit;

        private string _comment;

        /// <summary>
        /// Once validated, offsets are held as decimal, "16#" hexadecimal or "2#" binary text,
        /// while lengths are only ever rewritten as plain decimal.
        /// </summary>
        private string _readOffset;

        private string _readLength;

        private string _writeOffset;

        private string _writeLength;

        /// <summary>
        /// Starts true. It is copied by Clone but is not restored by Cancel.
        /// </summary>
        private bool _canEditChannel;

        /// <summary>
        /// The constructor does not set this field, so a new instance starts with the enum's
        /// default value until a setter, Cancel or Clone assigns it.
        /// </summary>
        private IoScannerChannelErrorHandling _errorHandling;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IoScannerChannelAdvancedAssistantViewModel"/> class.
        /// </summary>
        public IoScannerChannelAdvancedAssistantViewModel()
        {
            // The fields are assigned directly rather than through the setters, so no change
            // notifications are raised and the AccessType reset logic does not run during
            // construction.
            _name = string.Empty;
            _accessType = IoScannerChannelAccessType.ReadWriteMultipleRegisters;
            _trigger = IoScannerChannelTrigger.Cyclic;
            _cyclingTime = string.Empty;
            _memoryBit = string.Empty;
            _comment = string.Empty;
            _readOffset = string.Empty;
            _readLength = string.Empty;
            _writeOffset = string.Empty;
            _writeLength = string.Empty;
            _canEditChannel = true;
            // Marks the new instance clean so that the constructor defaults do not count as user
            // edits and Cancel starts out disabled.
            CleanCurrentViewModel();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the Apply command.
        /// </summary>
        public ICommand ApplyChannelAdvancedAssistantCommand
        {
            get
            {
                return _applyChannelAdvancedAssistantCommand
                      ?? (_applyChannelAdvancedAssistantCommand =
                            new RelayCommand(ApplyChannelAdvancedAssistantCommandExecute,
                                             ApplyChannelAdvancedAssistantCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets the Cancel command.
        /// </summary>
        public ICommand CancelChannelAdvancedAssistantCommand
        {
            get
            {
                // Cancel can run only while DeepDirty is true, that is, while this model has
                // changes that have not yet been cleaned.
                return _cancelChannelAdvancedAssistantCommand
                        ?? (_cancelChannelAdvancedAssistantCommand =
                            new RelayCommand(CancelChannelAdvancedAssistantCommandExecute, CancelChannelAdvancedAssistantCommandCanExecute));
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ViewModel base.
        /// </summary>
        public IoScannerChannelAdvancedAssistantViewModel ViewModelBase { get; set; }

        /// <summary>
        /// Gets or sets the ViewModel parent.
        /// </summary>
        public IoScannerChannelViewModel ViewModelParent { get; set; }

        /// <summary>
        /// Gets the application context.
        /// </summary>
        public IApplicationContext Context
        {
            get
            {
                // The context is resolved through the service locator on every read and is never
                // cached here.
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;
            }
        }

        /// <summary>
        /// Gets or sets the Name of the field.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Every setter in this class compares before assigning and notifies only on a real
                // change. This also means the indexer's write-back of canonical text raises
                // nothing once a value is already in that form, so repeated validation passes
                // settle down.
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the access type of the field.
        /// </summary>
        public IoScannerChannelAccessType AccessType
        {
            get
            {
                return _accessType;
            }

            set
            {
                if (value != _accessType)
                {
                    _accessType = value;
                    OnPropertyChanged("AccessType");
                    // When the new type has no read part, the read fields get fixed values: offset
                    // "0", length "1", and error handling set to UseErrorValue. While IsRead is
                    // false their checks are skipped anyway.
                    if (!IsRead)
                    {
                        ReadOffset = "0";
                        ReadLength = "1";
                        ErrorHandling = IoScannerChannelErrorHandling.UseErrorValue;
                    }
                    // When the new type has no write part, the write offset and length are
                    // likewise reset to "0" and "1".
                    if (!IsWrite)
                    {
                        WriteOffset = "0";
                        WriteLength = "1";
                    }

                    // IsRead and IsWrite are computed from AccessType, so they are notified by
                    // hand. ReadLength and WriteLength are notified because their allowed range
                    // depends on the access type, which lets their errors be checked again.
                    OnPropertyChanged("IsRead");
                    OnPropertyChanged("IsWrite");
                    OnPropertyChanged("ReadLength");
                    OnPropertyChanged("WriteLength");
                    // Single-register and single-coil writes accept only a length of exactly 1 in
                    // the indexer. For example, switching from WriteMultipleRegisters with "10" to
                    // WriteSingleRegister skips the reset above, because IsWrite stays true, but
                    // this line forces "1".
                    if (!IsWriteLengthEnabled)
                    {
                        WriteLength = "1";
                    }
                    OnCleanPropertyChanged("IsWriteLengthEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the trigger of the field.
        /// </summary>
        public IoScannerChannelTrigger Trigger
        {
            get
            {
                return _trigger;
            }

            set
            {
                if (value != _trigger)
                {
                    _trigger = value;
                    // The checks for MemoryBit and CyclingTime depend on which trigger is active,
                    // so both are notified so that their values and errors are read again.
                    // TriggerInfo is notified because it is built from the trigger.
                    OnPropertyChanged("MemoryBit");
                    OnPropertyChanged("CyclingTime");
                    OnPropertyChanged("Trigger");
                    OnPropertyChanged("TriggerInfo");
                }
            }
        }

        /// <summary>
        /// Gets or sets the cycling time.
        /// </summary>
        public string CyclingTime
        {
            get
            {
                return _cyclingTime;
            }

            set
            {
                if (value != _cyclingTime)
                {
                    _cyclingTime = value;
                    OnPropertyChanged("CyclingTime");
                    // TriggerInfo includes the cycling time text, so it has to be refreshed
                    // whenever that text changes.
                    OnPropertyChanged("TriggerInfo");
                }
            }
        }

        /// <summary>
        /// Gets or sets the memory bit.
        /// </summary>
        public string MemoryBit
        {
            get
            {
                return _memoryBit;
            }

            set
            {
                if (value != _memoryBit)
                {
                    _memoryBit = value;
                    OnPropertyChanged("MemoryBit");
                    OnPropertyChanged("TriggerInfo");
                }
            }
        }

        /// <summary>
        /// Gets trigger info name.
        /// </summary>
        public string TriggerInfo
        {
            get
            {
                // Starts with the localized name of the trigger followed by a space, then adds a
                // detail that depends on the trigger.
                String triggerInfo = EnumLocalizationHelper.GetEnumMemberLocalization<IoScannerChannelTrigger>(Trigger) + " ";
                if (Trigger == IoScannerChannelTrigger.Cyclic)
                {
                    // Appends the cycling time text, the characters "0 " and the localized
                    // milliseconds unit. For example, CyclingTime "5" gives the trigger name, then
                    // "50 ", then the unit.
                    triggerInfo += CyclingTime + "0 " + JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.UnitMilliseconds;
                }
                else
                {
                    // Any trigger other than Cyclic shows the memory bit text exactly as stored.
                    triggerInfo += MemoryBit;
                }

                return triggerInfo;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the field is a read access type or not.
        /// </summary>
        public bool IsRead
        {
            get
            {
                // ReadWriteMultipleRegisters counts as both a read and a write type, so both the
                // read and the write field groups are validated for it.
                return AccessType == IoScannerChannelAccessType.ReadMultipleRegisters ||
                       AccessType == IoScannerChannelAccessType.ReadInputRegisters ||
                       AccessType == IoScannerChannelAccessType.ReadDiscreteInputs ||
                       AccessType == IoScannerChannelAccessType.ReadWriteMultipleRegisters ||
                       AccessType == IoScannerChannelAccessType.ReadCoils;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the field is a write access type or not.
        /// </summary>
        public bool IsWrite
        {
            get
            {
                // Only these five types enable the write fields; each of them has its own case in
                // the WriteLength check.
                return AccessType == IoScannerChannelAccessType.ReadWriteMultipleRegisters ||
                       AccessType == IoScannerChannelAccessType.WriteMultipleRegisters ||
                       AccessType == IoScannerChannelAccessType.WriteMultipleRegisters__With_ReadWriteRegister ||
                       AccessType == IoScannerChannelAccessType.WriteSingleRegister ||
                       AccessType == IoScannerChannelAccessType.WriteSingleCoils;
            }
        }

        /// <summary>
        /// Gets or sets the comment of the field.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }

            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Gets or sets the read offset.
        /// </summary>
        public string ReadOffset
        {
            get
            {
                return _readOffset;
            }

            set
            {
                if (value != _readOffset)
                {
                    _readOffset = value;
                    OnPropertyChanged("ReadOffset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the read length.
        /// </summary>
        public string ReadLength
        {
            get
            {
                return _readLength;
            }

            set
            {
                if (value != _readLength)
                {
                    _readLength = value;
                    OnPropertyChanged("ReadLength");
                }
            }
        }

        /// <summary>
        /// Gets or sets the write offset.
        /// </summary>
        public string WriteOffset
        {
            get
            {
                return _writeOffset;
            }

            set
            {
                if (value != _writeOffset)
                {
                    _writeOffset = value;
                    OnPropertyChanged("WriteOffset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the write length.
        /// </summary>
        public string WriteLength
        {
            get
            {
                return _writeLength;
            }

            set
            {
                if (value != _writeLength)
                {
                    _writeLength = value;
                    OnPropertyChanged("WriteLength");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the length field is enabled or not.
        /// </summary>
        public bool IsWriteLengthEnabled
        {
            get
            {
                // Reads the field directly; it is false only for the two single-item write types,
                // which matches the indexer's exact-one WriteLength rule.
                return _accessType != IoScannerChannelAccessType.WriteSingleRegister && _accessType != IoScannerChannelAccessType.WriteSingleCoils;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current channel can be edited or not.
        /// </summary>
        public bool CanEditChannel
        {
            get
            {
                return _canEditChannel;
            }

            set
            {
                if (_canEditChannel != value)
                {
                    _canEditChannel = value;
                    OnCleanPropertyChanged("CanEditChannel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the error handling of the field.
        /// </summary>
        public IoScannerChannelErrorHandling ErrorHandling
        {
            get
            {
                return _errorHandling;
            }

            set
            {
                if (_errorHandling != value)
                {
                    _errorHandling = value;
                    OnPropertyChanged("ErrorHandling");
                }
            }
        }
        #endregion

        private bool ApplyChannelAdvancedAssistantCommandCanExecute()
        {
            // Evaluating IsValid runs every field check in the indexer, so asking whether Apply is
            // enabled can also rewrite field text into canonical form.
            return IsValid;
        }

        private void ApplyChannelAdvancedAssistantCommandExecute()
        {
            // The parent's save checks its own IsValid, which includes this model's IsValid, and
            // cleans only the parent. Without a parent, Apply does nothing.
            if (ViewModelParent != null)
            {
                ViewModelParent.SaveCurrentViewModel();
            }
        }

        private bool CancelChannelAdvancedAssistantCommandCanExecute()
        {
            // Uses only this model's own dirty flag, so Cancel is available after any setter
            // change that marked the model dirty.
            return DeepDirty;
        }

        private void CancelChannelAdvancedAssistantCommandExecute()
        {
            // ViewModelBase is the snapshot to roll back to; when it is null, Cancel changes
            // nothing.
            if (ViewModelBase != null)
            {
                // Cleans first, then restores each field through its setter. Each restored value
                // that differs raises change notification again, so the model is cleaned again
                // once all fields are restored.
                SetClean();
                Name = ViewModelBase.Name;
                // AccessType must be restored before the offsets, lengths and error handling,
                // because its setter can reset them to "0", "1" and UseErrorValue. The assignments
                // that follow then overwrite those resets with the snapshot values.
                AccessType = ViewModelBase.AccessType;
                // Trigger is restored before CyclingTime and MemoryBit, so their notifications
                // arrive with the trigger already in the state their checks depend on.
                Trigger = ViewModelBase.Trigger;
                CyclingTime = ViewModelBase.CyclingTime;
                MemoryBit = ViewModelBase.MemoryBit;
                Comment = ViewModelBase.Comment;
                ReadOffset = ViewModelBase.ReadOffset;
                ReadLength = ViewModelBase.ReadLength;
                WriteOffset = ViewModelBase.WriteOffset;
                WriteLength = ViewModelBase.WriteLength;
                // ErrorHandling is restored last among these fields, after AccessType, so an
                // UseErrorValue reset from the access-type change cannot survive the rollback.
                ErrorHandling = ViewModelBase.ErrorHandling;
                SetClean();
            }
        }

        #region IDataErrorInfo Properties

        /// <summary>
        /// Gets the error for the specified columnName.
        /// </summary>
        /// <param name="columnName">Name of the target property.</param>
        /// <returns>The error.</returns>
        public string this[string columnName]
        {
            get
            {
                // Returns a localized message for a failing field or an empty string. Several
                // cases also assign the canonical text back through the setter, so this getter can
                // change properties and raise change notifications.
                switch (columnName)
                {
                    case "Name":
                        {
                            // Only the upper bound is enforced: an empty name passes, and 33 or
                            // more characters fail.
                            if (_name.Length > 32)
                            {
                                return string.Format(Resources.LocalizationResources.FieldCannotExceedMaxValue, 32);
                            }
                            break;
                        }

                    case "CyclingTime":
                        {
                            // Cycling time is checked only for the cyclic trigger; any other
                            // trigger accepts whatever text is stored.
                            if (_trigger != IoScannerChannelTrigger.Cyclic)
                            {
                                break;
                            }

                            int intCyclingTime;
                            // The text must parse as an int in the current culture and lie between
                            // 1 and 6000 inclusive. For example, "0" and "abc" fail, while "0100"
                            // passes as 100.
                            if (string.IsNullOrEmpty(_cyclingTime) || !int.TryParse(_cyclingTime, out intCyclingTime) || intCyclingTime < 1 || intCyclingTime > 6000)
                            {
                                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 6000);
                            }
                            // Writes back the plain decimal form, for example "0100" becomes
                            // "100". The setter ignores this when the text is already canonical.
                            CyclingTime = intCyclingTime.ToString(CultureInfo.InvariantCulture);
                            break;
                        }

                    case "MemoryBit":
                        {
                            // Memory bit text is checked only for the memory-bit trigger.
                            if (_trigger != IoScannerChannelTrigger.MemoryBit)
                            {
                                break;
                            }

                            if (string.IsNullOrEmpty(MemoryBit))
                            {
                                return Resources.LocalizationResources.RequiredFieldEmpty;
                            }
                            
                            // The "%M" prefix is compared case-insensitively, and at least one
                            // character must follow it.
                            if (MemoryBit.StartsWith("%M", true, CultureInfo.InvariantCulture) && MemoryBit.Length > 2)
                            {
                                if (MappingValidationHelper.IsAddressPresentInMemoryBit(MemoryBit.ToUpper()))
                                {
                                    int address;
                                    // Everything after the two-character prefix must parse as an
                                    // int. That index must be at least zero and below the number
                                    // of memory bits in the current project's software
                                    // configuration.
                                    if (int.TryParse(MemoryBit.Substring(2), out address))
                                    {
                                        // An index outside that range falls out of these blocks
                                        // and reaches the shared error return below. For example,
                                        // with 512 memory bits, "%M512" fails and "%M511" passes.
                                        if (address < 0 || address >= SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryBits.Count)
                                        {
                                        }
                                        else
                                        {
                                            // Rewrites the text with an upper-case prefix and the
                                            // decimal address without leading zeros. For example,
                                            // "%m007" becomes "%M7".
                                            MemoryBit = "%M" + address;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Reached when the prefix is missing, the helper rejects the text, the
                            // address does not parse or the index is out of range; all of these
                            // give the same message.
                            return Resources.LocalizationResources.FieldShouldBeAMemoryBit;                            
                        }

                    case "ReadOffset":
                        {
                            // Read offsets are checked only when the access type has a read part.
                            if (!IsRead)
                            {
                                break;
                            }

                            if (string.IsNullOrEmpty(_readOffset))
                            {
                                // Empty text is reported with the 0 to 65535 range message, not
                                // with the required-field message used for the memory bit.
                                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                            }
                            else
                            {
                                // Three notations are tried in order: hexadecimal as recognized by
                                // NumberBaseHelper, then binary, then plain decimal. Each must
                                // decode to a value from 0 to 65535.
                                if (NumberBaseHelper.IsAHexadecimal(_readOffset))
                                {
                                    int hexaToDecimal;
                                    if (!NumberBaseHelper.HexaToInt(_readOffset, out hexaToDecimal) || hexaToDecimal < 0 || hexaToDecimal > 65535)
                                    {
                                        return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                                    }
                                    // Normalizes to "16#" plus upper-case hex digits. For example,
                                    // a value of 255 gives Convert.ToString "ff", which becomes
                                    // "16#FF".
                                    ReadOffset = "16#" + Convert.ToString(hexaToDecimal, 16).ToUpper();
                                }
                                else if (NumberBaseHelper.IsABinary(_readOffset))
                                {
                                    int binaryToDecimal;
                                    if (!NumberBaseHelper.BinaryToInt(_readOffset, out binaryToDecimal) || binaryToDecimal < 0 || binaryToDecimal > 65535)
                                    {
                                        return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                                    }
                                    // Normalizes to "2#" plus binary digits without leading zeros.
                                    // For example, a value of 5 gives "2#101".
                                    ReadOffset = "2#" + Convert.ToString(binaryToDecimal, 2);
                                }
                                else
                                {
                                    int intReadOffset;
                                    if (!int.TryParse(_readOffset, out intReadOffset) || intReadOffset < 0 || intReadOffset > 65535)
                                    {
                                        return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);

                                    }
                                    // A decimal offset is rewritten in invariant form. For
                                    // example, "+42" or "042" becomes "42".
                                    ReadOffset = intReadOffset.ToString(CultureInfo.InvariantCulture);
                                }

                            }

                            break;
                        }

                    case "ReadLength":
                        {
                            if (!IsRead)
                            {
                                break;
                            }

                            // The maximum read length depends on the access type. Input and
                            // holding register reads allow 1 to 128; discrete inputs, coils and
                            // read/write multiple registers allow 1 to 125. These two groups
                            // together cover all five read types.
                            switch (_accessType)
                            {
                                case IoScannerChannelAccessType.ReadInputRegisters:
                                case IoScannerChannelAccessType.ReadMultipleRegisters:
                                    {
                                        int intReadLength;
                                        if (string.IsNullOrEmpty(_readLength) || !int.TryParse(_readLength, out intReadLength) || intReadLength < 1 || intReadLength > 128)
                                        {
                                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 128);
                                        }
                                        // The length is written back as plain invariant decimal;
                                        // unlike the offsets, hexadecimal or binary notation is
                                        // not accepted here.
                                        ReadLength = intReadLength.ToString(CultureInfo.InvariantCulture);
                                        break;
                                    }

                                case IoScannerChannelAccessType.ReadDiscreteInputs:
                                case IoScannerChannelAccessType.ReadCoils:
                                case IoScannerChannelAccessType.ReadWriteMultipleRegisters:
                                    {
                                        int intReadLength;
                                        if (string.IsNullOrEmpty(_readLength) || !int.TryParse(_readLength, out intReadLength) || intReadLength < 1 || intReadLength > 125)
                                        {
                                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 125);
                                        }
                                        ReadLength = intReadLength.ToString(CultureInfo.InvariantCulture);
                                        break;
                                    }
                            }

                            break;
                        }

                    case "WriteOffset":
                        {
                            // Write offsets follow the same three-notation rules and the same 0 to
                            // 65535 range as the read offsets, but only when the access type has a
                            // write part.
                            if (!IsWrite)
                            {
                                break;
                            }

                            if (string.IsNullOrEmpty(_writeOffset))
                            {
                                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                            }
                            else
                            {
                                if (NumberBaseHelper.IsAHexadecimal(_writeOffset))
                                {
                                    int hexaToDecimal;
                                    if (!NumberBaseHelper.HexaToInt(_writeOffset, out hexaToDecimal) || hexaToDecimal < 0 || hexaToDecimal > 65535)
                                    {
                                        return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);

                                    }
                                    WriteOffset = "16#" + Convert.ToString(hexaToDecimal, 16).ToUpper();
                                }
                                else if(NumberBaseHelper.IsABinary(_writeOffset))
                                {
                                    int binaryToDecimal;
                                    if (!NumberBaseHelper.BinaryToInt(_writeOffset, out binaryToDecimal) || binaryToDecimal < 0 || binaryToDecimal > 65535)
                                    {
                                        return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);
                                    }
                                    WriteOffset = "2#" + Convert.ToString(binaryToDecimal, 2);
                                }
                                else
                                {
                                    int intWriteOffset;
                                    if (!int.TryParse(_writeOffset, out intWriteOffset) || intWriteOffset < 0 || intWriteOffset > 65535)
                                    {
                                        return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 65535);

                                    }
                                    WriteOffset = intWriteOffset.ToString(CultureInfo.InvariantCulture);
                                }

                            }

                            break;
                        }

                    case "WriteLength":
                        {
                            if (!IsWrite)
                            {
                                break;
                            }

                            // The write length limit depends on the access type: 1 to 128 for
                            // WriteMultipleRegisters, exactly 1 for single register and coil
                            // writes, 1 to 123 when combined with a read/write register, and 1 to
                            // 121 for ReadWriteMultipleRegisters. All five write types are
                            // covered.
                            switch (_accessType)
                            {
                                case IoScannerChannelAccessType.WriteMultipleRegisters:
                                    {
                                        int intWriteLength;
                                        if (string.IsNullOrEmpty(_writeLength) || !int.TryParse(_writeLength, out intWriteLength) || intWriteLength < 1 || intWriteLength > 128)
                                        {
                                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 128);
                                        }

                                        WriteLength = intWriteLength.ToString(CultureInfo.InvariantCulture);
                                        break;
                                    }

                                case IoScannerChannelAccessType.WriteSingleRegister:
                                case IoScannerChannelAccessType.WriteSingleCoils:
                                    {
                                        int intWriteLength;
                                        // Only text that parses to 1 passes, so "1" and "01" are
                                        // both accepted. The message shows the range as 1 to 1.
                                        if (string.IsNullOrEmpty(_writeLength) || !int.TryParse(_writeLength, out intWriteLength) || intWriteLength != 1)
                                        {
                                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 1);
                                        }

                                        WriteLength = intWriteLength.ToString(CultureInfo.InvariantCulture);
                                        break;
                                    }

                                case IoScannerChannelAccessType.WriteMultipleRegisters__With_ReadWriteRegister:
                                    {
                                        int intWriteLength;
                                        if (string.IsNullOrEmpty(_writeLength) || !int.TryParse(_writeLength, out intWriteLength) || intWriteLength < 1 || intWriteLength > 123)
                                        {
                                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 123);
                                        }

                                        WriteLength = intWriteLength.ToString(CultureInfo.InvariantCulture);
                                        break;
                                    }

                                case IoScannerChannelAccessType.ReadWriteMultipleRegisters:
                                    {
                                        int intWriteLength;
                                        if (string.IsNullOrEmpty(_writeLength) || !int.TryParse(_writeLength, out intWriteLength) || intWriteLength < 1 || intWriteLength > 121)
                                        {
                                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 121);
                                        }

                                        WriteLength = intWriteLength.ToString(CultureInfo.InvariantCulture);
                                        break;
                                    }
                            }

                            break;
                        }
                }

                // Unknown column names, skipped fields and passing checks all end here; IsValid
                // treats the empty string as meaning no error.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        public string Error
        {
            get
            {
                // Concatenates the messages of the seven checked fields with no separator, so any
                // single failure makes the result non-empty. Evaluating it also runs the
                // write-back normalization of every field in this order. Comment and ErrorHandling
                // are never checked.
                return this["Name"] + this["CyclingTime"] + this["MemoryBit"] + this["ReadOffset"] + this["ReadLength"] + this["WriteOffset"] + this["WriteLength"];
            }
        }

        /// <summary>
        /// Indicates whether the current object or any children is dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                // Reflects only this model's own dirty flag.
                return Dirty;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Save all current data.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // Invalid data returns early and leaves the dirty flag set, so Cancel stays enabled.
            if (!IsValid)
            {
                return;
            }
            SetClean();
        }

        /// <summary>
        /// Clean all current data.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // Raises the CanEditChannel notification before the model is marked clean.
            OnCleanPropertyChanged("CanEditChannel");
            SetClean();
        }

        /// <summary>
        /// Gets a value indicating whether the current object is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // True only when every field check returns an empty string. Reading this runs the
                // whole indexer, including its writes of canonical text.
                return string.IsNullOrEmpty(Error);
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // The object initializer assigns through the setters in the listed order. If
            // AccessType differs from the constructor default, the reset logic runs, and the
            // ReadOffset, ReadLength, WriteOffset, WriteLength and ErrorHandling assignments that
            // follow overwrite those resets. ViewModelBase and ViewModelParent are not copied.
            var advancedAssistant = new IoScannerChannelAdvancedAssistantViewModel()
            {
                Name = Name,
                AccessType = AccessType,
                Trigger = Trigger,
                CyclingTime = CyclingTime,
                MemoryBit = MemoryBit,
                Comment = Comment,
                ReadOffset = ReadOffset,
                ReadLength = ReadLength,
                WriteOffset = WriteOffset,
                WriteLength = WriteLength,
                CanEditChannel = CanEditChannel,
                ErrorHandling = ErrorHandling
            };
            // Marks the copy clean, so the setter calls made while copying do not count as edits
            // on the new instance.
            advancedAssistant.SetClean();
            return advancedAssistant;
        }
        #endregion
    }
}
