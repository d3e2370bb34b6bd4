namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;
    using System.Xml.Serialization;

    using CustomerSoftware.Pace.ShellToolkit.ViewModel;

    using Entities;
    using Entities.PLCObjects;
    using Entities.PLCObjects.SerialLine;

    using Microsoft.Practices.ServiceLocation;

    using Resources;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

    using IDirtyViewModel = global::JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common.IDirtyViewModel;

    /// <summary>
    /// Modbus Initialization request View Model
    /// </summary>
    public class IoScannerInitRequestsAssistantViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, ICloneable
    {
        /// <summary>
        /// Custom clipboard format name; copy and paste only recognise entries stored under this
        /// exact key, so a change here breaks paste of data copied by a build that used the old
        /// name.
        /// </summary>
        private const string IoScannerInitRequestClipboard = "IoScannerInitRequestClipboard";

        private ICommand _addInitRequestCommand;

        private ICommand _deleteInitRequestCommand;

        private ICommand _moveUpInitRequestCommand;

        private ICommand _moveDownInitRequestCommand;

        private ICommand _copyInitRequestCommand;

        private ICommand _pasteInitRequestCommand;

        private ICommand _applyInitRequestsAssistantCommand;
        
        private ICommand _cancelInitRequestsAssistantCommand;
        
        /// <summary>
        /// RequestId of each item is kept equal to its index in this collection; delete and move
        /// renumber the whole list to keep that true.
        /// </summary>
        private readonly ObservableCollection<IoScannerInitRequestViewModel> _initRequests;

        private IoScannerInitRequestViewModel _selectedInitRequest;

        private readonly TechnicalConfiguration _technicalConfiguration;

        private readonly IoScannerDeviceViewModel _parent;

        #region Properties

        /// <summary>
        /// Gets Command for Add new initialization request
        /// </summary>
        public ICommand AddInitRequestCommand
        {
            get
            {
                return _addInitRequestCommand ?? (_addInitRequestCommand =
                    new RelayCommand(AddInitRequestCommandExecute, AddInitRequestCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets Command for deleting initialization request
        /// </summary>
        public ICommand DeleteInitRequestCommand
        {
            get
            {
                return _deleteInitRequestCommand ?? (_deleteInitRequestCommand =
                    new RelayCommand(DeleteInitRequestCommandExecute, DeleteInitRequestCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets Command for moving up initialization request
        /// </summary>
        public ICommand MoveUpInitRequestCommand
        {
            get
            {
                return _moveUpInitRequestCommand ?? (_moveUpInitRequestCommand =
                    new RelayCommand(MoveUpInitRequestCommandExecute, MoveUpInitRequestCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets Command for moving down initialization request
        /// </summary>
        public ICommand MoveDownInitRequestCommand
        {
            get
            {
                return _moveDownInitRequestCommand ?? (_moveDownInitRequestCommand =
                    new RelayCommand(MoveDownInitRequestCommandExecute, MoveDownInitRequestCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets Command for copy initialization request
        /// </summary>
        public ICommand CopyInitRequestCommand
        {
            get
            {
                return _copyInitRequestCommand ?? (_copyInitRequestCommand =
                    new RelayCommand(CopyInitRequestCommandExecute, CopyInitRequestCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets Command for paste initialization request
        /// </summary>
        public ICommand PasteInitRequestCommand
        {
            get
            {
                return _pasteInitRequestCommand ?? (_pasteInitRequestCommand =
                    new RelayCommand(PasteInitRequestCommandExecute, PasteInitRequestCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets the ApplyInitRequestsAssistantCommand.
        /// </summary>
        public ICommand ApplyInitRequestsAssistantCommand
        {
            get
            {
                return _applyInitRequestsAssistantCommand ?? (_applyInitRequestsAssistantCommand = new RelayCommand(ApplyInitRequestsAssistantCommandExecute, ApplyInitRequestsAssistantCommandCanExecute));
            }
        }

        /// <summary>
        /// Gets the CancelInitRequestsAssistantCommand.
        /// </summary>
        public ICommand CancelInitRequestsAssistantCommand
        {
            get
            {
                return _cancelInitRequestsAssistantCommand ?? (_cancelInitRequestsAssistantCommand = new RelayCommand(CancelInitRequestsAssistantCommandExecute, CancelInitRequestsAssistantCommandCanExecute));
            }
        }


        /// <summary>
        /// Gets DevName
        /// </summary>
        public string DevName
        {
            get
            {
                return _parent.DeviceName;
            }
        }

        /// <summary>
        /// Gets DevAddress
        /// </summary>
        public string DevAddress
        {
            get
            {
                return _parent.Address;
            }
        }

        /// <summary>
        /// Gets DevTypeName
        /// </summary>
        public string DevTypeName
        {
            get
            {
                return _parent.DeviceTypeName;
            }
        }

        /// <summary>
        /// Gets DevSlaveAddr
        /// </summary>
        public string DevSlaveAddr
        {
            get
            {
                return _parent.SlaveAddress;
            }
        }

        /// <summary>
        /// Gets IsTcp.
        /// </summary>
        public bool IsTcp
        {
            get
            {
                // Relies on every TCP device type having an enum value at or above TCP, so the
                // order of IoScannerDeviceType values matters here.
                return this._parent.DeviceIndex >= (int)IoScannerDeviceType.TCP;
            }
        }

        /// <summary>
        /// Gets or sets the ViewModelBase.
        /// </summary>
        /// <value>
        /// Initial value of the ViewModel.
        /// </value>
        public IoScannerInitRequestsAssistantViewModel ViewModelBase { get; set; }

        /// <summary>
        /// Gets the list of initialization requests
        /// </summary>
        public ObservableCollection<IoScannerInitRequestViewModel> InitRequests
        {
            get { return _initRequests; }
        }

        /// <summary>
        /// Gets or sets the selected initialization request in data grid
        /// </summary>
        public IoScannerInitRequestViewModel SelectedInitRequest
        {
            get
            {
                return _selectedInitRequest;
            }
            set
            {
                if (_selectedInitRequest != value)
                {
                    _selectedInitRequest = value;
                    // Selection changes go through the clean notification so that selecting a row
                    // does not mark the editor dirty.
                    OnCleanPropertyChanged("SelectedInitRequest");
                }
            }
        }

        /// <summary>
        /// Gets the application context.
        /// </summary>
        public IApplicationContext Context
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;
            }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the IoScannerInitRequestsAssistantViewModel class.
        /// </summary>
        /// <param name="technicalConfiguration">sm3 configuration</param>
        /// <param name="parent">IoScannerDeviceViewModel that own this view</param>
        public IoScannerInitRequestsAssistantViewModel(TechnicalConfiguration technicalConfiguration, IoScannerDeviceViewModel parent)
        {
            _initRequests = new ObservableCollection<IoScannerInitRequestViewModel>();
            // Any add, remove, move or clear of the list raises a change for InitRequests, which
            // keeps bindings and command states current.
            this._initRequests.CollectionChanged += this.OnInitRequestsCollectionChanged;
            this._parent = parent;
            _technicalConfiguration = technicalConfiguration;
            // The editor starts clean, so a freshly built instance is not reported as holding
            // unsaved changes.
            CleanCurrentViewModel();
        }
        #endregion

        #region ICommand Methode

/// <summary>
        /// Test if AddInitRequestCommand executable
        /// </summary>
        /// <returns>true if AddInitRequestCommand executable, false otherwise</returns>
        private bool AddInitRequestCommandCanExecute()
        {
            // Serial line masters get no init requests, and the count is capped by the configured
            // maximum.
            return (this._parent.DeviceGeneralType != IoScannerDeviceType.SERIALLINE_MASTER)
                && this.Context.CanEditConfiguration
                && (_initRequests.Count < _technicalConfiguration.ModbusIoScanInitRequestMax);
        }

        /// <summary>
        /// Add initialization request
        /// </summary>
        private void AddInitRequestCommandExecute()
        {
            // The new item takes the next free index as its RequestId; the defaults (single coil,
            // length 1, value 0) pass the item's validation.
            _initRequests.Add(new IoScannerInitRequestViewModel
            {
                RequestId = _initRequests.Count,
                AccessType = IoScannerInitRequestAccessType.CO_STATUS_WRITE_SINGLE_COIL,
                Offset = "0",
                Length = "1",
                InitializationValue = "0",
                Comment = string.Empty
            });
        }

        /// <summary>
        /// Test if DeleteInitRequestCommand executable
        /// </summary>
        /// <returns>true if DeleteInitRequestCommand executable, false otherwise</returns>
        private bool DeleteInitRequestCommandCanExecute()
        {
            return this.Context.CanEditConfiguration && _selectedInitRequest != null && _selectedInitRequest.CanEditInitRequest;
        }

        /// <summary>
        /// Delete selected initialization request
        /// </summary>
        private void DeleteInitRequestCommandExecute()
        {
            // RequestId equals the list index, so it gives the deleted row's position; the
            // selection then moves to the row that slides into that slot, or to the last row when
            // the tail was removed. With an empty list the previous selection stays as it is.
            int oldIndex = _selectedInitRequest.RequestId;
            InitRequests.Remove(_selectedInitRequest);
            if (_initRequests.Count > 0)
            {
                SelectedInitRequest = (oldIndex >= _initRequests.Count) ? _initRequests.Last() : _initRequests[oldIndex];
            }

            // Renumber after removal: deleting index 1 of [0,1,2] leaves ids [0,2], which this
            // rewrites to [0,1].
            for (int i = 0; i < _initRequests.Count; i++)
            {
                _initRequests[i].RequestId = i;
            }
        }

        /// <summary>
        /// Test if MoveUpInitRequestCommand executable
        /// </summary>
        /// <returns>true if MoveUpInitRequestCommand executable, false otherwise</returns>
        private bool MoveUpInitRequestCommandCanExecute()
        {
            // The row above must also be editable, so a locked row can never be moved down by
            // swapping an editable row past it.
            return this.Context.CanEditConfiguration && _selectedInitRequest != null
                && _selectedInitRequest.CanEditInitRequest
                && _initRequests.Count > 0 && _initRequests.IndexOf(_selectedInitRequest) != 0
                && _initRequests[_initRequests.IndexOf(_selectedInitRequest) - 1].CanEditInitRequest;
        }

        /// <summary>
        /// Move up selected initialization request
        /// </summary>
        private void MoveUpInitRequestCommandExecute()
        {
            // IndexOf is read for both arguments before Move runs, so the item moves from i to
            // i-1.
            _initRequests.Move(_initRequests.IndexOf(_selectedInitRequest), _initRequests.IndexOf(_selectedInitRequest) - 1);
            for (int i = 0; i < _initRequests.Count; i++)
            {
                _initRequests[i].RequestId = i;
            }
        }

        /// <summary>
        /// Test if MoveDownInitRequestCommand executable
        /// </summary>
        /// <returns>true if MoveDownInitRequestCommand executable, false otherwise</returns>
        private bool MoveDownInitRequestCommandCanExecute()
        {
            // Unlike move up, this does not check whether the row below is editable.
            return this.Context.CanEditConfiguration && _selectedInitRequest != null
                && _selectedInitRequest.CanEditInitRequest
                && _initRequests.IndexOf(_selectedInitRequest) < _initRequests.Count - 1;
        }

        /// <summary>
        /// Move down selected initialization request
        /// </summary>
        private void MoveDownInitRequestCommandExecute()
        {
            _initRequests.Move(_initRequests.IndexOf(_selectedInitRequest), _initRequests.IndexOf(_selectedInitRequest) + 1);
            for (int i = 0; i < _initRequests.Count; i++)
            {
                _initRequests[i].RequestId = i;
            }
        }

        /// <summary>
        /// Test if CopyInitRequestCommand executable
        /// </summary>
        /// <returns>true if CopyInitRequestCommand executable, false otherwise</returns>
        private bool CopyInitRequestCommandCanExecute()
        {
            return this.Context.CanEditConfiguration && this._selectedInitRequest != null;
        }

        /// <summary>
        /// Copy initialization request
        /// </summary>
        private void CopyInitRequestCommandExecute()
        {
            // Invariant culture and the XML format keep the clipboard text independent of the
            // user's locale.
            using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                var serializer = new XmlSerializer(typeof(IoScannerInitRequestLightViewModel));
                serializer.Serialize(stringWriter, new IoScannerInitRequestLightViewModel
                {
                    RequestId = _selectedInitRequest.RequestId,
                    AccessType = _selectedInitRequest.AccessType,
                    Offset = _selectedInitRequest.Offset,
                    Length = _selectedInitRequest.Length,
                    InitializationValue = _selectedInitRequest.InitializationValue,
                    Comment = _selectedInitRequest.Comment,
                    CanEditInitRequest = _selectedInitRequest.CanEditInitRequest
                });
                // Clearing first removes other formats, so the clipboard holds only this entry.
                Clipboard.Clear();
                Clipboard.SetData(IoScannerInitRequestClipboard, stringWriter.ToString());
            }
        }

        /// <summary>
        /// Test if paste command executable
        /// </summary>
        /// <returns>true if paste command executable, false otherwise</returns>
        private bool PasteInitRequestCommandCanExecute()
        {
            // This reads and deserialises the clipboard each time command state is requeried, so
            // paste stays disabled until a valid copied request exists.
            return this.Context.CanEditConfiguration && this._selectedInitRequest != null && this._selectedInitRequest.CanEditInitRequest && this.GetInitRequestFromClipboard() != null;
        }

        /// <summary>
        /// Paste initialization request
        /// </summary>
        private void PasteInitRequestCommandExecute()
        {
            // The clipboard is read again here because its content may have changed since the
            // CanExecute check.
            var initReqVm = GetInitRequestFromClipboard();
            if (initReqVm == null)
            {
                return;
            }

            // Only the content fields are copied; the target keeps its own RequestId and
            // CanEditInitRequest, so list order and edit locks stay intact.
            _selectedInitRequest.AccessType = initReqVm.AccessType;
            _selectedInitRequest.Offset = initReqVm.Offset;
            _selectedInitRequest.Length = initReqVm.Length;
            _selectedInitRequest.InitializationValue = initReqVm.InitializationValue;
            _selectedInitRequest.Comment = initReqVm.Comment;
        }


        /// <summary>
        /// Determine if the ApplyInitRequestsAssistantCommand can be executed.
        /// </summary>
        /// <returns>True if command can be execute, otherwise false.</returns>
        private bool ApplyInitRequestsAssistantCommandCanExecute()
        {
            // Apply is offered only when every request passes validation.
            return Context.CanEditConfiguration && IsValid;
        }

        /// <summary>
        /// Save initialization requests modifications.
        /// </summary>
        private void ApplyInitRequestsAssistantCommandExecute()
        {
            if (_parent != null)
            {
                _parent.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Determine if the CancelInitRequestsAssistantCommand can be executed.
        /// </summary>
        /// <returns>True if command can be execute, otherwise false.</returns>
        private bool CancelInitRequestsAssistantCommandCanExecute()
        {
            // Cancel is offered only while the editor or some row holds changes.
            return DeepDirty;
        }

        /// <summary>
        /// Cancel initialization requests modifications.
        /// </summary>
        private void CancelInitRequestsAssistantCommandExecute()
        {
            if (ViewModelBase != null)
            {
                // Rebuilds from copies of the snapshot rather than its objects, so later edits
                // never reach the snapshot.
                InitRequests.Clear();
                foreach (IoScannerInitRequestViewModel item in ViewModelBase.InitRequests)
                {
                    var cloneVm = new IoScannerInitRequestViewModel
                                      {
                                          RequestId = item.RequestId,
                                          AccessType = item.AccessType,
                                          Offset = item.Offset,
                                          Length = item.Length,
                                          InitializationValue = item.InitializationValue,
                                          Comment = item.Comment,
                                          CanEditInitRequest = item.CanEditInitRequest
                                      };
                    // Each restored row and then the editor are marked clean, so DeepDirty is
                    // false once Cancel finishes.
                    cloneVm.SetClean();
                    InitRequests.Add(cloneVm);
                }

                SetClean();
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Get object stored in clipboard
        /// </summary>
        /// <returns>return object if available and deserializable, null otherwise</returns>
        private IoScannerInitRequestLightViewModel GetInitRequestFromClipboard()
        {
            IoScannerInitRequestLightViewModel result = null;
            // Any clipboard or deserialisation failure is logged and reported as null, which
            // simply disables paste.
            try
            {
                if (Clipboard.ContainsData(IoScannerInitRequestClipboard))
                {
                    var serializer = new XmlSerializer(typeof(IoScannerInitRequestLightViewModel));
                    var initRequestStr = Clipboard.GetData(IoScannerInitRequestClipboard) as string;
                    if (initRequestStr != null)
                    {
                        using (TextReader reader = new StringReader(initRequestStr))
                        {
                            // CheckCharacters is off so that characters invalid in XML inside text
                            // such as comments do not stop the read.
                            using (var xmlReader = XmlReader.Create(reader,
                                new XmlReaderSettings { CheckCharacters = false }))
                            {
                                result = serializer.Deserialize(xmlReader) as IoScannerInitRequestLightViewModel;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Raise PropertyChanged on collection changed
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="notifyCollectionChangedEventArgs">EventArgument of the event</param>
        private void OnInitRequestsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            this.OnPropertyChanged("InitRequests");
        }

        #endregion
        #region IDataErrorInfo Members

        /// <summary>
        /// Gets the not validated rule as error string.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>The errors of a column name validation rules.</returns>
        public string this[string columnName]
        {
            get
            {
               // Validation happens per request; this editor reports no column errors of its own.
               return string.Empty;
            }
        }


        /// <summary>
        /// Gets the validated rules as error string.
        /// </summary>
        /// <value>The error string.</value>
        public string Error
        {
            get
            {
                // Reading Error runs each row's validation, which can also normalise that row's
                // text values.
                return _initRequests.Aggregate(string.Empty, (current, vm) => current + vm.Error);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IoScannerInitRequestsAssistantViewModel"/> is dirty or any children dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty || _initRequests.Any(i => i.DeepDirty);
            }
        }
        /// <summary>
        /// Save current viewModel values.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            if (!IsValid)
            {
                return;
            }

            // Invalid content is never marked clean, so it stays dirty and can still be cancelled.
            SetClean();
        }
        /// <summary>
        /// Clean current viewModel values.
        /// </summary>
        public void CleanCurrentViewModel()
        {
           SetClean();
        }
        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                return String.IsNullOrEmpty(Error) && this._initRequests.All(i => i.IsValid);
            }
        }
        #endregion

        #region ICloneable Members
        
        /// <summary>
        /// Returns a new object that is a copy of this instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // The clone shares the configuration and parent; only the request rows are copied.
            IoScannerInitRequestsAssistantViewModel clone = new IoScannerInitRequestsAssistantViewModel(_technicalConfiguration, _parent);
            foreach (IoScannerInitRequestViewModel initRequestVM in InitRequests)
            {
                clone.InitRequests.Add(initRequestVM.Clone() as IoScannerInitRequestViewModel);
            }

            // The clone starts clean even though the rows just added would otherwise count as
            // changes.
            clone.SetClean();
            return clone;
        }
        #endregion
    }
}
