/*
 * Edits the channel and fallback value of an I/O scanner PLC object, which is either a
 * DigitalIoScanner or a RegisterIoScanner, and holds the edits in view-model fields until they are
 * saved. The constructor finds the scanner device and channel that the object's address points to
 * in the current project. It uses that channel to decide whether the object is read-only, and it
 * subscribes to the device so that renames show up in DeviceName. CleanCurrentViewModel copies the
 * model's values into the fields, OnModelPropertyChanged refreshes them when the model changes,
 * and SaveCurrentViewModel writes them back only when validation passes. UnsubscribeEvent detaches
 * the device subscription.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class IoScannerObjectViewModel : DataConfigurationViewModelBase
    {
        #region Constructor
        public IoScannerObjectViewModel(BasePlcObject basePlcObject, bool canSymbolBeEmpty = true)
            : base(basePlcObject, canSymbolBeEmpty)
        {
            // The register cast is tried only when the digital cast fails, so at most one of the
            // two typed references is set. Later methods use the register object when it is set
            // and the digital one otherwise.
            _digitalIoScannerObject = basePlcObject as DigitalIoScanner;
            if (_digitalIoScannerObject == null)
            {
                _registerIoScannerObject = basePlcObject as RegisterIoScanner;
            }
            var currentProject =
                ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
            int startAddress;
            // When the project has no I/O scanner entity, the device and channel lookup is
            // skipped. No device subscription is made in that case, and IsReadOnly stays false.
            var ioScanner = IoScannerHelper.GetIoScannerEntity(currentProject, out startAddress);
            if (ioScanner != null)
            {
                var deviceIndex = IoScannerHelper.GetIoScannerDeviceIndex(currentProject);
                // Removing the four address prefixes leaves a dotted triple. For example,
                // "%IWN12.3.0" becomes "12.3.0" and splits into {"12", "3", "0"}; the first part
                // selects the device and the second selects the channel. An address without
                // exactly three parts leaves the object editable and not bound to any device.
                var splittedAddress = basePlcObject.Address.Replace("%IN", string.Empty).Replace("%QN", string.Empty).Replace("%IWN", string.Empty).Replace("%QWN", string.Empty).Split('.');
                if (splittedAddress.Length == 3)
                {
                    // Device numbers in the address are offset by the project's device index, so a
                    // device matches when DeviceId plus deviceIndex equals the first part. With
                    // deviceIndex 10, an address part of 12 selects DeviceId 2.
                    var device =
                        ioScanner.Devices.FirstOrDefault(
                            d => d.DeviceId + deviceIndex == int.Parse(splittedAddress[0]));
                    if (device != null)
                    {
                        _deviceEntity = device;
                        // This subscription keeps DeviceName in step with renames of the device
                        // and is released in UnsubscribeEvent.
                        _deviceEntity.PropertyChanged += OnDeviceEntityPropertyChanged;
                        _deviceName = device.Name;
                        var channel =
                            device.Channels.FirstOrDefault(c => c.ChannelId == int.Parse(splittedAddress[1]));
                        if (channel != null)
                        {
                            // Status channels are recognised by "status" or "STATUS" in their name
                            // and keep whatever CanEditChannel value they already have. For every
                            // other channel the flag is recomputed here.
                            if (!channel.Name.Contains("status") && !channel.Name.Contains("STATUS"))
                            {
                                if (_digitalIoScannerObject != null || _registerIoScannerObject != null)
                                {
                                    var instruction = _digitalIoScannerObject == null
                                        ? _registerIoScannerObject.Address
                                        : _digitalIoScannerObject.Address;
                                    // The channel counts as editable only when converting the
                                    // address back from the bus coupler form returns it unchanged;
                                    // any other result marks it not editable. The flag is written
                                    // onto the shared channel entity, not only onto this view
                                    // model.
                                    channel.CanEditChannel = PlcObjects.ConvertBackInstructionFromBusCoupler(
                                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject,
                                        instruction) == instruction;
                                }
                            }
                            // Read-only follows the channel flag for status channels too, even
                            // though their flag was not recomputed above.
                            IsReadOnly = !channel.CanEditChannel;
                        }
                    }
                }
            }
            // Loads Channel and FallbackValue from the model so that the fields start out equal to
            // the saved values.
            CleanCurrentViewModel();
        }
        #endregion

        #region Fields
        private readonly DigitalIoScanner _digitalIoScannerObject;
        private readonly RegisterIoScanner _registerIoScannerObject;
        /// <summary>
        /// The device that the address resolved to, or null when none matched. It is kept so that
        /// its PropertyChanged handler can be detached later.
        /// </summary>
        private readonly SerialLineIoScannerDeviceEntity _deviceEntity;
        private string _deviceName;
        private string _channel;
        private string _fallbackValue;
        private bool _isReadOnly;


        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates wheter the object configuration is editable or not
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }

            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        /// <summary>
        /// Get or sets the parent device name of an io scanner
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }

            set
            {
                if (_deviceName != value)
                {
                    _deviceName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        /// <summary>
        /// Get or sets the child channel name of an io scanner
        /// </summary>
        public string Channel
        {
            get { return _channel; }

            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the fallback value
        /// </summary>
        public string FallbackValue
        {
            get { return _fallbackValue; }

            set
            {
                if (_fallbackValue != value)
                {
                    _fallbackValue = value;
                    OnPropertyChanged("FallbackValue");
                }
            }
        }

        #endregion Properties

        #region Methods

        private void OnDeviceEntityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only a device rename is mirrored here; other device property changes are ignored.
            if (args.PropertyName == "Name")
            {
                DeviceName = _deviceEntity.Name;
            }
        }

        /// <summary>
        /// When the model raises Channel or FallbackValue, the matching field is overwritten with
        /// the model's value before the base handler runs. Any unsaved edit to that field is lost.
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "Channel")
            {
                if (_registerIoScannerObject != null)
                {
                    Channel = _registerIoScannerObject.Channel;
                }
                else
                {
                    Channel = _digitalIoScannerObject.Channel;
                }
            }
            else if (e.PropertyName == "FallbackValue")
            {
                if (_registerIoScannerObject != null)
                {
                    // The value is formatted with the invariant culture so that the text does not
                    // depend on the user's locale.
                    FallbackValue = _registerIoScannerObject.FallbackValue.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    FallbackValue = _digitalIoScannerObject.FallbackValue.ToString(CultureInfo.InvariantCulture);
                }
            }

            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // IsValid includes the fallback check, so the parse below only sees text that already
            // parses as Int16 (register object) or equals "0" or "1" (digital object). Invalid
            // edits are neither written to the model nor passed to the base save.
            if (IsValid)
            {
                Int16.TryParse(_fallbackValue, out var fallbackResult);

                if (_registerIoScannerObject != null)
                {
                    _registerIoScannerObject.Channel = _channel;
                    _registerIoScannerObject.FallbackValue = fallbackResult;
                }
                else
                {
                    _digitalIoScannerObject.Channel = _channel;
                    _digitalIoScannerObject.FallbackValue = fallbackResult;
                }

                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Sealed because the constructor calls it, which means no derived override can run before
        /// a subclass constructor has finished.
        /// </summary>
        public sealed override void CleanCurrentViewModel()
        {
            if (_registerIoScannerObject != null)
            {
                Channel = _registerIoScannerObject.Channel;
                FallbackValue = _registerIoScannerObject.FallbackValue.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                Channel = _digitalIoScannerObject.Channel;
                FallbackValue = _digitalIoScannerObject.FallbackValue.ToString(CultureInfo.InvariantCulture);
            }

            base.CleanCurrentViewModel();
        }

        /// <summary>
        /// Valid only when the base rules pass and the combined error text, which includes the
        /// fallback check, is empty.
        /// </summary>
        public override bool IsValid => base.IsValid && string.IsNullOrEmpty(Error);

        /// <summary>
        /// Appends the fallback message to the base error text; an empty result means there are no
        /// errors.
        /// </summary>
        public override string Error => base.Error + this["FallbackValue"];

        public override string this[string columnName]
        {
            get
            {
                if (columnName.Equals("FallbackValue"))
                {
                    // Null or empty fallback text is reported as a required field before any range
                    // check is made.
                    if (string.IsNullOrEmpty(_fallbackValue))
                    {
                        return LocalizationResources.RequiredFieldEmpty;
                    }
                    else
                    {
                        if (_registerIoScannerObject != null)
                        {
                            // Register fallbacks accept any Int16 text from -32768 to 32767. For
                            // example, "40000" fails and the message reports that range.
                            if (!Int16.TryParse(_fallbackValue, out var resultRegisterFallback))
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, Int16.MinValue, Int16.MaxValue);
                            }
                        }
                        else
                        {
                            // Digital fallbacks accept only the exact strings "0" and "1", so
                            // values such as " 1" or "01" are rejected.
                            if (_fallbackValue != "0" && _fallbackValue != "1")
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 1);
                            }
                        }
                    }
                }

                // Other columns, and a fallback that passes its check, fall through to the base
                // validation.
                return base[columnName];
            }
        }

        /// <summary>
        /// Detaches the device rename handler added in the constructor after the base
        /// unsubscription runs. Without this step, the device keeps a reference to this view model
        /// through its event.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();

            if (_deviceEntity != null)
            {
                _deviceEntity.PropertyChanged -= OnDeviceEntityPropertyChanged;
            }
        }
        #endregion Methods
    }
}
