/*
 * Edits ASCII serial-line protocol settings, loading them from SerialLineEntity and its
 * AsciiEntity in CleanCurrentViewModel and writing them back in SaveCurrentViewModel only when the
 * validation indexer reports no error. The enable and availability flags drive each other: turning
 * a start or end character on writes a default code and turning it off writes "0", disabling the
 * first end character also disables the second, and once neither start nor first end character is
 * on, SendFrameCharacter is cleared and made uncheckable. Frame-length and receive-timeout
 * availability exclude each other. Each character code keeps a companion text from
 * SerialLineEntity.GetAsciiFromInt, raised through OnCleanPropertyChanged rather than
 * OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
  public class SerialLineProtocolAsciiViewModel : SerialLineProtocolBaseViewModel
  {
    #region Private members

    private string _responseTime;

    /// <summary>
    /// Numeric settings are kept as typed text; the indexer parses and range-checks them, and
    /// SaveCurrentViewModel converts them with int.TryParse.
    /// </summary>
    private string _frameLengthReceived;
    private string _frameReceivedTimeout;
    private string _startCharacter;
    /// <summary>
    /// The *InChar fields hold the text GetAsciiFromInt returns for the matching code, or empty
    /// when the code is empty or its character is disabled.
    /// </summary>
    private string _startCharacterInChar;
    private string _firstEndCharacter;
    private string _firstEndCharacterInChar;
    private string _secondEndCharacter;
    private string _secondEndCharacterInChar;
    private bool _sendFrameCharacter;
    private bool _frameLengthReceivedAvailable;
    private bool _frameReceivedTimeoutAvailable;
    /// <summary>
    /// The *Enabled and *Available flags gate validation of their values and drive the defaults and
    /// *Checkable flags written by their setters.
    /// </summary>
    private bool _startCharacterEnabled;
    private bool _firstEndCharacterEnabled;
    private bool _firstEndCharacterCheckable;
    private bool _secondEndCharacterEnabled;
    private bool _secondEndCharacterCheckable;
    private bool _sendFrameCharacterCheckable;

    #endregion Private members

    #region Properties

    public string ResponseTime
    {
      get
      {
        return _responseTime;
      }
    
      set
      {
        if (_responseTime != value)
        {
          _responseTime = value;
          OnPropertyChanged("ResponseTime");
        }
      }
    }

    public string FrameLengthReceived
    {
      get
      {
        return _frameLengthReceived;
      }
    
      set
      {
        if (_frameLengthReceived != value)
        {
          _frameLengthReceived = value;
          OnPropertyChanged("FrameLengthReceived");
        }
      }
    }

    public string FrameReceivedTimeout
    {
      get
      {
        return _frameReceivedTimeout;
      }
    
      set
      {
        if (_frameReceivedTimeout != value)
        {
          _frameReceivedTimeout = value;
          OnPropertyChanged("FrameReceivedTimeout");
        }
      }
    }

    public string StartCharacter
    {
      get
      {
        return _startCharacter;
      }
    
      set
      {
        if (_startCharacter != value)
        {
          _startCharacter = value;
          // The display text is refreshed before the StartCharacter notification is raised, so
          // listeners see the code and its text in step; null or empty skips the conversion and
          // clears the text.
          if (string.IsNullOrEmpty(_startCharacter))
          {
            StartCharacterInChar = String.Empty;
          }
          else
          {
            StartCharacterInChar = SerialLineEntity.GetAsciiFromInt(_startCharacter);
          }
          OnPropertyChanged("StartCharacter");
        }
      }
    }

    public string StartCharacterInChar
    {
      get
      {
        return _startCharacterInChar;
      }
    
      set
      {
        if (_startCharacterInChar != value)
        {
          _startCharacterInChar = value;
          OnCleanPropertyChanged("StartCharacterInChar");
        }
      }
    }

    public string FirstEndCharacter
    {
      get
      {
        return _firstEndCharacter;
      }
    
      set
      {
        if (_firstEndCharacter != value)
        {
          _firstEndCharacter = value;
          if (string.IsNullOrEmpty(_firstEndCharacter))
          {
            FirstEndCharacterInChar = String.Empty;
          }
          else
          {
            FirstEndCharacterInChar = SerialLineEntity.GetAsciiFromInt(_firstEndCharacter);
          }
          OnPropertyChanged("FirstEndCharacter");
        }
      }
    }

    public string FirstEndCharacterInChar
    {
      get
      {
        return _firstEndCharacterInChar;
      }
    
      set
      {
        if (_firstEndCharacterInChar != value)
        {
          _firstEndCharacterInChar = value;
          OnCleanPropertyChanged("FirstEndCharacterInChar");
        }
      }
    }

    public string SecondEndCharacter
    {
      get
      {
        return _secondEndCharacter;
      }
  
      set
      {
        if (_secondEndCharacter != value)
        {
          _secondEndCharacter = value;

          if (string.IsNullOrEmpty(_secondEndCharacter))
          {
            SecondEndCharacterInChar = String.Empty;
          }
          else
          {
            SecondEndCharacterInChar = SerialLineEntity.GetAsciiFromInt(_secondEndCharacter);
          }
          
          OnPropertyChanged("SecondEndCharacter");
        }
      }
    }

    public string SecondEndCharacterInChar
    {
      get
      {
        return _secondEndCharacterInChar;
      }
    
      set
      {
        if (_secondEndCharacterInChar != value)
        {
          _secondEndCharacterInChar = value;
          OnCleanPropertyChanged("SecondEndCharacterInChar");
        }
      }
    }

    public bool SendFrameCharacter
    {
      get
      {
        return _sendFrameCharacter;
      }
    
      set
      {
        if (_sendFrameCharacter != value)
        {
          _sendFrameCharacter = value;
          OnPropertyChanged("SendFrameCharacter");
        }
      }
    }

    public bool StartCharacterEnabled
    {
      get
      {
        return _startCharacterEnabled;
      }

      // A repeated value is ignored, so the defaults below are written only on a real change.
      set
      {
        if (_startCharacterEnabled != value)
        {

          _startCharacterEnabled = value;
          if (!_startCharacterEnabled)
          {
            StartCharacter = "0";
            // Needed because "0" is not empty, so the StartCharacter setter would otherwise have
            // filled the text from GetAsciiFromInt; it also clears it when StartCharacter already
            // was "0" and the setter did nothing.
            StartCharacterInChar = string.Empty;
            // With neither the start nor the first end character on, the send-frame option is
            // switched off and made uncheckable; FirstEndCharacterEnabled applies the same rule
            // from its side.
            if(!_firstEndCharacterEnabled)
            {
              SendFrameCharacterCheckable = false;
              SendFrameCharacter = false;
            }
          }
          else
          {
            // Enabling writes the default code 58, replacing whatever code was shown.
            SendFrameCharacterCheckable = true;
            StartCharacter = "58";
            StartCharacterInChar = SerialLineEntity.GetAsciiFromInt("58");
          }
          OnPropertyChanged("StartCharacterEnabled");
        }
      }
    }

    public bool FrameLengthReceivedAvailable
    {
      get
      {
        return _frameLengthReceivedAvailable;
      }
    
      set
      {
        if (_frameLengthReceivedAvailable != value)
        {
          // The old value is tested before the field changes: when availability is being turned
          // off, the first end character is forced on first, which writes its default code "10" if
          // it was off.
          if (_frameLengthReceivedAvailable)
          {
            FirstEndCharacterEnabled = true;
          }
          _frameLengthReceivedAvailable = value;
          // The receive timeout is turned off through its field, not its setter, so that setter's
          // own cascade does not run; its value and notification are reset here by hand.
          if (_frameReceivedTimeoutAvailable)
          {
            _frameReceivedTimeoutAvailable = false;
            FrameReceivedTimeout = "0";
            OnPropertyChanged("FrameReceivedTimeoutAvailable");
          }
          // Turning length availability on sets the received length to "1", which is inside the 1
          // to 255 range the indexer checks; turning it off writes "0", which is not checked while
          // unavailable.
          FrameLengthReceived = _frameLengthReceivedAvailable ? "1" : "0";
          // Example: turning length off leaves the first end character enabled but not checkable;
          // turning it on makes it checkable again.
          FirstEndCharacterCheckable = _frameLengthReceivedAvailable || _frameLengthReceivedAvailable;
          OnPropertyChanged("FrameLengthReceivedAvailable");

        }
      }
    }

    public bool FrameReceivedTimeoutAvailable
    {
      get
      {
        return _frameReceivedTimeoutAvailable;
      }
    
      set
      {
        if (_frameReceivedTimeoutAvailable != value)
        {
          // Same sequence as FrameLengthReceivedAvailable with the roles swapped: leaving timeout
          // mode forces the first end character on, and entering it clears length mode through its
          // field.
          if (_frameReceivedTimeoutAvailable)
          {
            FirstEndCharacterEnabled = true;
          }
          _frameReceivedTimeoutAvailable = value;
          if (_frameLengthReceivedAvailable)
          {
            _frameLengthReceivedAvailable = false;
            FrameLengthReceived = "0";
            OnPropertyChanged("FrameLengthReceivedAvailable");
          }
          // Entering timeout mode writes the default "10"; leaving it writes "0".
          FrameReceivedTimeout = _frameReceivedTimeoutAvailable ? "10" : "0";
          FirstEndCharacterCheckable = _frameLengthReceivedAvailable || _frameReceivedTimeoutAvailable;
          OnPropertyChanged("FrameReceivedTimeoutAvailable");

        }
      }
    }

    public bool FirstEndCharacterEnabled
    {
      get
      {
        return _firstEndCharacterEnabled;
      }

      set
      {
        if (_firstEndCharacterEnabled != value)
        {
          _firstEndCharacterEnabled = value;
          if (!_firstEndCharacterEnabled)
          {
            // Disabling the second end character first resets its code to "0" and clears its text
            // through its own setter.
            SecondEndCharacterEnabled = false;
            SecondEndCharacterCheckable = false;
            // The first end code and text are written to their fields directly, so no
            // FirstEndCharacter change notification is raised from this path.
            SecondEndCharacter = _firstEndCharacter = "0";
            SecondEndCharacterInChar = _firstEndCharacterInChar = string.Empty;
            if (!_startCharacterEnabled)
            {
              SendFrameCharacterCheckable = false;
              SendFrameCharacter = false;
            }
          }
          else
          {
            // Enabling makes the send-frame and second end options checkable again and writes the
            // default first end code "10".
            SendFrameCharacterCheckable = true;
            SecondEndCharacterCheckable = true;
            FirstEndCharacter = "10";
            FirstEndCharacterInChar = SerialLineEntity.GetAsciiFromInt("10");
          }
          OnPropertyChanged("FirstEndCharacterEnabled");
        }
      }
    }

    public bool FirstEndCharacterCheckable
    {
      get
      {
        return _firstEndCharacterCheckable;
      }
      set
      {
        if (value != _firstEndCharacterCheckable)
        {
          _firstEndCharacterCheckable = value;
          OnCleanPropertyChanged("FirstEndCharacterCheckable");
        }
      }
    }

    public bool SecondEndCharacterCheckable
    {
      get
      {
        return _secondEndCharacterCheckable;
      }
      set
      {
        if (value != _secondEndCharacterCheckable)
        {
          _secondEndCharacterCheckable = value;
          OnCleanPropertyChanged("SecondEndCharacterCheckable");
        }
      }
    }

    public bool SendFrameCharacterCheckable
    {
      get
      {
        return _sendFrameCharacterCheckable;
      }

      set
      {
        if (value != _sendFrameCharacterCheckable)
        {
          _sendFrameCharacterCheckable = value;
          OnCleanPropertyChanged("SendFrameCharacterCheckable");
        }
      }
    }

    public bool SecondEndCharacterEnabled
    {
      get
      {
        return _secondEndCharacterEnabled;
      }

      set
      {
        if (_secondEndCharacterEnabled != value)
        {
          _secondEndCharacterEnabled = value;
          // Off writes "0" with empty text; on writes the default code "10".
          if (!_secondEndCharacterEnabled)
          {
            SecondEndCharacter = "0";
            SecondEndCharacterInChar = string.Empty;
          }
          else
          {
            SecondEndCharacter = "10";
            SecondEndCharacterInChar = SerialLineEntity.GetAsciiFromInt("10");
          }
          OnPropertyChanged("SecondEndCharacterEnabled");
        }
      }
    }

    #endregion Properties

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="SerialLineProtocolAsciiViewModel"/> class.
    /// </summary>
    /// <param name="device">The Device.</param>
    /// <param name="source">The source of the serial line ViewModel.</param>
    /// <param name="currentManagementLevel">The current management level to determine available modem references.</param>
    public SerialLineProtocolAsciiViewModel(DeviceObject device, SerialLineEntity source, ManagementLevel currentManagementLevel) 
      : base(device, source, currentManagementLevel, false)
    {
      // Loads the entity values through the property setters, then marks the view model clean.
      CleanCurrentViewModel();
    }

    #endregion Constructor

    #region IDataErrorInfo Members

    /// <summary>
    /// Get a property by its name, and validate its input
    /// </summary>
    /// <param name="columnName">The name of the property to validate</param>
    /// <returns>Default value, string.empty if valid, else a specific message error.</returns>
    public override string this[string columnName]
    {
      get
      {
        // Base errors, such as a missing modem init command, are reported ahead of any ASCII
        // setting error.
        var errorMsg = base[columnName];
        if (!string.IsNullOrEmpty(errorMsg))
        {
          return errorMsg;
        }
        
        int val;
        switch (columnName)
        {
          // The response time is always checked, whatever the flags: it must parse to an integer
          // from 0 to 255, so an empty string fails.
          case "ResponseTime":
            if (string.IsNullOrEmpty(_responseTime) || !int.TryParse(_responseTime, out val) || val > 255 || val < 0)
            {
              return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 255);
            }

            break;

          case "FrameLengthReceived":
            // Only checked while the mode is on; when off the field holds "0", which would fail
            // the 1 minimum.
            if (_frameLengthReceivedAvailable)
            {
              if (string.IsNullOrEmpty(_frameLengthReceived) || !int.TryParse(_frameLengthReceived, out val) || val > 255 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 255);
            }
            
            break;

          case "FrameReceivedTimeout":
            if (_frameReceivedTimeoutAvailable)
            {
              if (string.IsNullOrEmpty(_frameReceivedTimeout) || !int.TryParse(_frameReceivedTimeout, out val) || val > 255 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 255);
            }
            
            break;

          case "StartCharacter":
            
            // Character codes are checked only when enabled, with a limit set by the data bits: 1
            // to 127 for seven bits, 1 to 255 for eight. Example: "200" passes with eight bits but
            // fails with seven; other data-bit values are not checked here.
            if (_startCharacterEnabled && SerialLineEntity.DataBits == DataBits.Seven)
            {
              if (string.IsNullOrEmpty(_startCharacter) || !int.TryParse(_startCharacter, out val) || val > 127 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 127);
            }

            if (_startCharacterEnabled && SerialLineEntity.DataBits == DataBits.Eight)
            {
              if (string.IsNullOrEmpty(_startCharacter) || !int.TryParse(_startCharacter, out val) || val > 255 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 255);
            }
            
            break;

          case "FirstEndCharacter":

            if (_firstEndCharacterEnabled && SerialLineEntity.DataBits == DataBits.Seven)
            {
              if (string.IsNullOrEmpty(_firstEndCharacter) || !int.TryParse(_firstEndCharacter, out val) || val > 127 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 127);
            }

            if (_firstEndCharacterEnabled && SerialLineEntity.DataBits == DataBits.Eight)
            {
              if (string.IsNullOrEmpty(_firstEndCharacter) || !int.TryParse(_firstEndCharacter, out val) || val > 255 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 255);
            }
            
            break;

          case "SecondEndCharacter":

            if (_secondEndCharacterEnabled && SerialLineEntity.DataBits == DataBits.Seven)
            {
              if (string.IsNullOrEmpty(_secondEndCharacter) || !int.TryParse(_secondEndCharacter, out val) || val > 127 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 127);
            }

            if (_secondEndCharacterEnabled && SerialLineEntity.DataBits == DataBits.Eight)
            {
              if (string.IsNullOrEmpty(_secondEndCharacter) || !int.TryParse(_secondEndCharacter, out val) || val > 255 || val < 1)
                return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 255);
            }
            
            break;

        }

        return string.Empty;
      }
    }

    /// <summary>
    ///  Gets all error messages in a string.
    /// </summary>
    public override string Error
    {
      get
      {
        // Concatenates every message, so an empty result means all fields passed; the base IsValid
        // tests exactly this.
        return base.Error + this["ResponseTime"] + this["FrameReceivedTimeout"] + 
          this["FrameLengthReceived"] + this["StartCharacter"] + this["SecondEndCharacter"] + this["FirstEndCharacter"];
      }
    }
    #endregion IDataErrorInfo Members

    #region IDirtyViewModel Members

    /// <summary>
    /// Performs any necessary save logic for the current view model.
    /// </summary>
    public override void SaveCurrentViewModel()
    {
      // save is not valid, just exit
      if (!IsValid)
      {
        // An invalid state writes nothing back to the entity.
        return;
      }
      // The base call stores the modem reference and init command and marks the view model clean
      // before the ASCII values are written.
      base.SaveCurrentViewModel();
      int num;

      // A value that does not parse leaves the entity's stored number unchanged; disabled
      // characters hold "0" and are saved as 0.
      if (int.TryParse(ResponseTime, out num))
      {
        SerialLineEntity.ResponseTime = num;
      }

      if (int.TryParse(FrameLengthReceived, out num))
      {
        SerialLineEntity.AsciiEntity.FrameLengthReceived = num;
      }

      if (int.TryParse(FrameReceivedTimeout, out num))
      {
        SerialLineEntity.AsciiEntity.FrameReceivedTimeout = num;
      }

      if (int.TryParse(StartCharacter, out num))
      {
        SerialLineEntity.AsciiEntity.StartCharacter = num;
      }

      if (int.TryParse(FirstEndCharacter, out num))
      {
        SerialLineEntity.AsciiEntity.FirstEndCharacter = num;
      }

      if (int.TryParse(SecondEndCharacter, out num))
      {
        SerialLineEntity.AsciiEntity.SecondEndCharacter = num;
      }

      // The flags are copied as they stand, including ones the setter cascades have changed.
      SerialLineEntity.AsciiEntity.SendFrameCharacter = SendFrameCharacter;
      SerialLineEntity.AsciiEntity.FrameLengthReceivedAvailable = FrameLengthReceivedAvailable;
      SerialLineEntity.AsciiEntity.FrameReceivedTimeoutAvailable = FrameReceivedTimeoutAvailable;
      SerialLineEntity.AsciiEntity.StartCharacterEnabled = StartCharacterEnabled;
      SerialLineEntity.AsciiEntity.FirstEndCharacterEnabled = FirstEndCharacterEnabled;
      SerialLineEntity.AsciiEntity.SecondEndCharacterEnabled = SecondEndCharacterEnabled;
      SerialLineEntity.ModemReference = ModemReference;
      SerialLineEntity.InitCommand = InitCommand;
      
      SetClean();
    }

    /// <summary>
    /// Rolls back (if needed) to clean values in the current view model.
    /// </summary>
    public override void CleanCurrentViewModel()
    {
      // The base call sets ModemReference, whose setter replaces InitCommand with PlcHelper's
      // default, and then restores the stored command; the two lines after the flags repeat that
      // same order.
      base.CleanCurrentViewModel();
      // The flags are loaded before the values because their setters write defaults such as "1",
      // "10" and "58"; the stored numbers loaded afterwards replace them. Length availability
      // comes first, so if the entity had both modes on, setting the timeout would switch length
      // off.
      FrameLengthReceivedAvailable = SerialLineEntity.AsciiEntity.FrameLengthReceivedAvailable;
      FrameReceivedTimeoutAvailable = SerialLineEntity.AsciiEntity.FrameReceivedTimeoutAvailable;
      StartCharacterEnabled = SerialLineEntity.AsciiEntity.StartCharacterEnabled;
      FirstEndCharacterEnabled = SerialLineEntity.AsciiEntity.FirstEndCharacterEnabled;
      SecondEndCharacterEnabled = SerialLineEntity.AsciiEntity.SecondEndCharacterEnabled;
      ModemReference = SerialLineEntity.ModemReference;
      InitCommand = SerialLineEntity.InitCommand;
      
      ResponseTime = SerialLineEntity.ResponseTime.ToString(CultureInfo.InvariantCulture);
      FrameLengthReceived = SerialLineEntity.AsciiEntity.FrameLengthReceived.ToString(CultureInfo.InvariantCulture);
      FrameReceivedTimeout = SerialLineEntity.AsciiEntity.FrameReceivedTimeout.ToString(CultureInfo.InvariantCulture);
      StartCharacter = SerialLineEntity.AsciiEntity.StartCharacter.ToString(CultureInfo.InvariantCulture);
      FirstEndCharacter = SerialLineEntity.AsciiEntity.FirstEndCharacter.ToString(CultureInfo.InvariantCulture);
      SecondEndCharacter = SerialLineEntity.AsciiEntity.SecondEndCharacter.ToString(CultureInfo.InvariantCulture);
      // Loaded last because the enable setters above may have cleared it.
      SendFrameCharacter = SerialLineEntity.AsciiEntity.SendFrameCharacter;

      // The setters above raised change notifications, so the loaded state is marked clean again.
      SetClean();
    }

    #endregion IDirtyViewModel Members
  }
}
