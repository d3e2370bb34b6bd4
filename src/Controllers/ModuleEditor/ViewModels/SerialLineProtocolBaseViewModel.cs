using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
  /// <summary>
  /// Shared editor state for the modem part of a serial line; protocol editors derive from it and
  /// extend validation, save and restore.
  /// </summary>
  public class SerialLineProtocolBaseViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, IReleaseEvent
  {
    #region Fields

    /// <summary>
    /// Instanciate SerialLineEntity for the Serial Line ViewModel
    /// </summary>
    public readonly SerialLineEntity SerialLineEntity;

    protected readonly DeviceObject Device;

    private readonly ObservableCollection<string> _modemList;

    private string _modemReference;
    private string _initCommand;
    private bool _isModemAvailable;

    #endregion Fields

    #region Properties

    protected int MinTimeBetweenFrames;

    /// <summary>
    /// List of modem types
    /// </summary>
    public ObservableCollection<string> ModemList
    {
      get
      {
        return _modemList;
      }
    }

    public bool IsModemAvailable
    {
      get
      {
        return _isModemAvailable;
      }
    
      set
      {
        if (value != _isModemAvailable)
        {
          _isModemAvailable = value;
          // Availability only drives the view, so it is raised as a clean change and never marks
          // the model dirty.
          OnCleanPropertyChanged("IsModemAvailable");
          OnCleanPropertyChanged("CanEditInitCommand");
          OnCleanPropertyChanged("InitCommand");
        }
      }
    }

    /// <summary>
    /// Gets or sets the modem type from Serial Line
    /// </summary>
    public string ModemReference
    {
      get
      {
        return _modemReference;
      }

      set
      {
        if (_modemReference != value)
        {
          _modemReference = value;
          // Picking a modem always overwrites any typed init command with that modem's default
          // one, so restoring must set ModemReference before InitCommand.
          InitCommand = PlcHelper.GetModemInitCommand(_modemReference);
          OnPropertyChanged("ModemReference");
          // CanEditInitCommand depends on the modem reference, so the view has to be told it
          // changed too.
          OnPropertyChanged("CanEditInitCommand");
        }
      }
    }

    /// <summary>
    /// Gets or sets the InitCommand
    /// </summary>
    public string InitCommand
    {
      get
      {
        return _initCommand;
      }

      set
      {
        if (_initCommand != value)
        {
          _initCommand = value;
          OnPropertyChanged("InitCommand");
        }
      }
    }

    /// <summary>
    /// Gets if modem init command (AT command) is editable.
    /// </summary>
    public bool CanEditInitCommand
    {
      get
      {
        // Editing is refused when no modem is chosen and for the "No Modem" and "TMH2GDB"
        // references, compared without regard to case.
        return IsModemAvailable && !string.IsNullOrEmpty(_modemReference) && !_modemReference.Equals("No Modem", StringComparison.OrdinalIgnoreCase) && !_modemReference.Equals("TMH2GDB", StringComparison.OrdinalIgnoreCase);
      }
    }

    #endregion Properties

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="SerialLineProtocolBaseViewModel"/> class.
    /// </summary>
    /// <param name="device">The Device.</param>
    /// <param name="source">The source of the serial line ViewModel.</param>
    /// <param name="currentManagementLevel">The current management level to determine available modem references.</param>
    public SerialLineProtocolBaseViewModel(DeviceObject device, SerialLineEntity source, ManagementLevel currentManagementLevel, bool display)
    {
      SerialLineEntity = source;
      Device = device;
      _modemList = new ObservableCollection<string>();
      UpdateModemList(currentManagementLevel, display);
      // The minimum gap between frames is fixed from the baud rate at construction; it does not
      // follow later baud changes.
      MinTimeBetweenFrames = source.GetMinTimeBetweenFrames(source.Baud);
    }

    #endregion Constructor

    #region Protected Methods

    /// <summary>
    /// Any text other than "Slave" or "Master" keeps the previous value rather than failing.
    /// </summary>
    protected Addressing AddressingValueConverter(string addressing, Addressing oldValue)
    {
      switch (addressing)
      {
        case "Slave":
          return Addressing.Slave;
        case "Master":
          return Addressing.Master;
        default:
          return oldValue;
      }
    }

    /// <summary>
    /// Only read-only access blocks editing; every other access level is treated as editable.
    /// </summary>
    protected static bool IsValueEditable(Access access)
    {
    
      return access != Access.Read;
    }
    #endregion Protected Methods

    #region Private methods

    private void UpdateModemList(ManagementLevel currentManagementLevel, bool display)
    {
      _modemList.Clear();

      // The modem choices depend on the management level and the device reference, and the list is
      // rebuilt in place so bound views keep the same collection.
      _modemList.AddRange(PlcHelper.GetModemReferences(currentManagementLevel, Device.Reference, display));
    }

    #endregion Private methods

    #region IDataErrorInfo Members

    /// <summary>
    /// Get a property by its name, and validate its input
    /// </summary>
    /// <param name="columnName">The name of the property to validate</param>
    /// <returns>Default value, string.empty if valid, else a specific message error.</returns>
    public virtual string this[string columnName]
    {
      get
      {
        // An empty init command is only an error while it can be edited; a fixed or absent modem
        // never blocks saving.
        if (columnName == "InitCommand" && CanEditInitCommand && string.IsNullOrEmpty(InitCommand))
        {
          return Resources.LocalizationResources.AtInitCommandErrorMsg;
        }

        return string.Empty;
      }
    }

    /// <summary>
    ///  Gets all error messages in a string.
    /// </summary>
    public virtual string Error
    {
      get
      {
        // Derived classes append their own messages to this one; an empty result means valid.
        return this["InitCommand"];
      }
    }
    #endregion IDataErrorInfo Members

    #region IDirtyViewModel Members

    /// <summary>
    /// If any of the viewmodel properties are dirty.
    /// </summary>
    public virtual bool DeepDirty
    {
      get
      {
        return base.Dirty;
      }
    }

    /// <summary>
    /// Performs any necessary save logic for the current view model.
    /// </summary>
    public virtual void SaveCurrentViewModel()
    {
      // save is not valid, just exit
      if (!IsValid)
      {
        // Invalid input leaves the stored settings and the dirty flag untouched.
        return;
      }

      SerialLineEntity.ModemReference = ModemReference;
      SerialLineEntity.InitCommand = InitCommand;
      SetClean();
    }

    /// <summary>
    /// Rolls back (if needed) to clean values in the current view model.
    /// </summary>
    public virtual void CleanCurrentViewModel()
    {
      ModemReference = SerialLineEntity.ModemReference;
      InitCommand = SerialLineEntity.InitCommand;
      // Marks the model clean after the setters above, which raise dirtying changes.
      SetClean();
    }

    /// <summary>
    /// If any of the viewmodel properties are invalid.
    /// </summary>
    public virtual bool IsValid
    {
      get
      {
        return string.IsNullOrEmpty(Error);
      }
    }

    #endregion IDirtyViewModel Members
    #region Inherited method
    public virtual void UnsubscribeEvent()
    { }

    #endregion Inherited method
  }
}
