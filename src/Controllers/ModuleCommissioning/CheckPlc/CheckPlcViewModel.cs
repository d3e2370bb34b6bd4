/*
 * Shows the connected controller's status as read-only properties for binding, and raises change
 * notifications when the data behind them changes. Most getters read straight from
 * PlcStatusHelper. A few also depend on the application context's IsConnected flag, the versioning
 * controller's HasReadPassword, or the polling service's PlcState. The constructor hooks the
 * project's system word and system bit collections so that only the addresses listed in the switch
 * statements get a per-item PropertyChanged handler. Those handlers map each changed address to
 * the property names to refresh, and the collection add, remove and clear events keep the per-item
 * subscriptions in step with the collections' contents.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.CheckPlc
{
    /// <summary>
    /// Every public property is get-only and computed on each read, so the view only sees a new
    /// value when one of the handlers below raises a notification with the matching property name.
    /// </summary>
    public class CheckPlcViewModel : DirtyViewModelBase
    {
        /// <summary>
        /// Supplies VersioningController, whose HasReadPassword feeds IsProtectedRam and whose
        /// PropertyChanged event is watched.
        /// </summary>
        private readonly ConnectionController _connectionController;
        /// <summary>
        /// Project whose system word and system bit collections are watched and whose CPU
        /// configuration decides ControllerTimeVisibility.
        /// </summary>
        private readonly ProjectDescriptor _currentProject;
        /// <summary>
        /// Resolved in the constructor through the service locator; supplies IsConnected and raises
        /// the connection and sync notifications.
        /// </summary>
        private readonly IApplicationContext _applicationContext;

        #region Properties Bindings
        #region RAM Status

        /// <summary>
        /// Define the Executable Ram Mode of the Plc
        /// </summary>
        public bool IsExecutableRam
        {
            // Refreshed when %SW120 changes and when the connection or sync state changes.
            get { return PlcStatusHelper.GetDeviceExecutable(); }
        }

        /// <summary>
        /// Define the Protected Ram Mode of the Plc
        /// </summary>
        public bool IsProtectedRam
        {
            get
            {
                // Both conditions must hold, so a read password alone reports false while
                // disconnected; refreshed on HasReadPassword changes and on connection or sync
                // changes.
                return _connectionController.VersioningController.HasReadPassword && _applicationContext.IsConnected;
            }
        }

        /// <summary>
        /// Define if there is Forced Io in the plc
        /// </summary>
        public bool HasForcedIo
        {
            get { return PlcStatusHelper.GetHasForcedIo(); }
        }

        /// <summary>
        /// Define if the plc's RAM is synchronized with the PLC execution
        /// </summary>
        public bool IsRamSynchronized
        {
            get { return PlcStatusHelper.GetIsRamSynchronized(); }
        }

        #endregion

        #region Execution Status

        /// <summary>
        /// Define the Plc State from PLC
        /// </summary>
        public PlcStates PlcState
        {
            get
            {
                // While disconnected, None is returned instead of the polling service's state, so
                // that state is only shown while connected.
                if (!_applicationContext.IsConnected)
                {
                    return PlcStates.None;
                }
                return ConnectionPollingService.Instance.PlcState;
            }
        }

        /// <summary>
        /// Define the Last Stop time status of the plc
        /// </summary>
        public string LastStoppedOn
        {
            get
            {
                // Refreshed when any of %SW54 to %SW57 changes; there is no connection check here,
                // so the helper decides what a disconnected read returns.
                return PlcStatusHelper.GetLastStoppedDateTimeFromPlc();
            }
        }

        /// <summary>
        /// Define the last stoped reason of the plc
        /// </summary>
        public string LastStoppedReason
        {
            get
            {
                // A disconnected read returns an empty string without asking the helper; refreshed
                // on connection or sync changes and on %SW58 changes.
                if (!_applicationContext.IsConnected)
                {
                    return string.Empty;
                }
                return PlcStatusHelper.GetLastStoppedReasonFromPlc();
            }
        }

        /// <summary>
        /// Define the Minimum Scan of the plc
        /// </summary>
        public int MinimumScan
        {
            // The three scan values each refresh on two words: MinimumScan on %SW32 or %SW72,
            // MaximumScan on %SW31 or %SW71, CurrentScan on %SW30 or %SW70.
            get { return PlcStatusHelper.GetScanMin(); }
        }

        /// <summary>
        /// Define the Current Scan of the plc
        /// </summary>
        public int CurrentScan
        {
            get { return PlcStatusHelper.GetScanCurrent(); }
        }

        /// <summary>
        /// Define the Maximum Scan of the plc
        /// </summary>
        public int MaximumScan
        {
            get { return PlcStatusHelper.GetScanMax(); }
        }

        /// <summary>
        /// Define Current Plc Date
        /// </summary>
        public string PlcDate
        {
            get
            {
                // Refreshed when %SW52 or %SW53 changes; PlcTime below refreshes on %SW50 or
                // %SW51.
                return PlcStatusHelper.GetDateFromPlc();
            }
        }

        /// <summary>
        /// Define Current Plc Time
        /// </summary>
        public string PlcTime
        {
            get
            {
                return PlcStatusHelper.GetTimeFromPlc();
            }
        }

        /// <summary>
        /// Define whether the controller Time has to be shown or not
        /// </summary>
        public bool ControllerTimeVisibility
        {
            get
            {
                // The CPU must be a DeviceObject, otherwise the cast throws InvalidCastException;
                // the value comes from the project's configuration rather than from the
                // controller, and no handler in this class raises a notification for it.
                return ((DeviceObject)_currentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.InternalRtc;
            }
        }

        #endregion Execution Status

        #region Ethernet Status

        /// <summary>
        /// Define IpAddress from PLC
        /// </summary>
        public string IpAddress
        {
            // Refreshed when %SW33 or %SW34 changes; unlike EthernetStatus it is read from the
            // helper even while disconnected.
            get { return PlcStatusHelper.GetIpAddressFromPlc(); }
        }

        /// <summary>
        /// Define SubnetMask from PLC
        /// </summary>
        public string SubnetMask
        {
            get { return PlcStatusHelper.GetSubnetMaskFromPlc(); }
        }

        /// <summary>
        /// Define GatewayAddress from PLC
        /// </summary>
        public string GatewayAddress
        {
            get { return PlcStatusHelper.GetGatewayAddressFromPlc(); }
        }

        /// <summary>
        /// Define Ethernet Status from PLC
        /// </summary>
        public string EthernetStatus
        {
            get
            {
                // Same disconnected guard as LastStoppedReason; refreshed on connection or sync
                // changes and when %SW62 changes.
                if (!_applicationContext.IsConnected)
                {
                    return string.Empty;
                }
                return PlcStatusHelper.GetEthernetStatusFromPlc();
            }
        }

        #endregion Ethernet Status

        #region System Words

        /// <summary>
        /// The serial line flags come in pairs: every Sl1 flag is refreshed together when %SW98
        /// changes and every Sl2 flag when %SW99 changes, so a new flag must also be added to the
        /// matching case in OnSwChanged to update on screen.
        /// </summary>
        public bool IsHardwareOptionEnabledSl1
        {
            get { return PlcStatusHelper.GetHardwareOptionEnabledSL1(); }
        }
        public bool IsHardwareOptionEnabledSl2
        {
            get { return PlcStatusHelper.GetHardwareOptionEnabledSL2(); }
        }

        public bool IsBaudrateEnabledSl1
        {
            get { return PlcStatusHelper.GetBaudRateSL1(); }
        }
        public bool IsBaudrateEnabledSl2
        {
            get { return PlcStatusHelper.GetBaudRateSL2(); }
        }

        public bool IsParityEnabledSl1
        {
            get { return PlcStatusHelper.GetParitySL1(); }
        }
        public bool IsParityEnabledSl2
        {
            get { return PlcStatusHelper.GetParitySL2(); }
        }

        public bool IsDatasizeEnabledSl1
        {
            get { return PlcStatusHelper.GetDatasizeSL1(); }
        }
        public bool IsDatasizeEnabledSl2
        {
            get { return PlcStatusHelper.GetDatasizeSL2(); }
        }

        public bool IsNbStopBitSl1
        {
            get { return PlcStatusHelper.GetNbStopBitSL1(); }
        }
        public bool IsNbStopBitSl2
        {
            get { return PlcStatusHelper.GetNbStopBitSL2(); }
        }

        public bool IsModbusAddressSl1
        {
            get { return PlcStatusHelper.GetModbusAddressSL1(); }
        }
        public bool IsModbusAddressSl2
        {
            get { return PlcStatusHelper.GetModbusAddressSL2(); }
        }

        public bool IsPolarizationSl1
        {
            get { return PlcStatusHelper.GetPolarizationSL1(); }
        }
        public bool IsPolarizationSl2
        {
            get { return PlcStatusHelper.GetPolarizationSL2(); }
        }

        /// <summary>
        /// IsIpMode and the four properties after it are refreshed together, only when %SW100
        /// changes.
        /// </summary>
        public bool IsIpMode
        {
            get { return PlcStatusHelper.GetIpMode(); }
        }

        public bool IsIpAddress
        {
            get { return PlcStatusHelper.GetIpAddress(); }
        }

        public bool IsNetworkSubnetMask
        {
            get { return PlcStatusHelper.GetNetworkSubnetMask(); }
        }

        public bool IsDefaultGateway
        {
            get { return PlcStatusHelper.GetDefaultGateway(); }
        }

        public bool IsNetName
        {
            get { return PlcStatusHelper.GetNetName(); }
        }
        #endregion System Words
        #endregion Properties Bindings

        #region Constructor
        public CheckPlcViewModel(ConnectionController connectionController, ProjectDescriptor currentProject)
        {
            _currentProject = currentProject;
            _connectionController = connectionController;
            // The context is fetched from the service locator rather than passed in, so
            // ServiceLocator.Current must be set up and able to resolve the context interface
            // before this view model is built.
            var soMashineBasicContext = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            _applicationContext = soMashineBasicContext.ApplicationContext;
            // Words added to the collection after this point get the OnSwChanged subscription
            // through the collection events; words already in the collection are subscribed here.
            _currentProject.SoftwareConfiguration.SystemWords.CollectionChanged += SystemWordsCollectionChanged;
            _currentProject.SoftwareConfiguration.SystemWords.CollectionCleared += SystemWordsCollectionCleared;
            // Copying into a new List gives the event arguments a snapshot of the current words;
            // for this Add event OldItems is null, so the handler only runs its NewItems branch.
            SystemWordsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<SystemWord>(_currentProject.SoftwareConfiguration.SystemWords)));

            // System bits get the same replay, but only a bit whose Address is %S14 is subscribed,
            // and to OnSbChanged.
            _currentProject.SoftwareConfiguration.SystemBits.CollectionChanged += SystemBitsCollectionChanged;
            _currentProject.SoftwareConfiguration.SystemBits.CollectionCleared += SystemBitsCollectionCleared;
            SystemBitsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<MemoryBit>(_currentProject.SoftwareConfiguration.SystemBits)));
            // Changes to HasReadPassword refresh IsProtectedRam.
            _connectionController.VersioningController.PropertyChanged += OnConnectionControllerPropertyChanged;
            (_applicationContext).PropertyChanged += ApplicationContextOnPropertyChanged;
            // The polling service is a shared instance; only its PlcState notifications are
            // forwarded, under the same name.
            ConnectionPollingService.Instance.PropertyChanged += OnConnectionPollingServicePropertyChanged;
        }

        private void OnConnectionPollingServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PlcState")
            {
                OnCleanPropertyChanged("PlcState");
            }
        }
        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsConnected and IsSyncWithPlc trigger the same six refreshes; other context property
            // names are ignored.
            if (e.PropertyName == "IsConnected" || e.PropertyName.Equals("IsSyncWithPlc"))
            {
                // These getters depend on the connection or sync state, so they are re-read
                // whenever either changes.
                OnCleanPropertyChanged("IsExecutableRam");
                OnCleanPropertyChanged("LastStoppedReason");
                OnCleanPropertyChanged("EthernetStatus");
                OnCleanPropertyChanged("IsProtectedRam");
                OnCleanPropertyChanged("IsRamSynchronized");
                OnCleanPropertyChanged("PlcState");
            }
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Method called when an element is added or removed from the project ObservableCollectionExtended Sys words
        /// </summary>
        private void SystemWordsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are unsubscribed before new ones are subscribed, so a Replace that puts
            // back the same word leaves it with one handler; removing a handler that was never
            // attached does nothing in C#.
            if (e.OldItems != null)
            {
                foreach (SystemWord item in e.OldItems)
                {
                    // This address list must stay identical to the one under NewItems and the one
                    // in SystemWordsCollectionCleared; an address missing from one of them would
                    // either leave a handler attached after removal or never attach it.
                    switch (item.Address)
                    {
                        case "%SW50":
                        case "%SW51":
                        case "%SW52":
                        case "%SW53":
                        case "%SW58":
                        case "%SW54":
                        case "%SW55":
                        case "%SW56":
                        case "%SW57":
                        case "%SW32":
                        case "%SW72":
                        case "%SW31":
                        case "%SW71":
                        case "%SW30":
                        case "%SW70":
                        case "%SW120":
                        case "%SW33":
                        case "%SW34":
                        case "%SW35":
                        case "%SW36":
                        case "%SW37":
                        case "%SW38":
                        case "%SW62":
                        case "%S14":
                        case "%SW98":
                        case "%SW99":
                        case "%SW100":
                        case "%SW7":
                            item.PropertyChanged -= OnSwChanged;
                            break;
                    }
                }
            }

            // C# event subscriptions are not deduplicated, so an item that arrives in NewItems
            // while already subscribed gets a second handler and raises each notification twice.
            if (e.NewItems != null)
            {
                foreach (SystemWord item in e.NewItems)
                {
                    switch (item.Address)
                    {
                        case "%SW50":
                        case "%SW51":
                        case "%SW52":
                        case "%SW53":
                        case "%SW58":
                        case "%SW54":
                        case "%SW55":
                        case "%SW56":
                        case "%SW57":
                        case "%SW32":
                        case "%SW72":
                        case "%SW31":
                        case "%SW71":
                        case "%SW30":
                        case "%SW70":
                        case "%SW120":
                        case "%SW33":
                        case "%SW34":
                        case "%SW35":
                        case "%SW36":
                        case "%SW37":
                        case "%SW38":
                        case "%SW62":
                        case "%S14":
                        case "%SW98":
                        case "%SW99":
                        case "%SW100":
                        case "%SW7":
                            item.PropertyChanged += OnSwChanged;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Method called when all the project ObservableCollectionExtended Sys words are cleared
        /// </summary>
        private void SystemWordsCollectionCleared(object sender, NotifyCollectionClearedEventArgs<SystemWord> e)
        {
            // Clears are reported through this separate event with the removed words in
            // ClearedItems; the same address list detaches OnSwChanged from each watched one.
            foreach (SystemWord item in e.ClearedItems)
            {
                switch (item.Address)
                {
                    case "%SW50":
                    case "%SW51":
                    case "%SW52":
                    case "%SW53":
                    case "%SW58":
                    case "%SW54":
                    case "%SW55":
                    case "%SW56":
                    case "%SW57":
                    case "%SW32":
                    case "%SW72":
                    case "%SW31":
                    case "%SW71":
                    case "%SW30":
                    case "%SW70":
                    case "%SW120":
                    case "%SW33":
                    case "%SW34":
                    case "%SW35":
                    case "%SW36":
                    case "%SW37":
                    case "%SW38":
                    case "%SW62":
                    case "%S14":
                    case "%SW98":
                    case "%SW99":
                    case "%SW100":
                    case "%SW7":
                        item.PropertyChanged -= OnSwChanged;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors SystemWordsCollectionChanged for system bits with a single watched address,
        /// %S14: removals detach OnSbChanged first, then additions attach it.
        /// </summary>
        private void SystemBitsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (MemoryBit item in e.OldItems)
                {
                    if (item.Address == "%S14")
                    {
                        item.PropertyChanged -= OnSbChanged;
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (MemoryBit item in e.NewItems)
                {
                    if (item.Address == "%S14")
                    {
                        item.PropertyChanged += OnSbChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches OnSbChanged from a cleared %S14 bit; no other bit is given a handler.
        /// </summary>
        private void SystemBitsCollectionCleared(object sender, NotifyCollectionClearedEventArgs<MemoryBit> e)
        {
            foreach (MemoryBit item in e.ClearedItems)
            {
                if (item.Address == "%S14")
                {
                    item.PropertyChanged -= OnSbChanged;
                }
            }
        }

        /// <summary>
        /// Update readonly fields when a system word value has been changed
        /// </summary>
        private void OnSwChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for any property change on a subscribed word, since e.PropertyName is not
            // checked; a sender that is not a SystemWord is ignored.
            var systemWord = sender as SystemWord;
            if (systemWord != null)
            {
                // Each case names the properties refreshed for that address; for example a change
                // on %SW51 raises PlcTime, and the view then reads PlcTime again, which calls
                // GetTimeFromPlc.
                switch (systemWord.Address)
                {
                    // Time
                    case "%SW50":
                    case "%SW51":
                        OnCleanPropertyChanged("PlcTime");
                        break;

                    // Date
                    case "%SW52":
                    case "%SW53":
                        OnCleanPropertyChanged("PlcDate");
                        break;
                    // Last Stopped Reason
                    case "%SW58":
                        OnCleanPropertyChanged("LastStoppedReason");
                        break;
                    // Last Stopped On
                    case "%SW54":
                    case "%SW55":
                    case "%SW56":
                    case "%SW57":
                        OnCleanPropertyChanged("LastStoppedOn");
                        break;
                    // Minimum Scan
                    case "%SW32":
                    case "%SW72":
                        OnCleanPropertyChanged("MinimumScan");
                        break;
                    // Maximum Scan
                    case "%SW31":
                    case "%SW71":
                        OnCleanPropertyChanged("MaximumScan");
                        break;
                    // Current Scan
                    case "%SW30":
                    case "%SW70":
                        OnCleanPropertyChanged("CurrentScan");
                        break;
                    // Is Executable Ram
                    case "%SW120":
                        OnCleanPropertyChanged("IsExecutableRam");
                        break;
                    // Ip Address
                    case "%SW33":
                    case "%SW34":
                        OnCleanPropertyChanged("IpAddress");
                        break;
                    // Subnet Mask
                    case "%SW35":
                    case "%SW36":
                        OnCleanPropertyChanged("SubnetMask");
                        break;
                    // Gateway Address
                    case "%SW37":
                    case "%SW38":
                        OnCleanPropertyChanged("GatewayAddress");
                        break;
                    // Ethernet Status
                    case "%SW62":
                        OnCleanPropertyChanged("EthernetStatus");
                        break;

                    // One word refreshes all five Ethernet configuration flags.
                    case "%SW100":
                        OnCleanPropertyChanged("IsIpMode");
                        OnCleanPropertyChanged("IsIpAddress");
                        OnCleanPropertyChanged("IsNetworkSubnetMask");
                        OnCleanPropertyChanged("IsDefaultGateway");
                        OnCleanPropertyChanged("IsNetName");
                        break;

                    // %SW98 drives the seven Sl1 serial line flags and %SW99 below drives the
                    // seven Sl2 flags.
                    case "%SW98":
                        OnCleanPropertyChanged("IsHardwareOptionEnabledSl1");
                        OnCleanPropertyChanged("IsParityEnabledSl1");
                        OnCleanPropertyChanged("IsDatasizeEnabledSl1");
                        OnCleanPropertyChanged("IsBaudrateEnabledSl1");
                        OnCleanPropertyChanged("IsNbStopBitSl1");
                        OnCleanPropertyChanged("IsModbusAddressSl1");
                        OnCleanPropertyChanged("IsPolarizationSl1");
                        break;

                    case "%SW99":
                        OnCleanPropertyChanged("IsHardwareOptionEnabledSl2");
                        OnCleanPropertyChanged("IsParityEnabledSl2");
                        OnCleanPropertyChanged("IsDatasizeEnabledSl2");
                        OnCleanPropertyChanged("IsBaudrateEnabledSl2");
                        OnCleanPropertyChanged("IsNbStopBitSl2");
                        OnCleanPropertyChanged("IsModbusAddressSl2");
                        OnCleanPropertyChanged("IsPolarizationSl2");
                        break;
                    // IsRamSynchronized is also refreshed on connection or sync changes through
                    // ApplicationContextOnPropertyChanged.
                    case "%SW7":
                        OnCleanPropertyChanged("IsRamSynchronized");
                        break;
                }
            }
        }

        /// <summary>
        /// Update readonly fields when a system bit value has been changed
        /// </summary>
        private void OnSbChanged(object sender, PropertyChangedEventArgs e)
        {
            var memoryBit = sender as MemoryBit;
            // The address is checked again so that only %S14, the one bit this handler is attached
            // to, refreshes HasForcedIo.
            if (memoryBit != null && memoryBit.Address == "%S14")
            {
                OnCleanPropertyChanged("HasForcedIo");
            }
        }

        private void OnConnectionControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasReadPassword matters here; the IsConnected half of IsProtectedRam is covered
            // by ApplicationContextOnPropertyChanged.
            if (e.PropertyName.Equals("HasReadPassword"))
            {
                OnCleanPropertyChanged("IsProtectedRam");
            }
        }
        #endregion Private Methods

    }
}
