using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
	/// <summary>
	/// Wrapper for modem.
	/// </summary>
	public class ModemCpuViewModel : LocalCpuViewModel, IDataErrorInfo
	{
		#region Constants

		private const int MinTimeOut = 0x01;
		private const int MaxTimeOut = 0xffff;
		private const int MinBreakTimeOut = 0x01;
		private const int MaxBreakTimeOut = 10000;
		private const string DefaultAtInitCommand = "AT&D0";
		private const string DefaultEscapeChars = "+";
		private const string DefaultTimeOut = "30000";

		#endregion

		#region Component, Member, Event Declaration

		private Dictionary<string, string> _configurationModems;
		private readonly SerialLineConfigurationEntity _serialLineEntiy;
		private string _phoneNumber;
		private string _modemPort;
		private Baud _baud;
		private string _modemReference;
		private Parity _parity;
		private ModemDataBits _dataBits;
		private StopBits _stopBits;
		private string _exposedName;
		private string _responseTime;
		private string _timeBetweenFrames;
		private string _atInitCommand;
		private string _escapeChars;
		private bool _automaticTimeBetweenFrames;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the com port list.
		/// </summary>
		/// <value>The com port list.</value>
		public IEnumerable<string> ModemPortList
		{
			get
			{
				// The port list is queried again on every read, so newly plugged ports appear.
				return System.IO.Ports.SerialPort.GetPortNames();
			}
		}

		/// <summary>
		/// Gets or sets the Baud.
		/// </summary>
		/// <value>The Baud.</value>
		public Baud Baud
		{
			get
			{
				return _baud;
			}
			set
			{
				_baud = value;
				OnPropertyChanged("Baud");
			}
		}

		/// <summary>
		/// Gets or sets the modem reference.
		/// </summary>
		/// <value>The modem reference.</value>
		public string ModemReference
		{
			get
			{
				return _modemReference;
			}
			set
			{
				_modemReference = value;
				OnPropertyChanged("ModemReference");
			}
		}

		/// <summary>
		/// Gets or sets the phone number.
		/// </summary>
		/// <value>The phone number.</value>
		public string PhoneNumber
		{
			get
			{
				return _phoneNumber;
			}
			set
			{
				_phoneNumber = value;
				OnPropertyChanged("PhoneNumber");
			}
		}
		
		/// <summary>
		/// Gets or sets the initialisation string of the modem
		/// </summary>
		public string AtInitCommand
		{
			get
			{
				return _atInitCommand;
			}
			set
			{
				_atInitCommand = value;
				OnPropertyChanged("AtInitCommand");
			}
		}
		
		/// <summary>
		/// Gets or sets the escape sequence of the modem.
		/// </summary>
		public string EscapeChars
		{
			get
			{
				return _escapeChars;
			}
			set
			{
				_escapeChars = value;
				OnPropertyChanged("EscapeChars");
			}
		}

		/// <summary>
		/// Gets or sets the com port.
		/// </summary>
		/// <value>The com port.</value>
		public string ModemPort
		{
			get
			{
				return _modemPort;
			}
			set
			{
				_modemPort = value;
				// The reference is derived before the change is raised, so bindings see the
				// matching reference.
				UpdateModemReference();
				OnPropertyChanged("ModemPort");
			}
		}

		/// <summary>
		/// Gets or sets the Parity.
		/// </summary>
		/// <value>The Parity.</value>
		public Parity Parity
		{
			get
			{
				return _parity;
			}
			set
			{
				_parity = value;
				OnPropertyChanged("Parity");
			}
		}

		/// <summary>
		/// Gets or sets the data bits.
		/// </summary>
		/// <value>The data bits.</value>
		public ModemDataBits DataBits
		{
			get
			{
				return _dataBits;
			}
			set
			{
				_dataBits = value;
				OnPropertyChanged("DataBits");
			}
		}

		/// <summary>
		/// Gets or sets the stop bits.
		/// </summary>
		/// <value>The stop bits.</value>
		public StopBits StopBits
		{
			get
			{
				return _stopBits;
			}
			set
			{
				_stopBits = value;
				OnPropertyChanged("StopBits");
			}
		}

		/// <summary>
		/// Gets or sets the response timeout.
		/// </summary>
		/// <value>The response timeout.</value>
		public string ResponseTime
		{
			get
			{
				return _responseTime;
			}
			set
			{
				_responseTime = value;
				OnPropertyChanged("ResponseTime");
			}
		}

		/// <summary>
		/// Gets or sets the break timeout.
		/// </summary>
		/// <value>The break timeout.</value>
		public string TimeBetweenFrames
		{
			get
			{
				return _timeBetweenFrames;
			}
			set
			{
				_timeBetweenFrames = value;
				OnPropertyChanged("TimeBetweenFrames");
			}
		}

		/// <summary>
		/// Gets or sets whether Automatic Time Between Frames algorithm has to be used
		/// </summary>
		/// <value>The break timeout mode as boolean.</value>
		public bool AutomaticTimeBetweenFrames
		{
			get
			{
				return _automaticTimeBetweenFrames;
			}
			set
			{
				_automaticTimeBetweenFrames = value;
				OnPropertyChanged("AutomaticTimeBetweenFrames");
			}
		}
		
		/// <summary>
		/// Gets the entity corresponding to the SerialLine.
		/// </summary>
		/// <returns>The Entity.</returns>
		public SerialLineConfigurationEntity Entity
		{
			get
			{
				return _serialLineEntiy;
			}
		}

		public bool IsValid
		{
			get
			{
				return string.IsNullOrEmpty(Error);
			}
		}

		#endregion

		#region Overidden Methods

		public override string ExposedName
		{
			get
			{
				return _exposedName;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ModemCpuViewModel"/> class.
		/// </summary>
		/// <param name="comPorts">com port list.</param>
		public ModemCpuViewModel(IEnumerable<LocalCpuViewModel> comPorts)
		{
			// The stop bits and the modem port keep their type defaults here. The port is only set
			// later through the property.
			_serialLineEntiy = new SerialLineConfigurationEntity();
			// Initialize values using default com port entity.
			_phoneNumber = string.Empty;
			_baud = Baud.Baud19200;
			_responseTime = DefaultTimeOut; // By default at 30 second
			// The value is in milliseconds and lies inside the 1 to 10000 range.
			_timeBetweenFrames = "10"; // By default the time between char is 10ms
			_parity = Parity.Even;
			_dataBits = ModemDataBits.Data8;
			_atInitCommand = DefaultAtInitCommand;
			_escapeChars = DefaultEscapeChars;
			InitializeValues(comPorts);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ModemCpuViewModel"/> class.
		/// </summary>
		/// <param name="comPorts">The com port list.</param>
		/// <param name="entity">The entity.</param>
		public ModemCpuViewModel(IEnumerable<LocalCpuViewModel> comPorts, SerialLineConfigurationEntity entity)
		{
			if (entity == null)
			{
				throw new System.ArgumentNullException("entity");
			}

			// The view model holds its own entity, loaded from the one passed in, rather than the
			// caller's instance.
			_serialLineEntiy = new SerialLineConfigurationEntity();
			_serialLineEntiy.Load(entity);
			// The fields are filled from the loaded copy first. InitializeValues then derives the
			// modem reference, which CleanViewModel cannot do because the modem list is not built
			// yet.
			CleanViewModel();
			InitializeValues(comPorts);
		}

		#endregion

		#region Entity methods

		/// <summary>
		/// Saves the entity corresponding to the View Model
		/// </summary>
		public void SaveViewModel()
		{
			_serialLineEntiy.PhoneNumber = _phoneNumber;
			_serialLineEntiy.ModemPort = _modemPort;
			_serialLineEntiy.Baud = _baud;
			_serialLineEntiy.ModemDataBits = _dataBits;
			_serialLineEntiy.Parity = _parity;
			_serialLineEntiy.StopBits = _stopBits;
			_serialLineEntiy.AtInitCommand = _atInitCommand;
			_serialLineEntiy.EscapeChars = _escapeChars;
			_serialLineEntiy.AutomaticTimeBetweenFrames = _automaticTimeBetweenFrames;

			// Convert string to int
			int timeOutValue;
			// A value that does not parse is stored as 0. Check IsValid before saving so that 0
			// never reaches the entity.
			int.TryParse(_responseTime, out timeOutValue);
			_serialLineEntiy.ResponseTime = timeOutValue;
			int brkTimeOutValue;
			int.TryParse(_timeBetweenFrames, out brkTimeOutValue);
			_serialLineEntiy.TimeBetweenFrames = brkTimeOutValue;

			// The exposed name and the consistency flag are refreshed before the entity is
			// updated, so the display matches what is saved.
			UpdateExposedName();
			CheckConfiguration();

			_serialLineEntiy.Update();
		}

		/// <summary>
		/// Cleans the view model based on the associated entity.
		/// </summary>
		public void CleanViewModel()
		{
			_phoneNumber = _serialLineEntiy.PhoneNumber;
			_modemPort = _serialLineEntiy.ModemPort;
			_baud = _serialLineEntiy.Baud;
			_dataBits = _serialLineEntiy.ModemDataBits;
			_parity = _serialLineEntiy.Parity;
			_stopBits = _serialLineEntiy.StopBits;
			// Invariant culture keeps the text as plain digits, for example 30000, so it parses
			// back the same way.
			_responseTime = _serialLineEntiy.ResponseTime.ToString(CultureInfo.InvariantCulture);
			_timeBetweenFrames = _serialLineEntiy.TimeBetweenFrames.ToString(CultureInfo.InvariantCulture);
			_atInitCommand = _serialLineEntiy.AtInitCommand;
			// Stored empty commands fall back to the defaults, so the AtInitCommand rule does not
			// fail on load.
			if (string.IsNullOrEmpty(_atInitCommand))
			{
				_atInitCommand = DefaultAtInitCommand;
			}
			_escapeChars = _serialLineEntiy.EscapeChars;
			if (string.IsNullOrEmpty(_escapeChars))
			{
				_escapeChars = DefaultEscapeChars;
			}
			_automaticTimeBetweenFrames = _serialLineEntiy.AutomaticTimeBetweenFrames;
			UpdateExposedName();
		}

		#endregion

		#region Public Methods
       
		/// <summary>
		/// Gets the com port number.
		/// </summary>
		/// <returns>The com port number.</returns>
		public string GetComPortNumber()
		{
			// Retrieve the occurrence of numeric value.
			MatchCollection matchCollection = Regex.Matches(_modemPort, "[0-9]+");
			if (matchCollection.Count > 0)
			{
				return matchCollection[0].Value;
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets the baud rate.
		/// </summary>
		/// <returns>Return the baurate as a string.</returns>
		public string GetBaudRate()
		{
			// The enum name loses its "Baud" prefix, so Baud19200 becomes "19200".
			return _baud.ToString().Replace("Baud", string.Empty);
		}

		/// <summary>
		/// Gets the parity.
		/// </summary>
		/// <returns>Returns the parity.</returns>
		public string GetParity()
		{
			// Codes: even is 1, odd is 2, and any other parity is 0.
			string parity = "0";
			if (_parity == Parity.Even)
			{
				parity = "1";
			}
			else if (_parity == Parity.Odd)
			{
				parity = "2";
			}

			return parity;
		}

		/// <summary>
		/// Gets the stop bits.
		/// </summary>
		/// <returns>Return the stop bit as string.</returns>
		public string GetStopBits()
		{
			// The "StopBits" text is stripped from the enum name, leaving only the rest of the
			// name.
			return _stopBits.ToString().Replace("StopBits", string.Empty);
		}

		/// <summary>
		/// Gets the data bits.
		/// </summary>
		/// <returns>Return the data bits as string.</returns>
		public string GetDataBits()
		{
			switch (_dataBits)
			{
				case ModemDataBits.Data7:
					return "7";
				case ModemDataBits.Data8:
					return "8";
				// Any data bit value other than 7 or 8 gives an empty string.
				default:
					return string.Empty;
			}
		}
		
		/// <summary>
		/// Gets the at init command, used in the project, to configure the modem.
		/// </summary>
		/// <returns>Returns the at init command of the modem</returns>
		public string GetAtInitCommand()
		{
			if (string.IsNullOrEmpty(_atInitCommand))
			{
				// An empty command still sends the bare "AT" prefix.
				return "AT";
			}

			return _atInitCommand;
		} 
		#endregion
		#region Private Methods

		/// <summary>
		/// Initializes the values.
		/// </summary>
		/// <param name="comPorts">The com port list.</param>
		private void InitializeValues(IEnumerable<LocalCpuViewModel> comPorts)
		{
			_configurationModems = new Dictionary<string, string>();

			// Retrieve all the modems to be able to check if the configuration is still compatible
			foreach (SerialCpuViewModel modem in comPorts)
			{
				// Modems already in the project are skipped, as are null entries and empty
				// references. When a reference appears twice, the first exposed name is kept.
				if ((modem != null) && (!modem.IsInProject))
				{
					string reference = modem.Details;
					if (!string.IsNullOrEmpty(reference))
					{
						if (!_configurationModems.ContainsKey(reference))
						{
							_configurationModems.Add(reference, modem.ExposedName);
						}
					}
				}
			}

			UpdateModemReference();
			UpdateExposedName();
			// If no modems are listed, the check always ends inconsistent and the tooltip reports
			// that none is installed.
			CheckConfiguration();
		}

		/// <summary>
		/// Checks the configuration to see if it is still compatible with the modems plugged
		/// </summary>
		private void CheckConfiguration()
		{
			bool bIsConsistent = false;
			bool bModemListProvided = false;

			foreach (KeyValuePair<string, string> modemConfig in _configurationModems)
			{
				bModemListProvided = true;
				string modem = modemConfig.Key;
				string port = modemConfig.Value;
				// Check if one of the modem corresponds
				if (_modemReference != null)
				{
					// A reference matches either exactly or as the key followed by " #" and a
					// suffix. For example, "R #2" matches the installed modem "R". The port must
					// also match before the configuration counts as consistent.
					if ((modem == _modemReference) || (_modemReference.StartsWith(modem + " #")))
					{
						// Check the port
						if (port == _modemPort)
						{
							bIsConsistent = true;
							break;
						}
					}
				}
			}

			// TooltipMessage is only overwritten when the check fails. Otherwise it keeps the name
			// that UpdateExposedName set, which is why that call comes first wherever both are
			// used.
			if (!bIsConsistent)
			{
				if (bModemListProvided)
				{
					TooltipMessage = Resources.LocalizationResources.ConfigurationNotCompatibleErrorMsg;
				}
				else
				{
					TooltipMessage = Resources.LocalizationResources.NoModemInstalledErrorMsg;
				}
			}

			IsConfigurationConsistent = bIsConsistent;
		}

		/// <summary>
		/// Updates the exposed name.
		/// </summary>
		private void UpdateExposedName()
		{
			string exposedName = _modemPort;
			// With port "COM3", phone "555" and reference "R", the result is "COM3@555,R". With no
			// phone it is "COM3@R", and with neither it is just "COM3".
			if (!string.IsNullOrEmpty(_phoneNumber) || !string.IsNullOrEmpty(_modemReference))
			{
				exposedName += "@";
				if (!string.IsNullOrEmpty(_phoneNumber))
				{
					exposedName += _phoneNumber;
					if (!string.IsNullOrEmpty(_modemReference))
					{
						exposedName += ",";
					}
				}
				exposedName += _modemReference;
			}

			_exposedName = exposedName;
			OnPropertyChanged("ExposedName");
			// The tooltip shows the exposed name until CheckConfiguration replaces it with an
			// error.
			TooltipMessage = exposedName;
		}

		/// <summary>
		/// Updates the modem reference associated to the port com.
		/// </summary>
		private void UpdateModemReference()
		{
			// Yields the reference of the first installed modem whose exposed name equals the
			// port, ignoring case, or an empty string when none does. It reads
			// _configurationModems, so it must only run after InitializeValues has built that
			// dictionary.
			ModemReference = _configurationModems.ContainsValue(_modemPort) ? _configurationModems.FirstOrDefault(e => e.Value.Equals(_modemPort, System.StringComparison.InvariantCultureIgnoreCase)).Key : string.Empty;
		}
		#endregion

		#region IDataErrorInfo Members

		/// <summary>
		/// Implement the indexer for this entity.
		/// </summary>
		/// <param name="columnName">The column name.</param>
		/// <returns>Returns the error corresponding to the columnName provided.</returns>
		public string this[string columnName]
		{
			get
			{
				switch (columnName)
				{
					case "ModemPort":
						if (string.IsNullOrEmpty(ModemPort))
						{
							return Resources.LocalizationResources.ModemPortErrorMsg;
						}

						break;

					case "ResponseTime":
						int parsedTime;
						// The response time must be an integer from 1 to 65535. Empty or
						// non-numeric text gives the range message.
						if (string.IsNullOrEmpty(_responseTime) || !int.TryParse(_responseTime, out parsedTime) || (parsedTime > MaxTimeOut) || (parsedTime < MinTimeOut))
						{
							return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.IntegerRangeErrorMsg, MinTimeOut, MaxTimeOut);
						}

						break;

					case "TimeBetweenFrames":
						// The time between frames must be an integer from 1 to 10000.
						if (string.IsNullOrEmpty(_timeBetweenFrames) || !int.TryParse(_timeBetweenFrames, out parsedTime) || (parsedTime > MaxBreakTimeOut) || (parsedTime < MinBreakTimeOut))
						{
							return string.Format(CultureInfo.CurrentCulture, Resources.LocalizationResources.IntegerRangeErrorMsg, MinBreakTimeOut, MaxBreakTimeOut);
						}

						break;
						
					case "PhoneNumber":
						if (string.IsNullOrEmpty(this._phoneNumber))
						{
							return Resources.LocalizationResources.PhoneNumberErrorMsg;
						}
						
						
						break;
						
					case "AtInitCommand":
						if (string.IsNullOrEmpty(this._atInitCommand))
						{
							return Resources.LocalizationResources.AtInitCommandErrorMsg;
						}
						
						break;
				}

				
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets an error message indicating what is wrong with this object.
		/// </summary>
		/// <value></value>
		public string Error
		{
			get
			{
				// The messages of all checked fields are joined with no separator. The result is
				// empty only when every field passes, which is what IsValid tests.
				return this["ModemPort"]
					+ this["ResponseTime"]
					+ this["TimeBetweenFrames"]
					+ this["PhoneNumber"]
					+ this["AtInitCommand"];
			}
		}
		#endregion
	}
}
