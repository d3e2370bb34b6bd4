using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Polls the connected controller through the code generator at a fixed interval and keeps what it
    /// read: connection and controller state, synchronization, the monitored controller and its devices,
    /// and the system bits and words.
    /// </summary>
    public class ConnectionPollingService : INotifyPropertyChanged
    {
        #region Fields

        private static readonly ConnectionPollingService _instance = new ConnectionPollingService();

        private readonly object _pollLock = new object();
        private readonly ObservableCollection<ConnectedDeviceViewModel> _devices = new ObservableCollection<ConnectedDeviceViewModel>();
        private Timer _timer;
        private PlcStates _plcState = PlcStates.Disconnected;
        private bool _isConnected;
        private bool _isSyncWithPlc;
        private bool _isHardwareConsistent = true;
        private bool _waitForRefresh;
        private ConnectedCpuViewModel _cpuToMonitor;
        private PlcStatusInfo _lastStatus;

        #endregion

        private ConnectionPollingService()
        {
            SystemWords = new Dictionary<string, string>();
            SystemBits = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Raised when a polled value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// Gets the single polling service.
        /// </summary>
        public static ConnectionPollingService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets or sets the state of the controller; operations set it while they run.
        /// </summary>
        public PlcStates PlcState
        {
            get { return _plcState; }
            set { SetValue(ref _plcState, value, "PlcState"); }
        }

        /// <summary>
        /// Gets whether a controller is connected.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            private set { SetValue(ref _isConnected, value, "IsConnected"); }
        }

        /// <summary>
        /// Gets whether the application in the controller is the one the project generated.
        /// </summary>
        public bool IsSyncWithPlc
        {
            get { return _isSyncWithPlc; }
            private set { SetValue(ref _isSyncWithPlc, value, "IsSyncWithPlc"); }
        }

        /// <summary>
        /// Gets whether the modules the controller sees match its configuration.
        /// </summary>
        public bool IsHardwareConsistent
        {
            get { return _isHardwareConsistent; }
            private set { SetValue(ref _isHardwareConsistent, value, "IsHardwareConsistent"); }
        }

        /// <summary>
        /// Gets whether a refresh was asked and has not been read yet.
        /// </summary>
        public bool WaitForRefresh
        {
            get { return _waitForRefresh; }
            private set { SetValue(ref _waitForRefresh, value, "WaitForRefresh"); }
        }

        /// <summary>
        /// Gets or sets whether the refresh of the controller's signals is paused (a while after an online change).
        /// </summary>
        public bool PauseRefreshSignal { get; set; }

        /// <summary>
        /// Gets or sets the controller whose status is shown.
        /// </summary>
        public ConnectedCpuViewModel CpuToMonitor
        {
            get { return _cpuToMonitor; }
            set
            {
                if (!ReferenceEquals(_cpuToMonitor, value))
                {
                    _cpuToMonitor = value;
                    RaisePropertyChanged("CpuToMonitor");
                    UpdateDevicesList();
                }
            }
        }

        /// <summary>
        /// Gets the monitored controller and its modules.
        /// </summary>
        public ObservableCollection<ConnectedDeviceViewModel> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// Gets the system words (%SWn) last read.
        /// </summary>
        public IDictionary<string, string> SystemWords { get; private set; }

        /// <summary>
        /// Gets the system bits (%Sn) last read.
        /// </summary>
        public IDictionary<string, bool> SystemBits { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts polling every <paramref name="interval"/> milliseconds.
        /// </summary>
        public void Start(long interval)
        {
            lock (_pollLock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(state => Poll(), null, 0L, interval);
                }
                else
                {
                    _timer.Change(0L, interval);
                }
            }
        }

        /// <summary>
        /// Asks for a poll now, without waiting for the next tick.
        /// </summary>
        public void ForceRefresh()
        {
            WaitForRefresh = true;
            ThreadPool.QueueUserWorkItem(state => Poll());
        }

        /// <summary>
        /// Reads the controller again and loads what it reports into the monitored controller and its
        /// modules.
        /// </summary>
        /// <param name="updateCpu">Whether the identity and firmware of the controller are reloaded.</param>
        /// <param name="updateModules">Whether the modules the controller sees are reloaded.</param>
        public void UpdateConnectedDevices(bool updateCpu, bool updateModules)
        {
            Poll();
            var status = _lastStatus;
            var cpu = CpuToMonitor;
            if (status == null || cpu == null || !status.IsConnected)
            {
                return;
            }

            if (updateCpu && status.Cpu != null)
            {
                cpu.LoadPhysicalConfiguration(new PhysicalConfiguration(DeviceType.Cpu, status.Cpu));
                if (status.FirmwareVersion != null)
                {
                    cpu.FirmwareVersion = status.FirmwareVersion;
                }
            }

            if (updateModules && status.Cpu != null)
            {
                for (int i = 0; i < cpu.Slices.Count; i++)
                {
                    if (i < status.Modules.Count)
                    {
                        cpu.Slices[i].LoadPhysicalConfiguration(new PhysicalConfiguration(DeviceType.Module, status.Modules[i], i, status.Cpu.HardwareId));
                    }
                    else
                    {
                        cpu.Slices[i].Reset();
                    }
                }
            }

            UpdateDevicesList();
        }

        private void Poll()
        {
            if (PauseRefreshSignal || !Monitor.TryEnter(_pollLock))
            {
                return;
            }

            try
            {
                var codeGenerator = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
                var status = codeGenerator.ReadPlcStatus();
                _lastStatus = status;

                SystemWords = new Dictionary<string, string>(status.SystemWords);
                SystemBits = new Dictionary<string, bool>(status.SystemBits);
                IsConnected = status.IsConnected;
                IsSyncWithPlc = status.IsConnected && status.IsApplicationSynchronized;
                IsHardwareConsistent = !status.IsConnected || status.IsHardwareConsistent;
                if (PlcState != PlcStates.Transferring && PlcState != PlcStates.Initializing)
                {
                    PlcState = status.IsConnected ? status.State : PlcStates.Disconnected;
                }

                WaitForRefresh = false;
            }
            finally
            {
                Monitor.Exit(_pollLock);
            }
        }

        private void UpdateDevicesList()
        {
            _devices.Clear();
            var cpu = _cpuToMonitor;
            if (cpu == null)
            {
                return;
            }

            _devices.Add(cpu);
            foreach (var slice in cpu.Slices)
            {
                _devices.Add(slice);
            }
        }

        private void SetValue<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(propertyName);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
