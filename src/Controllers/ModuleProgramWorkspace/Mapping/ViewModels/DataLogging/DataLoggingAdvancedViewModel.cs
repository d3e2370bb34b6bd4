/*
 * Edits the advanced settings of a data logging block: a date-time flag, the logging type, a
 * maximum file size and a grid of record rows, each held by a DataLoggingRecordViewModel.
 * CleanCurrentViewModel copies the block's stored settings into this view model and pads the grid
 * to 32 rows, while SaveCurrentViewModel writes them back only when Error is empty. Changing the
 * logging type or any row address re-runs ValidateGrid, because a row's validity depends on the
 * type and on the rows after it. Commands on the selected row insert, remove, cut, copy and paste,
 * and insert and remove keep each row's Index equal to its list position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging
{
	public class DataLoggingAdvancedViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
	{
		/// <summary>
		/// Size the grid is padded to on load; insert drops the last row and remove appends one, so
		/// the row count does not change.
		/// </summary>
		private const int RecordsMax = 32;
		private const int FileMinSize = 1;
		/// <summary>
		/// Bounds for MaxFileSize, checked only by the indexer; the setter accepts any value.
		/// </summary>
		private const int FileMaxSize = 500;
		private readonly DataLoggingViewModel _dataLoggingViewModel;
		private bool _addDateTime;
		private DataLoggingType _dataLoggingType;
		private int _maxFileSize;
		private readonly ObservableCollection<DataLoggingRecordViewModel> _records;
		private DataLoggingRecordViewModel _selectedRecord;
		private ICommand _insertLineCommand;
		private ICommand _removeLineCommand;
		private ICommand _cutToClipboardCommand;
		private ICommand _copyToClipboardCommand;
		private ICommand _pasteFromClipboardCommand;
		private ICommand _applyAllCommand;
		private ICommand _cancelAllCommand;

		public ObservableCollection<DataLoggingRecordViewModel> Records
		{
			get { return _records; }
		}

		public DataLoggingRecordViewModel SelectedRecord
		{
			get { return _selectedRecord; }
			set
			{
				if (_selectedRecord != value)
				{
					_selectedRecord = value;
                    OnCleanPropertyChanged("SelectedRecord");
				}
			}
		}

		public bool AddDateTime
		{
			get { return _addDateTime; }
			set
			{
				if (_addDateTime != value)
				{
					_addDateTime = value;
					OnPropertyChanged("AddDateTime");
				}
			}
		}

		public DataLoggingType DataLoggingType
		{
			get { return _dataLoggingType; }
			set
			{
				if (_dataLoggingType != value)
				{
					_dataLoggingType = value;
					// Rows are rechecked before the change is announced, since EventLog and
					// SingleFile apply different row rules.
					ValidateGrid();
					OnPropertyChanged("DataLoggingType");
				}
			}
		}
		public int MaxFileSize
		{
			get { return _maxFileSize; }

			set
			{
				if (_maxFileSize != value)
				{
					// No clamping here: an out-of-range value is kept, reported through
					// this["MaxFileSize"], and blocks saving.
					_maxFileSize = value;  
					OnPropertyChanged("MaxFileSize");
				}
			}
		}

		public string DatalogCsvFileName
		{
			get { return String.Format(LocalizationResources.DatalogCsvFileNameFormat, _dataLoggingViewModel.AssociatedFunctionBlock.AddressId + _dataLoggingViewModel.BaseObject.Index); }
		}

		public DataLoggingAdvancedViewModel(DataLoggingViewModel dataLoggingViewModel)
		{
			_dataLoggingViewModel = dataLoggingViewModel;
			_records = new ObservableCollection<DataLoggingRecordViewModel>();
		}

		/// <summary>
		/// True when this view model or any row has unsaved edits; used to enable ApplyAllCommand.
		/// </summary>
		public bool DeepDirty
		{
			get
			{
					if (!Dirty)
					{
						return _records.Any(r => r.Dirty);
					}
					return true;
			}
		}

		public bool IsValid
		{
			get
			{
				return string.IsNullOrEmpty(Error);
			}
		}

		public void SaveCurrentViewModel()
		{
			if (IsValid)
			{
				_dataLoggingViewModel.DataLoggingBlock.AddDateTime = AddDateTime;
				_dataLoggingViewModel.DataLoggingBlock.DataLoggingType = DataLoggingType;
				_dataLoggingViewModel.DataLoggingBlock.MaxFileSize = MaxFileSize;
				// The stored list is rebuilt from scratch and empty rows are skipped, so filled
				// rows at 0 and 2 are stored as two records with Index 0 and 2.
				_dataLoggingViewModel.DataLoggingBlock.Records.Clear();
				foreach (var record in _records)
				{
					if (!String.IsNullOrEmpty(record.Address))
					{
						_dataLoggingViewModel.DataLoggingBlock.Records.Add(new DataLoggingRecord { Index = record.Index, Value = record.Address });
					}
					// Every row is marked clean, including empty ones that were not stored.
					record.SetClean();
				}
				// Called only once written, so an invalid grid or file size stays dirty.
				SetClean();
			}
		}

		public void CleanCurrentViewModel()
		{
			// These setters mark the view model dirty, which the SetClean at the end of this
			// method undoes.
			AddDateTime = _dataLoggingViewModel.DataLoggingBlock.AddDateTime;
			DataLoggingType = _dataLoggingViewModel.DataLoggingBlock.DataLoggingType;
			MaxFileSize = _dataLoggingViewModel.DataLoggingBlock.MaxFileSize;

			_records.Clear();
			// Stored records are loaded in list order, keeping the Index each one was stored with.
			for (int i = 0; i < _dataLoggingViewModel.DataLoggingBlock.Records.Count; i++)
			{
				var record = _dataLoggingViewModel.DataLoggingBlock.Records.ElementAt(i);
				_records.Add(new DataLoggingRecordViewModel(this, record.Index, record.Value));
				_records[i].SetClean();
			}
			// Pads with empty rows whose Index equals their position; if 32 or more records are
			// stored, nothing is added.
			for (int i = _records.Count; i < RecordsMax; i++)
			{
				_records.Add(new DataLoggingRecordViewModel(this, i, string.Empty));
				_records[i].SetClean();
			}
			// Selecting the first row enables the commands that need a selection, and validation
			// runs only now, once all rows exist, because the SingleFile check looks at later
			// rows.
			SelectedRecord = _records.FirstOrDefault();
			ValidateGrid();
			SetClean();
		}

		public void ValidateGrid()
		{
			// Each row re-reads its Address error and caches the result in its IsValid, working
			// from the last row to the first.
			foreach (var record in _records.Reverse())
			{
				record.ValidateRecord();
			}
		}

	    public ICommand InsertLineCommand
	    {
	        get
	        {
	            // Each command is created on first access and cached for later reads.
	            return _insertLineCommand ?? (_insertLineCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(InsertLineCommandExecute, InsertLineCanExecute));
	        }
	    }

		public ICommand RemoveLineCommand
		{
			get
			{
                return _removeLineCommand ?? (_removeLineCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(RemoveLineCommandExecute, RemoveLineCanExecute));
			}
		}

		public ICommand CutToClipboardCommand
		{
			get
			{
                return _cutToClipboardCommand ?? (_cutToClipboardCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(CutToClipboardCommandExecute, CutToClipboardCanExecute));
			}
		}

		public ICommand CopyToClipboardCommand
		{
			get
			{
                return _copyToClipboardCommand ?? (_copyToClipboardCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(CopyToClipboardCommandExecute, CopyToClipboardCanExecute));
			}
		}

		public ICommand PasteFromClipboardCommand
		{
			get
			{
                return _pasteFromClipboardCommand ?? (_pasteFromClipboardCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(PasteFromClipboardCommandExecute, PasteFromClipboardCanExecute));
			}
		}
		
		public ICommand ApplyAllCommand
		{
			get
			{
	            // Apply is enabled only when something changed and nothing reports an error.
	            return _applyAllCommand ?? (_applyAllCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(ApplyAllCommandExecute,
	                () => DeepDirty && IsValid));
			}
		}

	    public ICommand CancelAllCommand
	    {
	        get
	        {
                // Cancel reloads everything from the stored block, discarding unsaved edits, and
                // is always enabled.
                return _cancelAllCommand ?? (_cancelAllCommand = new CustomerSoftware.Pace.ShellToolkit.ViewModel.RelayCommand(CleanCurrentViewModel,
                () => true));
	        }
	    }

		public string Error
		{
			get
			{
				// Joins the file size message with every row's message, so an empty result means
				// the whole view is valid.
				return this["MaxFileSize"] + _records.Aggregate(string.Empty, (c, r) => c + r.Error);
			}
		}

		public string this[string columnName]
		{
			get
			{
				switch (columnName)
				{
					case "MaxFileSize":
						// For example, 0 or 501 produces a message, while 1 and 500 are accepted.
						if (MaxFileSize < FileMinSize || MaxFileSize > FileMaxSize)
						{
							return string.Format(LocalizationResources.LadderValueOutOfBounds, MaxFileSize, FileMinSize, FileMaxSize);
						}
						break;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Saves, then reevaluates the parent's assistant error and validates mapping grids of the
		/// DataLoggingBlock type; if invalid, the save writes nothing but the two later steps still
		/// run.
		/// </summary>
		private void ApplyAllCommandExecute()
		{
			SaveCurrentViewModel();
			_dataLoggingViewModel.EvaluateAssistantError();
            // Launch upward propagation logic
            ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidateMappingGrid(ProgramTreeItemType.DataLoggingBlock);
		}

        public bool InsertLineCanExecute()
        {
            // Editing commands are disabled when the configuration cannot be edited; copy needs
            // only a selection.
            if (!ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration)
                return false;

            // Insert needs an empty last row, since that row is dropped to keep the count.
            return SelectedRecord != null &&
                   String.IsNullOrEmpty(Records.Last().Address);
        }

        public void InsertLineCommandExecute()
        {
            // Uses the row's Index as its list position. Selecting row 3 shifts rows 3 and later
            // up by one, drops the last row, and inserts an empty row at position 3 with Index 3.
            int index = _selectedRecord.Index;
            for (int i = index; i < _records.Count; i++)
            {
                _records[i].Index += 1;
            }
            _records.Remove(_records.Last());
            _records.Insert(index, new DataLoggingRecordViewModel(this, index, string.Empty));
            OnCleanPropertyChanged("Records");
            SelectedRecord = _records[index];
            ValidateGrid();
        }

        public bool RemoveLineCanExecute()
        {
            if (!ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration)
                return false;

            return SelectedRecord != null;
        }

        public void RemoveLineCommandExecute()
        {
            // Removing row 5 of 32 shifts rows 6 to 31 down to 5 to 30 and appends an empty row
            // with Index 31; the selection moves to the row that took position 5.
            int index = _selectedRecord.Index;
            if (index < _records.Count - 1)
            {
                for (int i = index + 1; i < _records.Count; i++)
                {
                    _records[i].Index -= 1;
                }
            }
            _records.Remove(_selectedRecord);
            _records.Add(new DataLoggingRecordViewModel(this, _records.Count, string.Empty));
            OnCleanPropertyChanged("Records");
            SelectedRecord = _records[index];
            ValidateGrid();
        }

        public bool CutToClipboardCanExecute()
        {
            if (!ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration)
                return false;

            return SelectedRecord != null;
        }

        public void CutToClipboardCommandExecute()
        {
            // Clearing the address goes through its setter, so symbol, comment and grid validation
            // are refreshed.
            Clipboard.SetText(SelectedRecord.Address);
            SelectedRecord.Address = string.Empty;
        }

        public bool CopyToClipboardCanExecute()
        {
            return SelectedRecord != null;
        }

        public void CopyToClipboardCommandExecute()
        {
            Clipboard.SetText(SelectedRecord.Address);
        }

        public bool PasteFromClipboardCanExecute()
        {
            if (!ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration)
                return false;

            return SelectedRecord != null;
        }

        public void PasteFromClipboardCommandExecute()
        {
            // The setter upper-cases the pasted text, looks up its symbol and comment, and
            // revalidates the grid.
            SelectedRecord.Address = Clipboard.GetText();
        }

			/// <summary>
			/// Forwards the release to every row.
			/// </summary>
			public void UnsubscribeEvent()
			{
				foreach (var Record in _records)
				{
					Record.UnsubscribeEvent();
				}
			}
		}
}
