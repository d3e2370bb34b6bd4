using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.CustomerSoftware.Pace;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;



namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects
{
	public class ConstantStringAssistantViewModel : DirtyViewModelBase
	{


		#region Fields



		// Constant body parameters

		private readonly ProgramWorkspaceController _programWorkspaceController;
		private string _constantString;
		private int _startRange;
		private int _endRange;

		// Command

		private ICommand _applyConstantStringCommand;
		private ICommand _cancelConstantStringCommand;



		#endregion



		#region Properties



		public bool CanEditConfiguration
		{
			get
			{
				return _programWorkspaceController.ApplicationContext.CanEditConfiguration;
			}
		}

		public string ConstantString
		{
			get { return _constantString; }
			set
			{
				if (_constantString != value)
				{
					_constantString = value;
					OnPropertyChanged("ConstantString");
					// Each text change moves EndRange, which decides how many words Apply writes.
					UpdateEndRange();
				}
			}
		}

		public int StartRange
		{
			get { return _startRange; }
			set
			{
				if (_startRange != value)
				{
					_startRange = value;
					OnPropertyChanged("StartRange");
				}
			}
		}

		public int EndRange
		{
			get { return _endRange; }
			set
			{
				if (_endRange != value)
				{
					_endRange = value;
					OnPropertyChanged("EndRange");
				}
			}
		}

		// Command processing

		public ICommand ApplyConstantStringCommand
		{
			get
			{
				return _applyConstantStringCommand ??
					   (_applyConstantStringCommand = new RelayCommand(ApplyConstantStringCommandExecute, ApplyConstantStringCommandCanExecute));
			}
		}

		public ICommand CancelConstantStringCommand
		{
			get
			{
				return _cancelConstantStringCommand ??
					   (_cancelConstantStringCommand = new RelayCommand(CancelConstantStringCommandExecute, CancelConstantStringCommandCanExecute));
			}
		}

		#endregion



		#region Constructor



		public ConstantStringAssistantViewModel(ProgramWorkspaceController programWorkspaceController)
		{

			_programWorkspaceController = programWorkspaceController;

		}



		#endregion



		#region Methods



		/// <summary>
		/// Rebuilds the string from the words at the chosen index so the user edits what is already
		/// stored.
		/// </summary>
		public void SetStartIndex(int index)
		{
			// Update range member values with parameter
			StartRange = index;

			// Collect the string's bytes, decoded with the code page they are written with
			var stringBytes = new System.Collections.Generic.List<byte>();

			// Select all memory objects from selected index with a depth of 255 objects limitation
			var memoryObjects = _programWorkspaceController.AllDataObjectsVm.Skip(StartRange).Take(0xFF).ToList();

			// Select all constant words memory objects
			foreach (var constantWordMemoryObject in memoryObjects.OfType<ConstantWordViewModel>())
			{
				// Retrieve value as short
				short value;
				// Parsing follows current culture rules, and a word that fails to parse ends the
				// string at that point.
				if (!Int16.TryParse(constantWordMemoryObject.DecimalValue, out value)) break;

				// Convert value to bytes
				var bytes = BitConverter.GetBytes(value);

				// Check first byte
				var nextChar = bytes[0];
				// Reading stops at the first control character, which is taken as the string end,
				// and also at a non-numeric word.
				if (nextChar < 0x1F) break;
				stringBytes.Add(nextChar);

				// Check second byte
				nextChar = bytes[1];
				if (nextChar < 0x1F) break;
				stringBytes.Add(nextChar);
			}

			// Update string member with build string
			ConstantString = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage).GetString(stringBytes.ToArray());

			// Update end range
			UpdateEndRange();

			// The loaded text is the saved state, so Apply and Cancel stay disabled until the user
			// edits it.
			SetClean();
		}

		#region Cancel command

		protected bool CancelConstantStringCommandCanExecute()
		{
			return Dirty;
		}

		protected void CancelConstantStringCommandExecute()
		{
			ConstantString = string.Empty;
			StartRange = 0;
			EndRange = 0;
			SetClean();
		}

		#endregion

		#region Apply command

		protected bool ApplyConstantStringCommandCanExecute()
		{
			// An empty string would write only the terminator, so Apply needs some text.
			return Dirty && !string.IsNullOrEmpty(_constantString);
		}

		protected void ApplyConstantStringCommandExecute()
		{
			// Add terminal character
			_constantString += ServiceLocator.Current.GetInstance<ISoMachineBasicContext>()
				.CurrentProject.SoftwareConfiguration.CpuBehavior.StringEndChar.ToChar(true);

			// Select all memory objects from selected index to end range
			var memoryObjects = _programWorkspaceController.AllDataObjectsVm
				.Skip(StartRange)
				.Take(EndRange - StartRange + 1)
				.ToList();

			// Check if current range contains objects with a index different of start range and user object
			var isOkWithReplace = true;
			// The word at StartRange is overwritten without asking; any other word in the range
			// that is not at its default value needs a Yes before anything is written.
			if (memoryObjects.Where(c => c.BaseObject.Index != StartRange).Any(c => !c.BaseObject.IsObjectByDefault()))
			{
				isOkWithReplace = _programWorkspaceController.AttachedView.Ask("lblStringHelperReplaceUsed", "lblConfirmation", InformationLevel.Information,
					QuestionResponses.YesNo)
					== QuestionResponses.Yes;
			}

			if (isOkWithReplace)
			{
				// Convert string to bytes
				byte[] bytes = Encoding.GetEncoding(
					CultureInfo.CurrentUICulture.TextInfo.ANSICodePage)
					.GetBytes(_constantString);

				// Select letters
				var letterIndex = 0;

				// Select all constant words memory objects from result memory objects
				foreach (var constantWordMemoryObject in memoryObjects.OfType<ConstantWordViewModel>())
				{
					// Do we have an available letter?
					if (letterIndex >= bytes.Length) continue;

					if ((letterIndex + 1) < bytes.Length)
					{
						// Low byte is the earlier character and high byte the next, matching the
						// little-endian split read back in SetStartIndex; the cast wraps values
						// above 32767 to negatives.
						constantWordMemoryObject.DecimalValue = ((short)(bytes[letterIndex] + (256 * bytes[letterIndex + 1]))).ToString();
					}
					else
					{
						// Retrieve initial value
						short value;
						if (Int16.TryParse(constantWordMemoryObject.DecimalValue, out value))
						{
							// Remove lower byte
							value &= (0 - 256);

							// Update lower value
							value += bytes[letterIndex];
							constantWordMemoryObject.DecimalValue = value.ToString();
						}
					}

					// Save changes
					constantWordMemoryObject.SaveCurrentViewModel();

					// Update index
					letterIndex += 2;
				}
			}

			// Clear string
			CancelConstantStringCommandExecute();
		}
		#endregion

		private void UpdateEndRange()
		{
			if (!string.IsNullOrEmpty(_constantString))
				EndRange = StartRange + (int)Math.Round((double)(Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage).GetByteCount(_constantString) + 1) / 2, MidpointRounding.AwayFromZero) - 1;
			else
				EndRange = StartRange;
		}

		#endregion
	}

}
