/*
 * Backs the channel editor of one IO scanner device by keeping an observable list of channel view
 * models and five dictionaries that map address objects to the address strings they should carry,
 * and by keeping the two in step. Adding or removing a channel fires OnChannelsCollectionChanged,
 * which creates or drops that channel's addresses and renumbers the others; UpdateChannelAddresses
 * resizes them after a channel's access type or lengths change. InitializeAddresses loads the
 * dictionaries from an entity, and SaveChannelAddresses writes the pending strings back to that
 * entity and calls the context's PlcObjects create and remove methods. Cancel rebuilds the
 * channels and addresses from whatever instance ViewModelBase holds, and Clone can produce such an
 * instance. Address strings are a prefix, the device index, a dot, the channel id, a dot and an
 * item index, as in "%IWN3.1.0"; status strings such as "%IWNS3.1" stop after the channel id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo through the string indexer and Error near the end of the class,
    /// and ICloneable through Clone, which builds a copy with cloned address keys and its own
    /// channel list.
    /// </summary>
    public class IoScannerChannelsAssistantViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, ICloneable
    {
        /// <summary>
        /// Clipboard format name. CopyChannelCommandExecute and GetChannelFromClipboard pass the
        /// same text as a literal instead of this constant, so renaming the format means changing
        /// every one of those places.
        /// </summary>
        private const string IoScannerChannelClipboard = "IoScannerChannelClipboard";

        private ICommand _addChannelCommand;

        private ICommand _deleteChannelCommand;

        private ICommand _moveUpChannelCommand;

        private ICommand _moveDownChannelCommand;

        private ICommand _copyChannelCommand;

        private ICommand _pasteChannelCommand;

        private ICommand _applyChannelsAssistantCommand;

        private ICommand _cancelChannelsAssistantCommand;

        /// <summary>
        /// Channels in display order. Add gives each new channel the current Count as its id, and
        /// delete sets every id to its position, so these two operations keep ChannelId equal to
        /// the list position that the address strings rely on. The constructor attaches the
        /// CollectionChanged handler, and Clone detaches it for a short time.
        /// </summary>
        private readonly ObservableCollection<IoScannerChannelViewModel> _channels;

        /// <summary>
        /// Target of delete, copy and paste. Every Execute for those commands dereferences it, so
        /// each matching CanExecute tests it for null first.
        /// </summary>
        private IoScannerChannelViewModel _selectedChannel;

        /// <summary>
        /// Start of default channel names, which have the form device name, "_", the localized
        /// Channel text, then a number. AddChannelCommandExecute builds names from it, and
        /// DeleteChannelCommandExecute compares names against it.
        /// </summary>
        private string _deviceName;

        /// <summary>
        /// Device number written into every generated address string and used as the prefix filter
        /// when loading addresses. After construction only UpdateDeviceIndex changes it.
        /// </summary>
        private int _deviceIndex;

        /// <summary>
        /// Digital input entries, whose strings start with %IN. All five dictionaries have the same
        /// shape: the key is an address object, either an entity instance loaded by
        /// InitializeAddresses or a new object created here, and the value is the address string it
        /// should carry. After a renumber or a device index change the value can differ from the
        /// key's Address until SaveChannelAddresses copies the value across.
        /// </summary>
        private readonly Dictionary<DigitalIoScanner, string> _digitalInputsIoScanner;

        /// <summary>
        /// Digital output entries, whose strings start with %QN.
        /// </summary>
        private readonly Dictionary<DigitalIoScanner, string> _digitalOutputsIoScanner;

        /// <summary>
        /// Register input entries, whose strings start with %IWN.
        /// </summary>
        private readonly Dictionary<RegisterIoScanner, string> _registerInputsIoScanner;

        /// <summary>
        /// Register output entries, whose strings start with %QWN.
        /// </summary>
        private readonly Dictionary<RegisterIoScanner, string> _registerOutputsIoScanner;

        /// <summary>
        /// Status entries, one for each channel, shaped as "%IWNS{device}.{channel}" with no item
        /// index.
        /// </summary>
        private readonly Dictionary<RegisterIoScannerStatus, string> _registerInputsStatusIoScanner;

        /// <summary>
        /// Channels that have been passed to RemoveChannelAddresses, by a delete or by a paste.
        /// InitializeAddresses, ResetAddresses, SaveChannelAddresses and RemoveAllChannelAddresses
        /// each empty it, and RemovedChannels exposes it.
        /// </summary>
        private readonly List<IoScannerChannelViewModel> _removedChannels;

        /// <summary>
        /// Supplies ModbusIoScanChannelMax, the limit that AddChannelCommandCanExecute compares the
        /// channel count against.
        /// </summary>
        private readonly TechnicalConfiguration _technicalConfiguration;

        /// <summary>
        /// Owning device view model. It supplies the Dev* display values and IsTcp, and it receives
        /// Apply through SaveCurrentViewModel and RaiseDirty after a cancel. Only
        /// ApplyChannelsAssistantCommandExecute tests it for null; the Dev* getters, IsTcp,
        /// AddChannelCommandCanExecute and the cancel path use it directly, so those members need a
        /// non-null parent.
        /// </summary>
        private readonly IoScannerDeviceViewModel _parent;

        /// <summary>
        /// Each command is created on the first read of its property, and the same instance is
        /// returned on every later read. Execute and CanExecute are forwarded to the private
        /// methods of the matching name further down.
        /// </summary>
        public ICommand AddChannelCommand
        {
            get
            {
                return this._addChannelCommand ?? (this._addChannelCommand = new RelayCommand(delegate
                {
                    this.AddChannelCommandExecute();
                }, () => this.AddChannelCommandCanExecute()));
            }
        }

        public ICommand DeleteChannelCommand
        {
            get
            {
                return this._deleteChannelCommand ?? (this._deleteChannelCommand = new RelayCommand(delegate
                {
                    this.DeleteChannelCommandExecute();
                }, () => this.DeleteChannelCommandCanExecute()));
            }
        }

        public ICommand MoveUpChannelCommand
        {
            get
            {
                return this._moveUpChannelCommand ?? (this._moveUpChannelCommand = new RelayCommand(delegate
                {
                    this.MoveUpChannelCommandExecute();
                }, () => this.MoveUpChannelCommandCanExecute()));
            }
        }

        public ICommand MoveDownChannelCommand
        {
            get
            {
                return this._moveDownChannelCommand ?? (this._moveDownChannelCommand = new RelayCommand(delegate
                {
                    this.MoveDownChannelCommandExecute();
                }, () => this.MoveDownChannelCommandCanExecute()));
            }
        }

        public ICommand CopyChannelCommand
        {
            get
            {
                return this._copyChannelCommand ?? (this._copyChannelCommand = new RelayCommand(delegate
                {
                    this.CopyChannelCommandExecute();
                }, () => this.CopyChannelCommandCanExecute()));
            }
        }

        public ICommand PasteChannelCommand
        {
            get
            {
                return this._pasteChannelCommand ?? (this._pasteChannelCommand = new RelayCommand(delegate
                {
                    this.PasteChannelCommandExecute();
                }, () => this.PasteChannelCommandCanExecute()));
            }
        }

        public ICommand ApplyChannelsAssistantCommand
        {
            get
            {
                return this._applyChannelsAssistantCommand ?? (this._applyChannelsAssistantCommand = new RelayCommand(delegate
                {
                    this.ApplyChannelsAssistantCommandExecute();
                }, () => this.ApplyChannelsAssistantCommandCanExecute()));
            }
        }

        public ICommand CancelChannelsAssistantCommand
        {
            get
            {
                return this._cancelChannelsAssistantCommand ?? (this._cancelChannelsAssistantCommand = new RelayCommand(delegate
                {
                    this.CancelChannelsAssistantCommandExecute();
                }, () => this.CancelChannelsAssistantCommandCanExecute()));
            }
        }

        /// <summary>
        /// The Dev* properties read the parent's current values on every access and keep no state
        /// here. Nothing in this class raises PropertyChanged for them.
        /// </summary>
        public string DevName => this._parent.DeviceName;

        public string DevAddress => this._parent.Address;

        public string DevTypeName => this._parent.DeviceTypeName;

        public string DevSlaveAddr => this._parent.SlaveAddress;

        /// <summary>
        /// True when the parent's DeviceIndex is 300 or more. It reads the parent's index, not this
        /// class's _deviceIndex.
        /// </summary>
        public bool IsTcp => this._parent.DeviceIndex >= 300;

        /// <summary>
        /// Snapshot that CancelChannelsAssistantCommandExecute restores from; when it is null,
        /// Cancel does nothing. It is set from outside, and this class never assigns or copies it,
        /// Clone included.
        /// </summary>
        public IoScannerChannelsAssistantViewModel ViewModelBase { get; set; }

        public ObservableCollection<IoScannerChannelViewModel> Channels => this._channels;

        /// <summary>
        /// The setter does nothing when the same instance is assigned again. It notifies through
        /// OnCleanPropertyChanged, whereas DeviceName uses OnPropertyChanged.
        /// </summary>
        public IoScannerChannelViewModel SelectedChannel
        {
            get
            {
                return this._selectedChannel;
            }
            set
            {
                if (this._selectedChannel != value)
                {
                    this._selectedChannel = value;
                    this.OnCleanPropertyChanged("SelectedChannel");
                }
            }
        }

        /// <summary>
        /// Changing the name does not rename existing channels or their addresses. It only affects
        /// names that add builds later and the default-name check in delete, so channels named
        /// under an earlier device name keep their names when a delete renumbers the list.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this._deviceName;
            }
            set
            {
                if (value != this._deviceName)
                {
                    this._deviceName = value;
                    base.OnPropertyChanged("DeviceName");
                }
            }
        }

        /// <summary>
        /// Resolved through the service locator on every read. Its CanEditConfiguration flag gates
        /// every command except Cancel and the move commands.
        /// </summary>
        public IApplicationContext Context => ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;

        /// <summary>
        /// The dictionaries are returned as live instances, so a caller that adds or removes
        /// entries changes this view model's address state directly. Clone fills a new instance in
        /// exactly this way.
        /// </summary>
        public Dictionary<DigitalIoScanner, string> DigitalInputsIoScanner => this._digitalInputsIoScanner;

        public Dictionary<DigitalIoScanner, string> DigitalOutputsIoScanner => this._digitalOutputsIoScanner;

        public Dictionary<RegisterIoScanner, string> RegisterInputsIoScanner => this._registerInputsIoScanner;

        public Dictionary<RegisterIoScanner, string> RegisterOutputsIoScanner => this._registerOutputsIoScanner;

        public Dictionary<RegisterIoScannerStatus, string> RegisterInputsStatusIoScanner => this._registerInputsStatusIoScanner;

        public List<IoScannerChannelViewModel> RemovedChannels => this._removedChannels;

        public IoScannerChannelsAssistantViewModel(int deviceIndex, TechnicalConfiguration technicalConfiguration, IoScannerDeviceViewModel parent)
        {
            this._parent = parent;
            this._technicalConfiguration = technicalConfiguration;
            this._deviceIndex = deviceIndex;
            this._channels = new ObservableCollection<IoScannerChannelViewModel>();
            // Attached before any channel exists, so every channel added later, including the ones
            // Cancel adds back, gets its addresses generated by the handler.
            this._channels.CollectionChanged += this.OnChannelsCollectionChanged;
            this._digitalInputsIoScanner = new Dictionary<DigitalIoScanner, string>();
            this._digitalOutputsIoScanner = new Dictionary<DigitalIoScanner, string>();
            this._registerInputsIoScanner = new Dictionary<RegisterIoScanner, string>();
            this._registerOutputsIoScanner = new Dictionary<RegisterIoScanner, string>();
            this._registerInputsStatusIoScanner = new Dictionary<RegisterIoScannerStatus, string>();
            this._removedChannels = new List<IoScannerChannelViewModel>();
            // Calls SetClean so that the new instance starts from a clean state even though the
            // constructor has just set its fields.
            this.CleanCurrentViewModel();
        }

        private bool AddChannelCommandCanExecute()
        {
            // Three conditions must all hold: the device is not a PreferredDevice, configuration
            // editing is allowed, and the list is below ModbusIoScanChannelMax. With a maximum of
            // 10, for example, the eleventh add is refused because Count is already 10.
            return this._parent.DeviceGeneralType != IoScannerDeviceType.PreferredDevice && this.Context.CanEditConfiguration && this._channels.Count < this._technicalConfiguration.ModbusIoScanChannelMax;
        }

        private void AddChannelCommandExecute()
        {
            // Defaults for a new channel are AutomaticDetection with read and write length 1 at
            // offset 0, a cyclic trigger with CyclingTime "20", and an empty memory bit and
            // comment. With device name "Pump" and two existing channels, the name becomes "Pump_"
            // followed by the localized Channel text and 2.
            IoScannerChannelAdvancedAssistantViewModel advancedAssistantViewModel = new IoScannerChannelAdvancedAssistantViewModel
            {
                Name = this._deviceName + "_" + LocalizationResources.Channel + this._channels.Count,
                AccessType = IoScannerChannelAccessType.AutomaticDetection,
                Trigger = IoScannerChannelTrigger.Cyclic,
                CyclingTime = "20",
                MemoryBit = string.Empty,
                Comment = string.Empty,
                ReadOffset = "0",
                ReadLength = "1",
                WriteOffset = "0",
                WriteLength = "1"
            };
            // ChannelId is the Count before the add, which is also the new item's position. The
            // Add raises CollectionChanged, so AddNewChannelAddresses runs at once: as the third
            // channel on device 5 with the defaults above, it creates "%IWNS5.2", "%IWN5.2.0" and
            // "%QWN5.2.0".
            this._channels.Add(new IoScannerChannelViewModel(this._channels.Count, advancedAssistantViewModel));
        }

        private bool DeleteChannelCommandCanExecute()
        {
            // Needs a selected channel that is editable, so a channel whose CanEditChannel is
            // false can be neither deleted nor pasted over.
            return this.Context.CanEditConfiguration && this._selectedChannel != null && this._selectedChannel.ChannelAdvancedAssistantViewModel.CanEditChannel;
        }

        private void DeleteChannelCommandExecute()
        {
            // Read before Remove because the selection then moves to the channel that ends up at
            // this position.
            int index = this._selectedChannel.ChannelId;
            // Remove raises CollectionChanged, and its handler runs RemoveChannelAddresses while
            // the remaining channels still have their old ids. That method uses the old ids to
            // renumber the address strings, so the id loop below has to run after it.
            this.Channels.Remove(this._selectedChannel);
            if (this._channels.Count > 0)
            {
                // Selects the channel that moved into the freed position, or the new last channel
                // when the deleted one was last. For example, deleting id 2 from ids 0 to 2 leaves
                // two channels, and index 2 is past the end, so the last one is selected.
                this.SelectedChannel = ((index >= this._channels.Count) ? this._channels.Last<IoScannerChannelViewModel>() : this._channels[index]);
            }
            // Sets each channel's id to its position and renames channels that still carry the
            // default name for their old number. Deleting channel 1 of three on device "Pump"
            // moves the old channel 2 to position 1; if it is still named "Pump_" plus the Channel
            // text plus "2", it becomes the same name ending in "1", while custom names stay as
            // they are.
            for (int i = 0; i < this._channels.Count; i++)
            {
                IoScannerChannelViewModel channel = this._channels[i];
                channel.ChannelId = i;
                if (string.Equals(channel.ChannelAdvancedAssistantViewModel.Name, string.Concat(new object[]
                {
                    this._deviceName,
                    "_",
                    LocalizationResources.Channel,
                    i + 1
                })))
                {
                    channel.ChannelAdvancedAssistantViewModel.Name = string.Concat(new object[]
                    {
                        this._deviceName,
                        "_",
                        LocalizationResources.Channel,
                        i
                    });
                }
            }
        }

        private bool MoveUpChannelCommandCanExecute()
        {
            return false;
        }

        private void MoveUpChannelCommandExecute()
        {
            this._channels.Move(this._channels.IndexOf(this._selectedChannel), this._channels.IndexOf(this._selectedChannel) - 1);
            for (int i = 0; i < this._channels.Count; i++)
            {
                this._channels[i].ChannelId = i;
            }
        }

        private bool MoveDownChannelCommandCanExecute()
        {
            return false;
        }

        private void MoveDownChannelCommandExecute()
        {
            this._channels.Move(this._channels.IndexOf(this._selectedChannel), this._channels.IndexOf(this._selectedChannel) + 1);
            for (int i = 0; i < this._channels.Count; i++)
            {
                this._channels[i].ChannelId = i;
            }
        }

        private bool CopyChannelCommandCanExecute()
        {
            // Needs only a selection and edit rights. Unlike delete and paste, copy also works on
            // a channel that is not editable.
            return this.Context.CanEditConfiguration && this._selectedChannel != null;
        }

        private void CopyChannelCommandExecute()
        {
            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                // The channel is written as XML through IoScannerChannelLightViewModel, a flat
                // object with the advanced assistant's fields, rather than through the channel
                // view model itself.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(IoScannerChannelLightViewModel));
                // ChannelId and CanEditChannel are serialized as well, but paste ignores both: the
                // target keeps its own id and is always made editable.
                xmlSerializer.Serialize(stringWriter, new IoScannerChannelLightViewModel
                {
                    ChannelId = this._selectedChannel.ChannelId,
                    Name = this._selectedChannel.ChannelAdvancedAssistantViewModel.Name,
                    AccessType = this._selectedChannel.ChannelAdvancedAssistantViewModel.AccessType,
                    Trigger = this._selectedChannel.ChannelAdvancedAssistantViewModel.Trigger,
                    CyclingTime = this._selectedChannel.ChannelAdvancedAssistantViewModel.CyclingTime,
                    MemoryBit = this._selectedChannel.ChannelAdvancedAssistantViewModel.MemoryBit,
                    Comment = this._selectedChannel.ChannelAdvancedAssistantViewModel.Comment,
                    ReadOffset = this._selectedChannel.ChannelAdvancedAssistantViewModel.ReadOffset,
                    ReadLength = this._selectedChannel.ChannelAdvancedAssistantViewModel.ReadLength,
                    WriteOffset = this._selectedChannel.ChannelAdvancedAssistantViewModel.WriteOffset,
                    WriteLength = this._selectedChannel.ChannelAdvancedAssistantViewModel.WriteLength,
                    CanEditChannel = this._selectedChannel.ChannelAdvancedAssistantViewModel.CanEditChannel,
                    ErrorHandling = this._selectedChannel.ChannelAdvancedAssistantViewModel.ErrorHandling
                });
                // Clearing first removes every other format the clipboard held, so only the
                // channel data remains.
                Clipboard.Clear();
                // Stored as a string under the custom format name, which is the same name that
                // GetChannelFromClipboard checks for and reads back.
                Clipboard.SetData("IoScannerChannelClipboard", stringWriter.ToString());
            }
        }

        private bool PasteChannelCommandCanExecute()
        {
            // In addition to the delete conditions, a readable channel must be on the clipboard.
            // GetChannelFromClipboard therefore deserializes the clipboard content every time this
            // CanExecute is evaluated.
            return this.Context.CanEditConfiguration && this._selectedChannel != null && this._selectedChannel.ChannelAdvancedAssistantViewModel.CanEditChannel && this.GetChannelFromClipboard() != null;
        }

        private void PasteChannelCommandExecute()
        {
            // Read again instead of reusing the result from CanExecute, because the clipboard can
            // change in between; a null result turns the paste into a no-op.
            IoScannerChannelLightViewModel channelFromClipboard = this.GetChannelFromClipboard();
            if (channelFromClipboard != null)
            {
                // Runs before the fields are overwritten. It drops every address string that
                // belongs to the target's id and adds the target to _removedChannels; its
                // renumbering pass replaces each id with the same number when ids already match
                // positions, so no other channel's strings change.
                this.RemoveChannelAddresses(this._selectedChannel);
                // ChannelId is not copied, so the pasted settings stay at the target's id and
                // position in the list.
                this._selectedChannel.ChannelAdvancedAssistantViewModel.Name = channelFromClipboard.Name;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.AccessType = channelFromClipboard.AccessType;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.Trigger = channelFromClipboard.Trigger;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.CyclingTime = channelFromClipboard.CyclingTime;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.MemoryBit = channelFromClipboard.MemoryBit;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.Comment = channelFromClipboard.Comment;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.ReadOffset = channelFromClipboard.ReadOffset;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.ReadLength = channelFromClipboard.ReadLength;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.WriteOffset = channelFromClipboard.WriteOffset;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.WriteLength = channelFromClipboard.WriteLength;
                // A pasted channel is always editable, whatever the source channel's setting was.
                this._selectedChannel.ChannelAdvancedAssistantViewModel.CanEditChannel = true;
                this._selectedChannel.ChannelAdvancedAssistantViewModel.ErrorHandling = channelFromClipboard.ErrorHandling;
                // Rebuilds the status entry and the items for the pasted access type and lengths
                // under the target's id, with the pasted name. Pasting an AutomaticDetection
                // channel with read length 2 and write length 1 onto channel 4 of device 3 gives
                // "%IWNS3.4", "%IWN3.4.0", "%IWN3.4.1" and "%QWN3.4.0".
                this.AddNewChannelAddresses(this._selectedChannel);
            }
        }

        private bool ApplyChannelsAssistantCommandCanExecute()
        {
            // Apply is offered only while editing is allowed and IsValid holds, meaning no channel
            // reports error text or an invalid state.
            return this.Context.CanEditConfiguration && this.IsValid;
        }

        private void ApplyChannelsAssistantCommandExecute()
        {
            // Saving is handed to the parent. This method does not call this view model's own
            // SaveCurrentViewModel.
            if (this._parent != null)
            {
                this._parent.SaveCurrentViewModel();
            }
        }

        private bool CancelChannelsAssistantCommandCanExecute()
        {
            // Cancel is available whenever this view model or any channel is dirty, even when
            // editing is not allowed.
            return this.DeepDirty;
        }

        private void CancelChannelsAssistantCommandExecute()
        {
            // Without a snapshot there is no state to return to, so Cancel does nothing.
            if (this.ViewModelBase != null)
            {
                // Both flags are read before the restore because SetDeepClean below calls SetClean
                // on this view model and on every channel. These captured values decide afterwards
                // whether the parent is notified.
                bool dirty = this._parent.Dirty;
                bool deepDirty = this.DeepDirty;
                // Clear raises a Reset notification, which carries no OldItems.
                // RemoveChannelAddresses is therefore not called and _removedChannels is not
                // extended; the dictionaries keep their entries until ResetAddresses replaces
                // them.
                this.Channels.Clear();
                foreach (IoScannerChannelViewModel channel in this.ViewModelBase.Channels)
                {
                    // Each restored channel wraps the result of the snapshot channel's own Clone,
                    // not the snapshot's instance, and keeps the snapshot's ChannelId. Every Add
                    // fires AddNewChannelAddresses, and ResetAddresses discards those generated
                    // entries straight afterwards.
                    this.Channels.Add(new IoScannerChannelViewModel(channel.ChannelId, channel.ChannelAdvancedAssistantViewModel.Clone() as IoScannerChannelAdvancedAssistantViewModel));
                }
                // Replaces all five dictionaries with the snapshot's keys, so the restored address
                // state comes from the snapshot and not from the entries generated by the adds
                // above.
                this.ResetAddresses(this.ViewModelBase);
                this.SetDeepClean();
                // The parent is notified only when one of the flags read before the restore was
                // set.
                if (dirty || deepDirty)
                {
                    this._parent.RaiseDirty();
                }
            }
        }

        /// <summary>
        /// Returns null when the custom format is missing, when its data is not a string, or when
        /// it fails to deserialize. Every exception, clipboard access errors included, is logged
        /// and swallowed, so callers only need to check for null.
        /// </summary>
        private IoScannerChannelLightViewModel GetChannelFromClipboard()
        {
            IoScannerChannelLightViewModel lightViewModel = null;
            try
            {
                if (Clipboard.ContainsData("IoScannerChannelClipboard"))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(IoScannerChannelLightViewModel));
                    string clipboardText = Clipboard.GetData("IoScannerChannelClipboard") as string;
                    if (clipboardText != null)
                    {
                        using (StringReader stringReader = new StringReader(clipboardText))
                        {
                            // Setting CheckCharacters to false makes the reader accept characters
                            // that are invalid in XML instead of throwing on them.
                            using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings
                            {
                                CheckCharacters = false
                            }))
                            {
                                // The as cast yields null when the XML deserializes to an object
                                // of another type.
                                lightViewModel = (xmlSerializer.Deserialize(xmlReader) as IoScannerChannelLightViewModel);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.ToString(), new object[0]);
            }
            return lightViewModel;
        }

        private void OnChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Raises a Channels property change on every list change, in addition to the
            // collection's own notification.
            base.OnPropertyChanged("Channels");
            // On an add, NewItems holds the new channel, and its addresses are generated. On a
            // remove, OldItems holds the removed channel, and its addresses are dropped and the
            // rest renumbered. A Reset from Clear carries neither list, so the dictionaries stay
            // as they are.
            if (args.NewItems != null)
            {
                foreach (IoScannerChannelViewModel scannerChannelViewModel in args.NewItems)
                {
                    this.AddNewChannelAddresses(scannerChannelViewModel);
                }
            }
            if (args.OldItems != null)
            {
                foreach (IoScannerChannelViewModel scannerChannelViewModel2 in args.OldItems)
                {
                    this.RemoveChannelAddresses(scannerChannelViewModel2);
                }
            }
        }

        /// <summary>
        /// Returns an empty string for every property name, so bindings never receive a
        /// per-property error from this class; errors are reported only in aggregate through Error.
        /// </summary>
        public string this[string columnName] => string.Empty;

        /// <summary>
        /// Joins each channel's Error in list order, starting from an empty string. With no
        /// channels, or with no channel errors, the result is empty, which IsValid accepts.
        /// </summary>
        public string Error => this._channels.Aggregate(string.Empty, (string current, IoScannerChannelViewModel vm) => current + vm.Error);

        public bool DeepDirty
        {
            get
            {
                // True when this view model's own Dirty flag is set or when any channel reports
                // DeepDirty; Cancel's CanExecute depends on it.
                return base.Dirty || this._channels.Any((IoScannerChannelViewModel c) => c.DeepDirty);
            }
        }

        public void SaveCurrentViewModel()
        {
            // When the state is invalid, SetClean is skipped, so the call has no effect.
            if (this.IsValid)
            {
                base.SetClean();
            }
        }

        /// <summary>
        /// Unlike SaveCurrentViewModel, this method calls SetClean without any validity check. The
        /// constructor uses it.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            base.SetClean();
        }

        /// <summary>
        /// Valid only when the joined Error text is empty and every channel's IsValid is true. An
        /// empty channel list is therefore valid.
        /// </summary>
        public bool IsValid => string.IsNullOrEmpty(this.Error) && this._channels.All((IoScannerChannelViewModel c) => c.IsValid);

        /// <summary>
        /// Calls SetClean on this object and then on each channel in the list. Clone and Cancel
        /// call it so that their result starts without pending changes.
        /// </summary>
        public void SetDeepClean()
        {
            base.SetClean();
            foreach (IoScannerChannelViewModel scannerChannelViewModel in this._channels)
            {
                scannerChannelViewModel.SetClean();
            }
        }

        public object Clone()
        {
            // The copy is built with the same device index, technical configuration and parent.
            // Its constructor attaches OnChannelsCollectionChanged, and the next statement
            // detaches it again.
            IoScannerChannelsAssistantViewModel assistantViewModel = new IoScannerChannelsAssistantViewModel(this._deviceIndex, this._technicalConfiguration, this._parent);
            // While the handler is detached, adding the cloned channels generates no addresses, so
            // the copy's dictionaries hold only the entries copied below.
            assistantViewModel.Channels.CollectionChanged -= assistantViewModel.OnChannelsCollectionChanged;
            using (IEnumerator<IoScannerChannelViewModel> enumerator = this.Channels.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IoScannerChannelViewModel current = enumerator.Current;
                    assistantViewModel.Channels.Add(current.Clone() as IoScannerChannelViewModel);
                }
            }
            // Each dictionary entry is copied as the result of its key's Clone, paired with the
            // same pending string. The copy's dictionaries therefore do not hold this instance's
            // key objects, some of which may be the entity's own.
            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair in this._digitalInputsIoScanner)
            {
                assistantViewModel.DigitalInputsIoScanner.Add(keyValuePair.Key.Clone() as DigitalIoScanner, keyValuePair.Value);
            }
            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair2 in this._digitalOutputsIoScanner)
            {
                assistantViewModel.DigitalOutputsIoScanner.Add(keyValuePair2.Key.Clone() as DigitalIoScanner, keyValuePair2.Value);
            }
            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair3 in this._registerInputsIoScanner)
            {
                assistantViewModel.RegisterInputsIoScanner.Add(keyValuePair3.Key.Clone() as RegisterIoScanner, keyValuePair3.Value);
            }
            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair4 in this._registerOutputsIoScanner)
            {
                assistantViewModel.RegisterOutputsIoScanner.Add(keyValuePair4.Key.Clone() as RegisterIoScanner, keyValuePair4.Value);
            }
            foreach (KeyValuePair<RegisterIoScannerStatus, string> keyValuePair5 in this._registerInputsStatusIoScanner)
            {
                assistantViewModel.RegisterInputsStatusIoScanner.Add(keyValuePair5.Key.Clone() as RegisterIoScannerStatus, keyValuePair5.Value);
            }
            // Reattached so that channels added to the copy later get their addresses as usual.
            assistantViewModel.Channels.CollectionChanged += assistantViewModel.OnChannelsCollectionChanged;
            // Makes the copy start from a clean state whatever this instance's flags are.
            assistantViewModel.SetDeepClean();
            return assistantViewModel;
        }

        /// <summary>
        /// Rebuilds the dictionaries from an entity. Each entity item whose Address starts with the
        /// prefix plus this device's index is taken, with the entity object itself as the key and
        /// its current Address as the value, so SaveChannelAddresses later finds the same object
        /// with ==. _removedChannels is emptied as well.
        /// </summary>
        public void InitializeAddresses(IoScannerEntityBase ioScannerEntity)
        {
            this._digitalInputsIoScanner.Clear();
            this._digitalOutputsIoScanner.Clear();
            this._registerInputsIoScanner.Clear();
            this._registerOutputsIoScanner.Clear();
            this._registerInputsStatusIoScanner.Clear();
            this._removedChannels.Clear();
            // The prefix test compares text only. With device index 3, "%IWN3" does not match
            // "%IWNS3.0" because the fifth character differs ('3' against 'S'), which keeps
            // register inputs and status entries apart; "%IN3" cannot match a "%IWN" string
            // either.
            foreach (DigitalIoScanner ioScanner in from d in ioScannerEntity.DigitalInputsIoScanner
                                                   where d.Address.StartsWith("%IN" + this._deviceIndex)
                                                   select d)
            {
                this._digitalInputsIoScanner.Add(ioScanner, ioScanner.Address);
            }
            foreach (DigitalIoScanner ioScanner2 in from d in ioScannerEntity.DigitalOutputsIoScanner
                                                    where d.Address.StartsWith("%QN" + this._deviceIndex)
                                                    select d)
            {
                this._digitalOutputsIoScanner.Add(ioScanner2, ioScanner2.Address);
            }
            foreach (RegisterIoScanner ioScanner3 in from d in ioScannerEntity.RegisterInputsIoScanner
                                                     where d.Address.StartsWith("%IWN" + this._deviceIndex)
                                                     select d)
            {
                this._registerInputsIoScanner.Add(ioScanner3, ioScanner3.Address);
            }
            foreach (RegisterIoScanner ioScanner4 in from d in ioScannerEntity.RegisterOutputsIoScanner
                                                     where d.Address.StartsWith("%QWN" + this._deviceIndex)
                                                     select d)
            {
                this._registerOutputsIoScanner.Add(ioScanner4, ioScanner4.Address);
            }
            foreach (RegisterIoScannerStatus ioScanner5 in from d in ioScannerEntity.RegisterInputsStatusIoScanner
                                                           where d.Address.StartsWith("%IWNS" + this._deviceIndex)
                                                           select d)
            {
                this._registerInputsStatusIoScanner.Add(ioScanner5, ioScanner5.Address);
            }
        }

        /// <summary>
        /// Uses the same filtering as InitializeAddresses, but the source is the snapshot's
        /// dictionary keys, and the value stored is each key's Address rather than the snapshot's
        /// pending string. The key objects are shared with the snapshot, not cloned.
        /// </summary>
        private void ResetAddresses(IoScannerChannelsAssistantViewModel viewModelBase)
        {
            this._digitalInputsIoScanner.Clear();
            this._digitalOutputsIoScanner.Clear();
            this._registerInputsIoScanner.Clear();
            this._registerOutputsIoScanner.Clear();
            this._registerInputsStatusIoScanner.Clear();
            this._removedChannels.Clear();
            foreach (DigitalIoScanner ioScanner2 in from d in viewModelBase.DigitalInputsIoScanner.Keys
                                                    where d.Address.StartsWith("%IN" + this._deviceIndex)
                                                    select d)
            {
                this._digitalInputsIoScanner.Add(ioScanner2, ioScanner2.Address);
            }
            foreach (DigitalIoScanner ioScanner3 in from d in viewModelBase.DigitalOutputsIoScanner.Keys
                                                    where d.Address.StartsWith("%QN" + this._deviceIndex)
                                                    select d)
            {
                this._digitalOutputsIoScanner.Add(ioScanner3, ioScanner3.Address);
            }
            foreach (RegisterIoScanner ioScanner4 in from d in viewModelBase.RegisterInputsIoScanner.Keys
                                                     where d.Address.StartsWith("%IWN" + this._deviceIndex)
                                                     select d)
            {
                this._registerInputsIoScanner.Add(ioScanner4, ioScanner4.Address);
            }
            foreach (RegisterIoScanner ioScanner5 in from d in viewModelBase.RegisterOutputsIoScanner.Keys
                                                     where d.Address.StartsWith("%QWN" + this._deviceIndex)
                                                     select d)
            {
                this._registerOutputsIoScanner.Add(ioScanner5, ioScanner5.Address);
            }
            foreach (RegisterIoScannerStatus ioScanner6 in from d in viewModelBase.RegisterInputsStatusIoScanner.Keys
                                                           where d.Address.StartsWith("%IWNS" + this._deviceIndex)
                                                           select d)
            {
                this._registerInputsStatusIoScanner.Add(ioScanner6, ioScanner6.Address);
            }
        }

        /// <summary>
        /// Rewrites the pending address strings for a new device index. The keys' Address is left
        /// unchanged until SaveChannelAddresses copies the value over. Only the device part, between
        /// the prefix and the first dot, is replaced; for example, 3 to 4 turns "%IN3.3.3" into "%IN4.3.3".
        /// </summary>
        public void UpdateDeviceIndex(int oldIndex, int newIndex)
        {
            // Changed first, so every address generated from this point uses the new number.
            this._deviceIndex = newIndex;
            // The pattern is anchored at the start, needs a dot after the old index, and uses
            // %[A-Z]+, which covers all five prefixes. With old index 3 it matches "%IWNS3.2", but
            // it does not match "%IN31.0.0", because a 1 follows the 3 there instead of a dot.
            Regex devicePart = new Regex("^(%[A-Z]+)" + oldIndex.ToString(CultureInfo.InvariantCulture) + @"\.");
            // ${1} puts the captured prefix back, so only the number between the prefix and the
            // first dot changes. Regex.Replace returns a string unchanged when it does not match.
            string newDevicePart = "${1}" + newIndex.ToString(CultureInfo.InvariantCulture) + ".";
            // Indexed loops with ElementAt walk the dictionary again for each position, so no
            // enumerator stays open while values are written. Only values change, never keys, so
            // the positions do not shift.
            for (int i = 0; i < this._digitalInputsIoScanner.Count; i++)
            {
                this._digitalInputsIoScanner[this._digitalInputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(i).Key] = devicePart.Replace(this._digitalInputsIoScanner[this._digitalInputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(i).Key], newDevicePart);
            }
            for (int j = 0; j < this._digitalOutputsIoScanner.Count; j++)
            {
                this._digitalOutputsIoScanner[this._digitalOutputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(j).Key] = devicePart.Replace(this._digitalOutputsIoScanner[this._digitalOutputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(j).Key], newDevicePart);
            }
            for (int k = 0; k < this._registerInputsIoScanner.Count; k++)
            {
                this._registerInputsIoScanner[this._registerInputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(k).Key] = devicePart.Replace(this._registerInputsIoScanner[this._registerInputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(k).Key], newDevicePart);
            }
            for (int l = 0; l < this._registerOutputsIoScanner.Count; l++)
            {
                this._registerOutputsIoScanner[this._registerOutputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(l).Key] = devicePart.Replace(this._registerOutputsIoScanner[this._registerOutputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(l).Key], newDevicePart);
            }
            for (int m = 0; m < this._registerInputsStatusIoScanner.Count; m++)
            {
                this._registerInputsStatusIoScanner[this._registerInputsStatusIoScanner.ElementAt<KeyValuePair<RegisterIoScannerStatus, string>>(m).Key] = devicePart.Replace(this._registerInputsStatusIoScanner[this._registerInputsStatusIoScanner.ElementAt<KeyValuePair<RegisterIoScannerStatus, string>>(m).Key], newDevicePart);
            }
        }

        /// <summary>
        /// Resizes the pending addresses of each editable channel to its current access type, read
        /// length and write length. Channels whose CanEditChannel is false are skipped, and status
        /// entries are never touched. Each access type owns one or two dictionaries: the owned ones
        /// are grown or shrunk to the length, and the channel's entries in every other item
        /// dictionary are deleted.
        /// </summary>
        public void UpdateChannelAddresses()
        {
            foreach (IoScannerChannelViewModel scannerChannelViewModel in from c in this._channels
                                                                          where c.ChannelAdvancedAssistantViewModel.CanEditChannel
                                                                          select c)
            {
                // int.Parse throws on text that is not a whole number within int range, so both
                // lengths must already be valid when this runs.
                int readLength = int.Parse(scannerChannelViewModel.ChannelAdvancedAssistantViewModel.ReadLength);
                int writeLength = int.Parse(scannerChannelViewModel.ChannelAdvancedAssistantViewModel.WriteLength);
                IoScannerChannelAccessType accessType = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.AccessType;
                switch (accessType)
                {
                    // Default and SendReceiveRegister keep digital input items
                    // "%IN{device}.{channel}.{i}" for each i below the read length.
                    case IoScannerChannelAccessType.Default:
                    case IoScannerChannelAccessType.SendReceiveRegister:
                        {
                            // A channel's entries are found by the text ".id." inside the value.
                            // The device part has no dot before it, and the item index has none
                            // after it, so in "%IN3.1.0" only the channel segment can match ".1.".
                            int existingInputCount = this.DigitalInputsIoScanner.Count((KeyValuePair<DigitalIoScanner, string> d) => d.Value.Contains("." + scannerChannelViewModel.ChannelId + "."));
                            // Growing adds indices from the current count upward, which assumes
                            // the existing items are numbered 0 to count-1. With items 0 and 1 on
                            // channel 1 of device 3 and a new read length of 4, it adds "%IN3.1.2"
                            // and "%IN3.1.3".
                            if (existingInputCount < readLength)
                            {
                                for (int i = existingInputCount; i < readLength; i++)
                                {
                                    DigitalIoScanner digitalIoScanner = new DigitalIoScanner
                                    {
                                        Address = string.Format("%IN{0}.{1}.{2}", this._deviceIndex, scannerChannelViewModel.ChannelId, i),
                                        Channel = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name
                                    };
                                    this.DigitalInputsIoScanner.Add(digitalIoScanner, digitalIoScanner.Address);
                                }
                            }
                            else
                            {
                                // Shrinking removes only items whose index is at or above the new
                                // length. When the count already equals the length, nothing
                                // changes.
                                if (existingInputCount > readLength)
                                {
                                    // ToList builds the list of matches before any Remove, so the
                                    // dictionary is not changed while the query is still reading
                                    // it.
                                    foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair in (from d in this.DigitalInputsIoScanner
                                                                                                     where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                     select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                                    {
                                        // Splitting "%IN3.1.5" on ".1." gives "%IN3" and "5". The
                                        // last part is the item index, so with a new read length
                                        // of 4 the item with index 5 is removed.
                                        string[] addressParts = keyValuePair.Value.Split(new string[]
                                        {
                                            "." + scannerChannelViewModel.ChannelId + "."
                                        }, StringSplitOptions.None);
                                        int addressIndex;
                                        if (addressParts.Count<string>() > 1 && int.TryParse(addressParts.Last<string>(), out addressIndex) && addressIndex >= readLength)
                                        {
                                            this.DigitalInputsIoScanner.Remove(keyValuePair.Key);
                                        }
                                    }
                                }
                            }
                            // The channel's entries in the dictionaries that this access type does
                            // not use are deleted, for example register inputs and outputs left
                            // over from an earlier AutomaticDetection setting.
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair2 in (from d in this.DigitalOutputsIoScanner
                                                                                              where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                              select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalOutputsIoScanner.Remove(keyValuePair2.Key);
                            }
                            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair3 in (from d in this.RegisterInputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                            {
                                this.RegisterInputsIoScanner.Remove(keyValuePair3.Key);
                            }
                            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair4 in (from d in this.RegisterOutputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                            {
                                this.RegisterOutputsIoScanner.Remove(keyValuePair4.Key);
                            }
                            break;
                        }
                    // SendReceiveBit and StaticBit keep digital output items
                    // "%QN{device}.{channel}.{i}" sized by the write length, and drop the
                    // channel's other items.
                    case IoScannerChannelAccessType.SendReceiveBit:
                    case IoScannerChannelAccessType.StaticBit:
                        {
                            int existingOutputCount = this.DigitalOutputsIoScanner.Count((KeyValuePair<DigitalIoScanner, string> d) => d.Value.Contains("." + scannerChannelViewModel.ChannelId + "."));
                            if (existingOutputCount < writeLength)
                            {
                                for (int j = existingOutputCount; j < writeLength; j++)
                                {
                                    DigitalIoScanner digitalIoScanner2 = new DigitalIoScanner
                                    {
                                        Address = string.Format("%QN{0}.{1}.{2}", this._deviceIndex, scannerChannelViewModel.ChannelId, j),
                                        Channel = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name
                                    };
                                    this.DigitalOutputsIoScanner.Add(digitalIoScanner2, digitalIoScanner2.Address);
                                }
                            }
                            else
                            {
                                if (existingOutputCount > writeLength)
                                {
                                    foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair5 in (from d in this.DigitalOutputsIoScanner
                                                                                                      where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                      select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                                    {
                                        string[] addressParts = keyValuePair5.Value.Split(new string[]
                                        {
                                            "." + scannerChannelViewModel.ChannelId + "."
                                        }, StringSplitOptions.None);
                                        int addressIndex;
                                        if (addressParts.Count<string>() > 1 && int.TryParse(addressParts.Last<string>(), out addressIndex) && addressIndex >= writeLength)
                                        {
                                            this.DigitalOutputsIoScanner.Remove(keyValuePair5.Key);
                                        }
                                    }
                                }
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair6 in (from d in this.DigitalInputsIoScanner
                                                                                              where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                              select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalInputsIoScanner.Remove(keyValuePair6.Key);
                            }
                            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair7 in (from d in this.RegisterInputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                            {
                                this.RegisterInputsIoScanner.Remove(keyValuePair7.Key);
                            }
                            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair8 in (from d in this.RegisterOutputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                            {
                                this.RegisterOutputsIoScanner.Remove(keyValuePair8.Key);
                            }
                            break;
                        }
                    // SendReceiveRegisterPerCommand and SendReceiveRegisterToggle keep register
                    // input items "%IWN{device}.{channel}.{i}" sized by the read length.
                    case IoScannerChannelAccessType.SendReceiveRegisterPerCommand:
                    case IoScannerChannelAccessType.SendReceiveRegisterToggle:
                        {
                            int existingInputCount = this.RegisterInputsIoScanner.Count((KeyValuePair<RegisterIoScanner, string> d) => d.Value.Contains("." + scannerChannelViewModel.ChannelId + "."));
                            if (existingInputCount < readLength)
                            {
                                for (int k = existingInputCount; k < readLength; k++)
                                {
                                    RegisterIoScanner registerIoScanner = new RegisterIoScanner
                                    {
                                        Address = string.Format("%IWN{0}.{1}.{2}", this._deviceIndex, scannerChannelViewModel.ChannelId, k),
                                        Channel = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name
                                    };
                                    this.RegisterInputsIoScanner.Add(registerIoScanner, registerIoScanner.Address);
                                }
                            }
                            else
                            {
                                if (existingInputCount > readLength)
                                {
                                    foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair9 in (from d in this.RegisterInputsIoScanner
                                                                                                       where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                       select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                                    {
                                        string[] addressParts = keyValuePair9.Value.Split(new string[]
                                        {
                                            "." + scannerChannelViewModel.ChannelId + "."
                                        }, StringSplitOptions.None);
                                        int addressIndex;
                                        if (addressParts.Count<string>() > 1 && int.TryParse(addressParts.Last<string>(), out addressIndex) && addressIndex >= readLength)
                                        {
                                            this.RegisterInputsIoScanner.Remove(keyValuePair9.Key);
                                        }
                                    }
                                }
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair10 in (from d in this.DigitalOutputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalOutputsIoScanner.Remove(keyValuePair10.Key);
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair11 in (from d in this.DigitalInputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalInputsIoScanner.Remove(keyValuePair11.Key);
                            }
                            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair12 in (from d in this.RegisterOutputsIoScanner
                                                                                                where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                            {
                                this.RegisterOutputsIoScanner.Remove(keyValuePair12.Key);
                            }
                            break;
                        }
                    // StaticRegisterPerCommand and StaticRegisterToggle keep register output items
                    // "%QWN{device}.{channel}.{i}" sized by the write length.
                    case IoScannerChannelAccessType.StaticRegisterPerCommand:
                    case IoScannerChannelAccessType.StaticRegisterToggle:
                        {
                            int existingOutputCount = this.RegisterOutputsIoScanner.Count((KeyValuePair<RegisterIoScanner, string> d) => d.Value.Contains("." + scannerChannelViewModel.ChannelId + "."));
                            if (existingOutputCount < writeLength)
                            {
                                for (int m = existingOutputCount; m < writeLength; m++)
                                {
                                    RegisterIoScanner registerIoScanner3 = new RegisterIoScanner
                                    {
                                        Address = string.Format("%QWN{0}.{1}.{2}", this._deviceIndex, scannerChannelViewModel.ChannelId, m),
                                        Channel = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name
                                    };
                                    this.RegisterOutputsIoScanner.Add(registerIoScanner3, registerIoScanner3.Address);
                                }
                            }
                            else
                            {
                                if (existingOutputCount > writeLength)
                                {
                                    foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair17 in (from d in this.RegisterOutputsIoScanner
                                                                                                        where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                        select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                                    {
                                        string[] addressParts = keyValuePair17.Value.Split(new string[]
                                        {
                                            "." + scannerChannelViewModel.ChannelId + "."
                                        }, StringSplitOptions.None);
                                        int addressIndex;
                                        if (addressParts.Count<string>() > 1 && int.TryParse(addressParts.Last<string>(), out addressIndex) && addressIndex >= writeLength)
                                        {
                                            this.RegisterOutputsIoScanner.Remove(keyValuePair17.Key);
                                        }
                                    }
                                }
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair18 in (from d in this.DigitalInputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalInputsIoScanner.Remove(keyValuePair18.Key);
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair19 in (from d in this.DigitalOutputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalOutputsIoScanner.Remove(keyValuePair19.Key);
                            }
                            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair20 in (from d in this.RegisterInputsIoScanner
                                                                                                where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                            {
                                this.RegisterInputsIoScanner.Remove(keyValuePair20.Key);
                            }
                            break;
                        }
                    // AutomaticDetection is the only case that keeps two dictionaries: register
                    // inputs sized by the read length and register outputs sized by the write
                    // length. Only the channel's digital entries are dropped.
                    case IoScannerChannelAccessType.AutomaticDetection:
                        {
                            int existingInputCount = this.RegisterInputsIoScanner.Count((KeyValuePair<RegisterIoScanner, string> d) => d.Value.Contains("." + scannerChannelViewModel.ChannelId + "."));
                            if (existingInputCount < readLength)
                            {
                                for (int n = existingInputCount; n < readLength; n++)
                                {
                                    RegisterIoScanner registerIoScanner4 = new RegisterIoScanner
                                    {
                                        Address = string.Format("%IWN{0}.{1}.{2}", this._deviceIndex, scannerChannelViewModel.ChannelId, n),
                                        Channel = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name
                                    };
                                    this.RegisterInputsIoScanner.Add(registerIoScanner4, registerIoScanner4.Address);
                                }
                            }
                            else
                            {
                                if (existingInputCount > readLength)
                                {
                                    foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair21 in (from d in this.RegisterInputsIoScanner
                                                                                                        where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                        select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                                    {
                                        string[] addressParts = keyValuePair21.Value.Split(new string[]
                                        {
                                            "." + scannerChannelViewModel.ChannelId + "."
                                        }, StringSplitOptions.None);
                                        int addressIndex;
                                        if (addressParts.Count<string>() > 1 && int.TryParse(addressParts.Last<string>(), out addressIndex) && addressIndex >= readLength)
                                        {
                                            this.RegisterInputsIoScanner.Remove(keyValuePair21.Key);
                                        }
                                    }
                                }
                            }
                            // A second resize, independent of the first, on the output side; it
                            // follows the same grow and shrink rules as the inputs above.
                            int existingOutputCount = this.RegisterOutputsIoScanner.Count((KeyValuePair<RegisterIoScanner, string> d) => d.Value.Contains("." + scannerChannelViewModel.ChannelId + "."));
                            if (existingOutputCount < writeLength)
                            {
                                for (int index = existingOutputCount; index < writeLength; index++)
                                {
                                    RegisterIoScanner registerIoScanner5 = new RegisterIoScanner
                                    {
                                        Address = string.Format("%QWN{0}.{1}.{2}", this._deviceIndex, scannerChannelViewModel.ChannelId, index),
                                        Channel = scannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name
                                    };
                                    this.RegisterOutputsIoScanner.Add(registerIoScanner5, registerIoScanner5.Address);
                                }
                            }
                            else
                            {
                                if (existingOutputCount > writeLength)
                                {
                                    foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair22 in (from d in this.RegisterOutputsIoScanner
                                                                                                        where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                                        select d).ToList<KeyValuePair<RegisterIoScanner, string>>())
                                    {
                                        string[] addressParts = keyValuePair22.Value.Split(new string[]
                                        {
                                            "." + scannerChannelViewModel.ChannelId + "."
                                        }, StringSplitOptions.None);
                                        int addressIndex;
                                        if (addressParts.Count<string>() > 1 && int.TryParse(addressParts.Last<string>(), out addressIndex) && addressIndex >= writeLength)
                                        {
                                            this.RegisterOutputsIoScanner.Remove(keyValuePair22.Key);
                                        }
                                    }
                                }
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair23 in (from d in this.DigitalInputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalInputsIoScanner.Remove(keyValuePair23.Key);
                            }
                            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair24 in (from d in this.DigitalOutputsIoScanner
                                                                                               where d.Value.Contains("." + scannerChannelViewModel.ChannelId + ".")
                                                                                               select d).ToList<KeyValuePair<DigitalIoScanner, string>>())
                            {
                                this.DigitalOutputsIoScanner.Remove(keyValuePair24.Key);
                            }
                            break;
                        }
                    // Any other access type leaves the channel's entries as they are.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the status entry and the items that the channel's access type and lengths call for,
        /// each one only when no existing value equals its string. It never removes anything, so a
        /// second call for the same channel adds nothing. New objects get the channel's Name as
        /// their Channel.
        /// </summary>
        private void AddNewChannelAddresses(IoScannerChannelViewModel channel)
        {
            // Status strings have no item part: device 2 and channel 0 give "%IWNS2.0".
            string status = string.Format("%IWNS{0}.{1}", this._deviceIndex, channel.ChannelId);
            // ContainsValue compares against the pending strings rather than the keys' Address, so
            // an entry that was renumbered but not yet saved is still recognized and not added
            // twice.
            if (!this.RegisterInputsStatusIoScanner.ContainsValue(status))
            {
                KeyValuePair<RegisterIoScannerStatus, string> item = new KeyValuePair<RegisterIoScannerStatus, string>(new RegisterIoScannerStatus
                {
                    Address = status
                }, status);
                this.RegisterInputsStatusIoScanner.Add(item.Key, item.Value);
            }
            // Parsed the same way as in UpdateChannelAddresses, so text that is not a number
            // throws here, in the middle of a collection change or a paste.
            int readLength = int.Parse(channel.ChannelAdvancedAssistantViewModel.ReadLength);
            int writeLength = int.Parse(channel.ChannelAdvancedAssistantViewModel.WriteLength);
            IoScannerChannelAccessType accessType = channel.ChannelAdvancedAssistantViewModel.AccessType;
            // The mapping from access type to dictionary here matches the one in
            // UpdateChannelAddresses, so a change to one needs the same change in the other.
            switch (accessType)
            {
                case IoScannerChannelAccessType.Default:
                case IoScannerChannelAccessType.SendReceiveRegister:
                    {
                        for (int i = 0; i < readLength; i++)
                        {
                            string address = string.Format("%IN{0}.{1}.{2}", this._deviceIndex, channel.ChannelId, i);
                            if (!this.DigitalInputsIoScanner.ContainsValue(address))
                            {
                                KeyValuePair<DigitalIoScanner, string> item2 = new KeyValuePair<DigitalIoScanner, string>(new DigitalIoScanner
                                {
                                    Address = address,
                                    Channel = channel.ChannelAdvancedAssistantViewModel.Name
                                }, address);
                                this.DigitalInputsIoScanner.Add(item2.Key, item2.Value);
                            }
                        }
                        break;
                    }
                case IoScannerChannelAccessType.SendReceiveBit:
                case IoScannerChannelAccessType.StaticBit:
                    {
                        for (int j = 0; j < writeLength; j++)
                        {
                            string address = string.Format("%QN{0}.{1}.{2}", this._deviceIndex, channel.ChannelId, j);
                            if (!this.DigitalOutputsIoScanner.ContainsValue(address))
                            {
                                KeyValuePair<DigitalIoScanner, string> item3 = new KeyValuePair<DigitalIoScanner, string>(new DigitalIoScanner
                                {
                                    Address = address,
                                    Channel = channel.ChannelAdvancedAssistantViewModel.Name
                                }, address);
                                this.DigitalOutputsIoScanner.Add(item3.Key, item3.Value);
                            }
                        }
                        break;
                    }
                case IoScannerChannelAccessType.SendReceiveRegisterPerCommand:
                case IoScannerChannelAccessType.SendReceiveRegisterToggle:
                    {
                        for (int k = 0; k < readLength; k++)
                        {
                            string address = string.Format("%IWN{0}.{1}.{2}", this._deviceIndex, channel.ChannelId, k);
                            if (!this.RegisterInputsIoScanner.ContainsValue(address))
                            {
                                KeyValuePair<RegisterIoScanner, string> item4 = new KeyValuePair<RegisterIoScanner, string>(new RegisterIoScanner
                                {
                                    Address = address,
                                    Channel = channel.ChannelAdvancedAssistantViewModel.Name
                                }, address);
                                this.RegisterInputsIoScanner.Add(item4.Key, item4.Value);
                            }
                        }
                        break;
                    }
                case IoScannerChannelAccessType.StaticRegisterPerCommand:
                case IoScannerChannelAccessType.StaticRegisterToggle:
                    {
                        for (int m = 0; m < writeLength; m++)
                        {
                            string address = string.Format("%QWN{0}.{1}.{2}", this._deviceIndex, channel.ChannelId, m);
                            if (!this.RegisterOutputsIoScanner.ContainsValue(address))
                            {
                                KeyValuePair<RegisterIoScanner, string> item6 = new KeyValuePair<RegisterIoScanner, string>(new RegisterIoScanner
                                {
                                    Address = address,
                                    Channel = channel.ChannelAdvancedAssistantViewModel.Name
                                }, address);
                                this.RegisterOutputsIoScanner.Add(item6.Key, item6.Value);
                            }
                        }
                        break;
                    }
                // AutomaticDetection, the default for new channels, fills both register inputs and
                // register outputs.
                case IoScannerChannelAccessType.AutomaticDetection:
                    {
                        for (int n = 0; n < readLength; n++)
                        {
                            string address = string.Format("%IWN{0}.{1}.{2}", this._deviceIndex, channel.ChannelId, n);
                            if (!this.RegisterInputsIoScanner.ContainsValue(address))
                            {
                                KeyValuePair<RegisterIoScanner, string> item7 = new KeyValuePair<RegisterIoScanner, string>(new RegisterIoScanner
                                {
                                    Address = address,
                                    Channel = channel.ChannelAdvancedAssistantViewModel.Name
                                }, address);
                                this.RegisterInputsIoScanner.Add(item7.Key, item7.Value);
                            }
                        }
                        for (int index = 0; index < writeLength; index++)
                        {
                            string address = string.Format("%QWN{0}.{1}.{2}", this._deviceIndex, channel.ChannelId, index);
                            if (!this.RegisterOutputsIoScanner.ContainsValue(address))
                            {
                                KeyValuePair<RegisterIoScanner, string> item8 = new KeyValuePair<RegisterIoScanner, string>(new RegisterIoScanner
                                {
                                    Address = address,
                                    Channel = channel.ChannelAdvancedAssistantViewModel.Name
                                }, address);
                                this.RegisterOutputsIoScanner.Add(item8.Key, item8.Value);
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the pending strings into the entity's lists: status first, then digital inputs,
        /// digital outputs, register inputs and register outputs. If the key is already in the
        /// entity list (by ==), only its Address is updated. If no entity item has the pending
        /// address, the key takes it, joins the list, and is passed to CreateIoScannerAddress. If
        /// another item holds that address, that item is removed from the list and passed to
        /// RemoveIoScannerAddress, and the key takes its place.
        /// </summary>
        public void SaveChannelAddresses(IoScannerEntityBase ioScannerEntity)
        {
            // Emptied first, so removals recorded before a save are no longer tracked here. Entity
            // items that are missing from the dictionaries are left in place by this method.
            this._removedChannels.Clear();
            foreach (KeyValuePair<RegisterIoScannerStatus, string> keyValuePair in this.RegisterInputsStatusIoScanner)
            {
                // A key loaded by InitializeAddresses is the entity's own object, so this lookup
                // finds it, and the branch below only copies the address string across, for
                // example after a renumber.
                RegisterIoScannerStatus registerIoScannerStatus = ioScannerEntity.RegisterInputsStatusIoScanner.FirstOrDefault((RegisterIoScannerStatus d) => d == keyValuePair.Key);
                if (registerIoScannerStatus != null)
                {
                    registerIoScannerStatus.Address = keyValuePair.Value;
                }
                else
                {
                    if (ioScannerEntity.RegisterInputsStatusIoScanner.All((RegisterIoScannerStatus r) => r.Address != keyValuePair.Value))
                    {
                        keyValuePair.Key.Address = keyValuePair.Value;
                        ioScannerEntity.RegisterInputsStatusIoScanner.Add(keyValuePair.Key);
                        // CreateIoScannerAddress is called only when a key is added to the entity
                        // list; the plain update branch above does not call it.
                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair.Key);
                    }
                    else
                    {
                        // Another object already carries this address. It leaves the entity list
                        // and PlcObjects before this key is added, so each address is held by one
                        // object.
                        RegisterIoScannerStatus registerIoScannerStatus2 = ioScannerEntity.RegisterInputsStatusIoScanner.FirstOrDefault((RegisterIoScannerStatus r) => r.Address == keyValuePair.Value);
                        if (registerIoScannerStatus2 != null)
                        {
                            ioScannerEntity.RegisterInputsStatusIoScanner.Remove(registerIoScannerStatus2);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(registerIoScannerStatus2);
                            keyValuePair.Key.Address = keyValuePair.Value;
                            ioScannerEntity.RegisterInputsStatusIoScanner.Add(keyValuePair.Key);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair.Key);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
            // Before the entity is updated, each item's Channel is set from the current channel
            // name, so a renamed channel's items carry the new name. Status entries have no such
            // step.
            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair2 in this.DigitalInputsIoScanner)
            {
                int channelId;
                // The channel id is the second dot-separated part: "%IN3.2.0" splits into "%IN3",
                // "2" and "0", so channel 2's Name is used. When no channel has that id, Channel
                // keeps its old value.
                if (int.TryParse(keyValuePair2.Value.Split(new char[]
                {
                    '.'
                })[1], out channelId))
                {
                    IoScannerChannelViewModel ioScannerChannelViewModel = this._channels.FirstOrDefault((IoScannerChannelViewModel c) => c.ChannelId == channelId);
                    if (ioScannerChannelViewModel != null)
                    {
                        keyValuePair2.Key.Channel = ioScannerChannelViewModel.ChannelAdvancedAssistantViewModel.Name;
                    }
                }
                DigitalIoScanner digitalIoScanner = ioScannerEntity.DigitalInputsIoScanner.FirstOrDefault((DigitalIoScanner d) => d == keyValuePair2.Key);
                if (digitalIoScanner != null)
                {
                    digitalIoScanner.Address = keyValuePair2.Value;
                }
                else
                {
                    if (ioScannerEntity.DigitalInputsIoScanner.All((DigitalIoScanner r) => r.Address != keyValuePair2.Value))
                    {
                        keyValuePair2.Key.Address = keyValuePair2.Value;
                        ioScannerEntity.DigitalInputsIoScanner.Add(keyValuePair2.Key);
                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair2.Key);
                    }
                    else
                    {
                        DigitalIoScanner digitalIoScanner2 = ioScannerEntity.DigitalInputsIoScanner.FirstOrDefault((DigitalIoScanner r) => r.Address == keyValuePair2.Value);
                        if (digitalIoScanner2 != null)
                        {
                            ioScannerEntity.DigitalInputsIoScanner.Remove(digitalIoScanner2);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(digitalIoScanner2);
                            keyValuePair2.Key.Address = keyValuePair2.Value;
                            ioScannerEntity.DigitalInputsIoScanner.Add(keyValuePair2.Key);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair2.Key);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
            // The three remaining loops repeat the digital input steps for digital outputs,
            // register inputs and register outputs, each against its own entity list.
            foreach (KeyValuePair<DigitalIoScanner, string> keyValuePair3 in this.DigitalOutputsIoScanner)
            {
                int channelId;
                if (int.TryParse(keyValuePair3.Value.Split(new char[]
                {
                    '.'
                })[1], out channelId))
                {
                    IoScannerChannelViewModel ioScannerChannelViewModel2 = this._channels.FirstOrDefault((IoScannerChannelViewModel c) => c.ChannelId == channelId);
                    if (ioScannerChannelViewModel2 != null)
                    {
                        keyValuePair3.Key.Channel = ioScannerChannelViewModel2.ChannelAdvancedAssistantViewModel.Name;
                    }
                }
                DigitalIoScanner digitalIoScanner3 = ioScannerEntity.DigitalOutputsIoScanner.FirstOrDefault((DigitalIoScanner d) => d == keyValuePair3.Key);
                if (digitalIoScanner3 != null)
                {
                    digitalIoScanner3.Address = keyValuePair3.Value;
                }
                else
                {
                    if (ioScannerEntity.DigitalOutputsIoScanner.All((DigitalIoScanner r) => r.Address != keyValuePair3.Value))
                    {
                        keyValuePair3.Key.Address = keyValuePair3.Value;
                        ioScannerEntity.DigitalOutputsIoScanner.Add(keyValuePair3.Key);
                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair3.Key);
                    }
                    else
                    {
                        DigitalIoScanner digitalIoScanner4 = ioScannerEntity.DigitalOutputsIoScanner.FirstOrDefault((DigitalIoScanner r) => r.Address == keyValuePair3.Value);
                        if (digitalIoScanner4 != null)
                        {
                            ioScannerEntity.DigitalOutputsIoScanner.Remove(digitalIoScanner4);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(digitalIoScanner4);
                            keyValuePair3.Key.Address = keyValuePair3.Value;
                            ioScannerEntity.DigitalOutputsIoScanner.Add(keyValuePair3.Key);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair3.Key);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair4 in this.RegisterInputsIoScanner)
            {
                int channelId;
                if (int.TryParse(keyValuePair4.Value.Split(new char[]
                {
                    '.'
                })[1], out channelId))
                {
                    IoScannerChannelViewModel ioScannerChannelViewModel3 = this._channels.FirstOrDefault((IoScannerChannelViewModel c) => c.ChannelId == channelId);
                    if (ioScannerChannelViewModel3 != null)
                    {
                        keyValuePair4.Key.Channel = ioScannerChannelViewModel3.ChannelAdvancedAssistantViewModel.Name;
                    }
                }
                RegisterIoScanner registerIoScanner = ioScannerEntity.RegisterInputsIoScanner.FirstOrDefault((RegisterIoScanner d) => d == keyValuePair4.Key);
                if (registerIoScanner != null)
                {
                    registerIoScanner.Address = keyValuePair4.Value;
                }
                else
                {
                    if (ioScannerEntity.RegisterInputsIoScanner.All((RegisterIoScanner r) => r.Address != keyValuePair4.Value))
                    {
                        keyValuePair4.Key.Address = keyValuePair4.Value;
                        ioScannerEntity.RegisterInputsIoScanner.Add(keyValuePair4.Key);
                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair4.Key);
                    }
                    else
                    {
                        RegisterIoScanner registerIoScanner2 = ioScannerEntity.RegisterInputsIoScanner.FirstOrDefault((RegisterIoScanner r) => r.Address == keyValuePair4.Value);
                        if (registerIoScanner2 != null)
                        {
                            ioScannerEntity.RegisterInputsIoScanner.Remove(registerIoScanner2);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(registerIoScanner2);
                            keyValuePair4.Key.Address = keyValuePair4.Value;
                            ioScannerEntity.RegisterInputsIoScanner.Add(keyValuePair4.Key);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair4.Key);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
            foreach (KeyValuePair<RegisterIoScanner, string> keyValuePair5 in this.RegisterOutputsIoScanner)
            {
                int channelId;
                if (int.TryParse(keyValuePair5.Value.Split(new char[]
                {
                    '.'
                })[1], out channelId))
                {
                    IoScannerChannelViewModel ioScannerChannelViewModel4 = this._channels.FirstOrDefault((IoScannerChannelViewModel c) => c.ChannelId == channelId);
                    if (ioScannerChannelViewModel4 != null)
                    {
                        keyValuePair5.Key.Channel = ioScannerChannelViewModel4.ChannelAdvancedAssistantViewModel.Name;
                    }
                }
                RegisterIoScanner registerIoScanner3 = ioScannerEntity.RegisterOutputsIoScanner.FirstOrDefault((RegisterIoScanner d) => d == keyValuePair5.Key);
                if (registerIoScanner3 != null)
                {
                    registerIoScanner3.Address = keyValuePair5.Value;
                }
                else
                {
                    if (ioScannerEntity.RegisterOutputsIoScanner.All((RegisterIoScanner r) => r.Address != keyValuePair5.Value))
                    {
                        keyValuePair5.Key.Address = keyValuePair5.Value;
                        ioScannerEntity.RegisterOutputsIoScanner.Add(keyValuePair5.Key);
                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair5.Key);
                    }
                    else
                    {
                        RegisterIoScanner registerIoScanner4 = ioScannerEntity.RegisterOutputsIoScanner.FirstOrDefault((RegisterIoScanner r) => r.Address == keyValuePair5.Value);
                        if (registerIoScanner4 != null)
                        {
                            ioScannerEntity.RegisterOutputsIoScanner.Remove(registerIoScanner4);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(registerIoScanner4);
                            keyValuePair5.Key.Address = keyValuePair5.Value;
                            ioScannerEntity.RegisterOutputsIoScanner.Add(keyValuePair5.Key);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(keyValuePair5.Key);
                        }
                        else
                        {
                            throw new InvalidOperationException();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every pending address of one channel, then renumbers the other strings so that
        /// their channel segment equals each remaining channel's position. It does not change any
        /// ChannelId itself. It runs from the collection handler on a remove, and from paste.
        /// </summary>
        private void RemoveChannelAddresses(IoScannerChannelViewModel channel)
        {
            // Recorded before any matching, so a channel that is pasted over is listed here as
            // well.
            this._removedChannels.Add(channel);
            // Status entries are matched by "." plus the id with no trailing dot, because status
            // strings end after the channel id. The other four dictionaries use ".id." so that the
            // item index cannot match.
            foreach (KeyValuePair<RegisterIoScannerStatus, string> ioScanner in (from r in this.RegisterInputsStatusIoScanner
                                                                                 where r.Value.Contains("." + channel.ChannelId)
                                                                                 select r).ToList<KeyValuePair<RegisterIoScannerStatus, string>>())
            {
                this.RegisterInputsStatusIoScanner.Remove(ioScanner.Key);
            }
            foreach (KeyValuePair<DigitalIoScanner, string> ioScanner2 in (from r in this.DigitalInputsIoScanner
                                                                           where r.Value.Contains("." + channel.ChannelId + ".")
                                                                           select r).ToList<KeyValuePair<DigitalIoScanner, string>>())
            {
                this.DigitalInputsIoScanner.Remove(ioScanner2.Key);
            }
            foreach (KeyValuePair<DigitalIoScanner, string> ioScanner3 in (from r in this.DigitalOutputsIoScanner
                                                                           where r.Value.Contains("." + channel.ChannelId + ".")
                                                                           select r).ToList<KeyValuePair<DigitalIoScanner, string>>())
            {
                this.DigitalOutputsIoScanner.Remove(ioScanner3.Key);
            }
            foreach (KeyValuePair<RegisterIoScanner, string> ioScanner4 in (from r in this.RegisterInputsIoScanner
                                                                            where r.Value.Contains("." + channel.ChannelId + ".")
                                                                            select r).ToList<KeyValuePair<RegisterIoScanner, string>>())
            {
                this.RegisterInputsIoScanner.Remove(ioScanner4.Key);
            }
            foreach (KeyValuePair<RegisterIoScanner, string> ioScanner5 in (from r in this.RegisterOutputsIoScanner
                                                                            where r.Value.Contains("." + channel.ChannelId + ".")
                                                                            select r).ToList<KeyValuePair<RegisterIoScanner, string>>())
            {
                this.RegisterOutputsIoScanner.Remove(ioScanner5.Key);
            }
            // For each position i, the old id of the channel at that position is replaced by i in
            // every string. After channel 1 is removed from ids 0, 1 and 2, position 1 holds the
            // channel with id 2, so "%IWN3.2.0" becomes "%IWN3.1.0" and "%IWNS3.2" becomes
            // "%IWNS3.1". This works only because the ids are still the old ones here.
            for (int i = 0; i < this._channels.Count; i++)
            {
                for (int j = 0; j < this.RegisterInputsStatusIoScanner.Count; j++)
                {
                    this.RegisterInputsStatusIoScanner[this.RegisterInputsStatusIoScanner.ElementAt<KeyValuePair<RegisterIoScannerStatus, string>>(j).Key] = this.RegisterInputsStatusIoScanner[this.RegisterInputsStatusIoScanner.ElementAt<KeyValuePair<RegisterIoScannerStatus, string>>(j).Key].Replace("." + this._channels[i].ChannelId, "." + i);
                }
                for (int k = 0; k < this.DigitalInputsIoScanner.Count; k++)
                {
                    this.DigitalInputsIoScanner[this.DigitalInputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(k).Key] = this.DigitalInputsIoScanner[this.DigitalInputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(k).Key].Replace("." + this._channels[i].ChannelId + ".", "." + i + ".");
                }
                for (int l = 0; l < this.DigitalOutputsIoScanner.Count; l++)
                {
                    this.DigitalOutputsIoScanner[this.DigitalOutputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(l).Key] = this.DigitalOutputsIoScanner[this.DigitalOutputsIoScanner.ElementAt<KeyValuePair<DigitalIoScanner, string>>(l).Key].Replace("." + this._channels[i].ChannelId + ".", "." + i + ".");
                }
                for (int m = 0; m < this.RegisterInputsIoScanner.Count; m++)
                {
                    this.RegisterInputsIoScanner[this.RegisterInputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(m).Key] = this.RegisterInputsIoScanner[this.RegisterInputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(m).Key].Replace("." + this._channels[i].ChannelId + ".", "." + i + ".");
                }
                for (int n = 0; n < this.RegisterOutputsIoScanner.Count; n++)
                {
                    this.RegisterOutputsIoScanner[this.RegisterOutputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(n).Key] = this.RegisterOutputsIoScanner[this.RegisterOutputsIoScanner.ElementAt<KeyValuePair<RegisterIoScanner, string>>(n).Key].Replace("." + this._channels[i].ChannelId + ".", "." + i + ".");
                }
            }
        }

        /// <summary>
        /// Empties all five dictionaries and the removed-channel list. It records no channel and
        /// touches neither the channel list nor any entity.
        /// </summary>
        public void RemoveAllChannelAddresses()
        {
            this._digitalInputsIoScanner.Clear();
            this._digitalOutputsIoScanner.Clear();
            this._registerInputsIoScanner.Clear();
            this._registerOutputsIoScanner.Clear();
            this._registerInputsStatusIoScanner.Clear();
            this._removedChannels.Clear();
        }
    }
}
