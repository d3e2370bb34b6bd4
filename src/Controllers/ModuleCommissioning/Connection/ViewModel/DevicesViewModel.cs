/*
 * Edits the connection settings held in a shared GlobalProperties object and validates them for
 * display. UnitId is edited in a local copy: SaveCurrentViewModel writes it back and
 * CleanCurrentViewModel reloads it. KeepModbusParameters writes straight through to the global
 * properties, and RemoteLookup is only held locally. The constructor subscribes to the global
 * properties' change events to keep the local values in step, and UnsubscribeEvent must be called
 * to drop that subscription when the view model is released.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class DevicesViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Properties

        private readonly GlobalProperties _globalProperties;
        /// <summary>
        /// The range bounds are kept as strings so they can both be parsed for the range check and
        /// be inserted into the error message.
        /// </summary>
        private const string UnitIdMin = "1";
        private const string UnitIdMax = "255";

        public ObservableCollection<LocalCpuViewModel> LocalDevices { get; private set; }

        public ObservableCollection<NetworkCpuViewModel> EthernetDevices { get; private set; }

        /// <summary>
        /// There is no backing field: reads and writes go directly to the global properties, so a
        /// change takes effect without SaveCurrentViewModel.
        /// </summary>
        public bool KeepModbusParameters
        {
            get { return _globalProperties.KeepModbusParameters; }
            set
            {
                if (_globalProperties.KeepModbusParameters != value)
                {
                    _globalProperties.KeepModbusParameters = value;
                    OnCleanPropertyChanged("KeepModbusParameters");
                }
            }
        }

        private string _unitId;
        /// <summary>
        /// Holds the edited value as text until SaveCurrentViewModel copies it to the global
        /// properties. It may be empty or non-numeric, and the indexer reports either case.
        /// </summary>
        public string UnitId
        {
            get { return _unitId; }
            set
            {
                if (_unitId != value)
                {
                    _unitId = value;
                    OnPropertyChanged("UnitId");
                }
            }
        }

        private string _remoteLookup;
        /// <summary>
        /// This value is never saved to the global properties; CleanCurrentViewModel resets it to
        /// empty.
        /// </summary>
        public string RemoteLookup
        {
            get { return _remoteLookup; }
            set
            {
                if (_remoteLookup != value)
                {
                    _remoteLookup = value;
                    OnCleanPropertyChanged("RemoteLookup");
                }
            }
        }

        #endregion

        #region Constructor
        public DevicesViewModel(GlobalProperties globalProperties)
        {
            _globalProperties = globalProperties;
            _globalProperties.PropertyChanged += OnGlobalPropertiesPropertyChanged;

            EthernetDevices = new ObservableCollection<NetworkCpuViewModel>();
            LocalDevices = new ObservableCollection<LocalCpuViewModel>();

            // Called after the collections exist, to load the unit id from the global properties
            // and clear the lookup. Both device collections start empty.
            CleanCurrentViewModel();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Events from senders other than GlobalProperties are ignored. A UnitId change overwrites
        /// any pending local edit, and the view model is marked clean after any property change,
        /// whatever name it carries.
        /// </summary>
        private void OnGlobalPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GlobalProperties globalProperties = sender as GlobalProperties;
            if (globalProperties != null)
            {
                if (e.PropertyName.Equals("KeepModbusParameters"))
                {
                    KeepModbusParameters = globalProperties.KeepModbusParameters;
                }
                else if (e.PropertyName.Equals("UnitId"))
                {
                    UnitId = globalProperties.UnitId;
                }

                SetClean();
            }
        }
        #endregion

        #region IDirtyViewModel Members

        public bool DeepDirty
        {
            get { return Dirty; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only the unit id is copied, and nothing is written while any validation message is
        /// present.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _globalProperties.UnitId = _unitId;
                SetClean();
            }
        }

        public void CleanCurrentViewModel()
        {
            UnitId = _globalProperties.UnitId;
            RemoteLookup = string.Empty;
            SetClean();
        }

        public bool IsValid
        {
            get { return (string.IsNullOrEmpty(Error)); }
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Returns a localized message for the named column, or an empty string. UnitId must parse
        /// as an integer from 1 to 255 inclusive: "0", "300", "abc" and "" all give the range
        /// message, while "1" and "255" pass. An empty RemoteLookup is accepted; otherwise
        /// IpAddressHelper decides the message.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "KeepModbusParameters":
                        break;

                    case "UnitId":
                        if (string.IsNullOrEmpty(_unitId))
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, UnitIdMin, UnitIdMax);
                        }
                        int nUnitId;

                        if (Int32.TryParse(_unitId, out nUnitId))
                        {
                            if (nUnitId < int.Parse(UnitIdMin) || nUnitId > int.Parse(UnitIdMax))
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, UnitIdMin, UnitIdMax);
                            }
                        }
                        else
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, UnitIdMin, UnitIdMax);
                        }

                        break;

                    case "RemoteLookup":
                        if (string.IsNullOrEmpty(_remoteLookup))
                        {
                            break;
                        }

                        return IpAddressHelper.RemoteLookupError(_remoteLookup);
                }

                return string.Empty;
            }
        }

        public string Error
        {
            // Because the per-column messages are concatenated, Error is empty only when every
            // column passes, which is what IsValid tests.
            get { return this["UnitId"] + this["KeepModbusParameters"] + this["RemoteLookup"]; }
        }
        #endregion

        /// <summary>
        /// Detaches the handler added in the constructor, so the shared global properties no longer
        /// call into this instance.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_globalProperties != null)
            {
                _globalProperties.PropertyChanged -= OnGlobalPropertiesPropertyChanged;
            }
        }
    }
}
