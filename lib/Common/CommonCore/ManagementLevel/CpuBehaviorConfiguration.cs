using System;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// The behaviour of the controller's CPU: how it starts, its run/stop input, its watchdog, what it keeps on fallback.
    /// </summary>
    [Serializable]
    public class CpuBehaviorConfiguration : BaseEntity
    {
        #region Fields

        private StartingModes _startingMode = StartingModes.Default;
        private string _runStopAddress = string.Empty;
        private bool _autoSaveRamOnEeprom;
        private int _watchdogPeriod = 250;
        private bool _maintainOnFallback;
        private StringEndChars _stringEndChar = StringEndChars.None;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets how the controller starts after a power cycle.
        /// </summary>
        public StartingModes StartingMode
        {
            get { return _startingMode; }
            set { if (_startingMode != value) { _startingMode = value; RaisePropertyChanged("StartingMode"); } }
        }

        /// <summary>
        /// Gets or sets the input that switches the controller between run and stop (empty: none).
        /// </summary>
        public string RunStopAddress
        {
            get { return _runStopAddress; }
            set { if (_runStopAddress != value) { _runStopAddress = value; RaisePropertyChanged("RunStopAddress"); } }
        }

        /// <summary>
        /// Gets or sets whether the memory words are saved to the EEPROM automatically.
        /// </summary>
        public bool AutoSaveRamOnEeprom
        {
            get { return _autoSaveRamOnEeprom; }
            set { if (_autoSaveRamOnEeprom != value) { _autoSaveRamOnEeprom = value; RaisePropertyChanged("AutoSaveRamOnEeprom"); } }
        }

        /// <summary>
        /// Gets or sets the watchdog period, in ms.
        /// </summary>
        public int WatchdogPeriod
        {
            get { return _watchdogPeriod; }
            set { if (_watchdogPeriod != value) { _watchdogPeriod = value; RaisePropertyChanged("WatchdogPeriod"); } }
        }

        /// <summary>
        /// Gets or sets whether the outputs keep their values on fallback.
        /// </summary>
        public bool MaintainOnFallback
        {
            get { return _maintainOnFallback; }
            set { if (_maintainOnFallback != value) { _maintainOnFallback = value; RaisePropertyChanged("MaintainOnFallback"); } }
        }

        /// <summary>
        /// Gets or sets how strings end in memory.
        /// </summary>
        public StringEndChars StringEndChar
        {
            get { return _stringEndChar; }
            set { if (_stringEndChar != value) { _stringEndChar = value; RaisePropertyChanged("StringEndChar"); } }
        }

        #endregion
    }
}
