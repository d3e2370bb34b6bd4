/*
 * Edits the application-wide display settings (date and time format, setup password and
 * protection, F1/F2 keys, home page and multilingual flag) and writes them into a KP_Application.
 * The constructor registers each setting as an abstract property, hides the position and size
 * properties, and adds a hidden open-page event. LoadFromModel copies a model in while _isLoading
 * is set and ends with SaveToModel, which SetModel also calls. A value change reported to
 * OnPropertyChanged re-runs SaveToModel unless loading, so the model follows the editor. The home
 * page property is static, so all instances share the one most recently constructed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
  public class DisplayGeneralParameterViewModel: DisplayGraphicsBaseWithEventsViewModel
  {
    #region Properties
    /// <summary>
    /// Static, so it is shared by all instances: each constructor replaces it and Dispose sets it
    /// to null, after which OperatingApplicationHomePage reads as empty and ignores writes.
    /// </summary>
    private static ComboBoxProperty _homePageProperty;
    private string _f1Key, _f2Key;
    private ComboBoxProperty _dateFormat;
    private ComboBoxProperty _timeFormat;
    private IntProperty _password;
    private BoolProperty _isSetupAppProtected; 
    public static string OperatingApplicationHomePage
    {
      get
      {
        if (_homePageProperty == null || _homePageProperty.Value == null) { return String.Empty; }
        return _homePageProperty.Value.ToString();
      }
      set
      {
        if (_homePageProperty == null) { return; }
        // The value is cast to string, so it is expected to hold a page name or null; an equal
        // value is not reassigned.
        if ((string)(_homePageProperty.Value) == value) { return; }
        _homePageProperty.Value = value;
      }
    }
    public string F1Key
    {
      get { return _f1Key; }
      set
      {
        // Only a real change writes through; SaveToModel itself does nothing while loading or
        // before a model is set.
        if (_f1Key != value)
        {
          _f1Key = value;
          SaveToModel();
        }
      }
    }
    public string F2Key
    {
      get { return _f2Key; }
      set
      {
        if (_f2Key != value)
        {
          _f2Key = value;
          SaveToModel();
        }
      }
    }
    #endregion
    public int Password
    {
      get { return _password.Value; }
      set { _password.Value = value; }
    }
    public DateFormat DateFormat
    {
      get { return (DateFormat)_dateFormat.Value; }
      set { _dateFormat.Value = value; }
    }
    /// <summary>
    /// Setting this does not save; SaveToModel recomputes it from the home page name when that name
    /// is found among the model's pages, and otherwise keeps the last value.
    /// </summary>
    public byte HomePageIndex { get; set; }
    public TimeFormat TimeFormat
    {
      get { return (TimeFormat)_timeFormat.Value; }
      set { _timeFormat.Value = value; }
    }
    public bool IsSetupAppProtected
    {
      get { return _isSetupAppProtected.Value; }
      set { _isSetupAppProtected.Value = value; }
    }
    private bool _isLoading;
    private KP_Application _kpApplication;
    private bool _isMultilingualSupportEnabled;
    public bool MultilingualSupportEnabled
    {
      get { return _isMultilingualSupportEnabled; }
      set
      {
        _isMultilingualSupportEnabled = value;
        // Publishes on every set, including while loading and when the value is unchanged, so
        // subscribers hear the state each time LoadFromModel runs.
        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<MultilingualSupportEnabledChanged>().Publish(
          new MultilingualSupportEnabledChangedEventArgs(_isMultilingualSupportEnabled));
      }
    }

    public DisplayGeneralParameterViewModel()
    {
      // Kept true while the properties are built so their initial values do not reach SaveToModel.
      _isLoading = true;
      _dateFormat = new ComboBoxProperty("DateFormat", DateFormat.DMY);
      // The None member is removed from the choices, so only a real format can be picked.
      _dateFormat.RemoveAvailableItem(DateFormat.NoneDateFormat);
      AddAbstractProperty(_dateFormat);
      _timeFormat = new ComboBoxProperty("TimeFormat", TimeFormat.H24);
      _timeFormat.RemoveAvailableItem(TimeFormat.NoneTimeFormat);
      AddAbstractProperty(_timeFormat);
      // Default password is 1234; SaveToModel narrows it to UInt16 when writing the model.
      _password = new IntProperty("Password", 1234);
      AddAbstractProperty(_password);
      _isSetupAppProtected = new BoolProperty("IsSetupAppProtected", true);
      AddAbstractProperty(_isSetupAppProtected);
      _homePageProperty = new ComboBoxProperty("OperatingAppHomePage");
      AddAbstractProperty(_homePageProperty);
      // These settings have no position or size on screen, so the inherited geometry properties
      // are hidden.
      _top.IsVisible = false;
      _left.IsVisible = false;
      _height.IsVisible = false;
      _width.IsVisible = false;
      // The add-selector offers only the stop-key event types besides None.
      CreateEventSelector(new List<EventType> {EventType.None, EventType.StopKey, EventType.StopKeyAndReleaseHardware});
      _addEventSelector.PropertyChanged += _addEventSelector_PropertyChanged;
      _isLoading = false;
      // Runs after _isLoading is reset; it adds a hidden OpenPage event to _events, which
      // SaveToModel then writes out as an action.
      CreateDefaultEvents();
    }

    protected void _addEventSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "Event") { return; }
      EventSelectorProperty addedEvent = sender as EventSelectorProperty;
      if (addedEvent == null) { return; }
      if (addedEvent.Event != EventType.StopKey && addedEvent.Event != EventType.StopKeyAndReleaseHardware) { return; }
      // Reacts only to the add-selector choosing a stop-key type. When more than three entries in
      // _events carry that type (e.g. a count of 4, not 3), the sender is removed from both
      // _events and the items.
      if (_events.Where((evt) => { return evt.Event == addedEvent.Event; }).Count() > 3)
      {
        _events.Remove(addedEvent);
        RemoveItem(addedEvent);
      }
      else { _addEventSelector.PropertyChanged += _addEventSelector_PropertyChanged; }
    }

    public void SetPagesList(IEnumerable<DisplayPage> pages)
    {
      //List of homepage name
      ObservableCollection<Tuple<object, object>> tmpList = new ObservableCollection<Tuple<object, object>>();
      // Duplicates are dropped by DisplayPage equality; a null list leaves the existing home page
      // choices unchanged.
      List<DisplayPage> finalPageList = pages == null ? null : pages.Distinct().ToList();
      if (pages != null)
      {
        foreach (DisplayPage displayPage in finalPageList)
        {
          // Item1 is the displayed text and Item2 the stored value, so the home page property
          // holds the page name.
          tmpList.Add(new Tuple<object, object>(displayPage.LocalizedPageNameForPageList, displayPage.PageName));
        }
        if (_homePageProperty != null)
        {
          _homePageProperty.AvailableItems = tmpList;
        }
      }
    }

    public void SetModel(KP_Application kpApplication)
    {
      // The current editor values are pushed into the newly adopted model right away, so they
      // override what it held.
      _kpApplication = kpApplication;
      SaveToModel();
    }
    public void SaveToModel()
    {
      if (_isLoading) { return; }
      if (_kpApplication == null) { return; }
      // Compared before overwriting so ForceDirtyIfNeeded is called only when one of these six
      // fields differs; the home page, multilingual flag, actions and language are rewritten
      // without forcing it.
      bool forceDirty = (_kpApplication.DateFormat != DateFormat ||
                          _kpApplication.TimeFormat != TimeFormat ||
                          _kpApplication.Password != (UInt16)Password ||
                          _kpApplication.IsSetupAppProtected != IsSetupAppProtected ||
                          _kpApplication.F1Key != F1Key ||
      _kpApplication.F2Key != F2Key);
      _kpApplication.DateFormat = DateFormat;
      _kpApplication.TimeFormat = TimeFormat;
      _kpApplication.Password = (UInt16)Password;
      _kpApplication.IsSetupAppProtected = IsSetupAppProtected;
      _kpApplication.F1Key = F1Key;
      _kpApplication.F2Key = F2Key;
      // Finds the home page by name; e.g. pages A, B, C with home page B gives index 1. An
      // unmatched name gives -1 and keeps the previous index.
      int homePageIndex = _kpApplication.Pages.ToList().FindIndex(page => page.Name == OperatingApplicationHomePage);
      if (homePageIndex >= 0) { HomePageIndex = (byte)homePageIndex; }
      _kpApplication.HomePageIndex = HomePageIndex;
      _kpApplication.MultilingualSupport = Convert.ToByte(MultilingualSupportEnabled);
      // Actions are rebuilt from _events, including the hidden OpenPage event; selectors that
      // return null are skipped.
      _kpApplication.Actions.Clear();
      foreach (EventSelectorProperty actionProperty in _events)
      {
        KP_Action kpAction = actionProperty.SaveToModel();
        if (kpAction != null)
        {
          _kpApplication.Actions.Add(kpAction);
        }
      }
      // The stored language follows the current application culture's two-letter code.
      _kpApplication.Language = SoMachineBasicContext.Instance.ApplicationContext.ApplicationCulture.TwoLetterISOLanguageName;
      if(forceDirty)
        _kpApplication.ForceDirtyIfNeeded();
    }

    public void LoadFromModel(KP_Application kpApplication)
    {
      _isLoading = true;
      // The event list is reset and the default OpenPage event re-added before copying, while
      // _isLoading blocks saves from the setters below.
      CleanListEvent();
      CreateDefaultEvents();
      Password = kpApplication.Password;
      IsSetupAppProtected = kpApplication.IsSetupAppProtected;
      DateFormat = kpApplication.DateFormat;
      TimeFormat = kpApplication.TimeFormat;
      F1Key = kpApplication.F1Key;
      F2Key = kpApplication.F2Key;
      HomePageIndex = kpApplication.HomePageIndex;
      // The home page name is set only when the stored index lies within Pages; otherwise the
      // property keeps its earlier value.
      if (HomePageIndex < kpApplication.Pages.Count) { OperatingApplicationHomePage = kpApplication.Pages[HomePageIndex].Name; }
      MultilingualSupportEnabled = Convert.ToBoolean(kpApplication.MultilingualSupport);
      foreach (KP_Action kpAction in kpApplication.Actions)
      {
        EventSelectorProperty eventProperty = new EventSelectorProperty(kpAction, true);
        // Only actions other than OpenPage and OpenPopup become selectors; positions continue
        // after existing events, so with the default event present the first loaded action gets
        // position 2.
        if (EventType.OpenPage != eventProperty.Event && EventType.OpenPopup != eventProperty.Event)
        {
          eventProperty.SetValidatorOwner(Page, this);
          eventProperty.AvailableItems = _addEventSelector.AvailableItems;
          eventProperty.PropertyChanged += EventChanged;
          eventProperty.EventPosition = _events.Count + 1;
          _events.Add(eventProperty);
          eventProperty.SetCleanValidatorOwner(null, this);
          AddAbstractProperty(eventProperty);
        }
      }
      _isLoading = false;
      // One final save writes derived values back, such as the recomputed home page index and the
      // current language.
      SaveToModel();
    }

    protected void CreateFreeEventSelector()
    {
      // Replaces the add-selector with one offering up and down keys and wires the same stop-key
      // handler to it.
      List<EventType> eventsTypeSelectable = new List<EventType> {EventType.None};
      eventsTypeSelectable.Add(EventType.UpKey);
      eventsTypeSelectable.Add(EventType.DownKey);
      Items.Remove(_addEventSelector);
      CreateEventSelector(eventsTypeSelectable);
      _addEventSelector.IsVisible = true;
      _addEventSelector.SetCleanValidatorOwner(null, null);
      _addEventSelector.PropertyChanged += _addEventSelector_PropertyChanged;
    }
    
    private void CreateDefaultEvents()
    {
      EventSelectorProperty eventSelector = new EventSelectorProperty(new List<EventType>{EventType.OpenPage}) { IsVisible = false,Event = EventType.OpenPage };
      eventSelector.ActionSelector.TypeAction = ActionType.Open;
      var action = eventSelector.ActionSelector.Action as NavigationViewModel;
      action.SetValidatorOwner (Page, this);
      if (action != null)
      {
        action.HistoryType = NavigationHistoryType.FilterHistory;
        _events.Add(eventSelector);
      }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      // Only value changes trigger a save; a date or time format change also pushes both formats
      // to DateSystemViewModel.
      if (AbstractProperty.ValuePropertyName == e.PropertyName)
      {
        if (_isLoading)
          return;
        SaveToModel();
      }
      if ("DateFormat" == e.PropertyName || "TimeFormat" == e.PropertyName) { DateSystemViewModel.SetDateTimeFormat(DateFormat, TimeFormat); }
      base.OnPropertyChanged(e);
    }

    public override void SaveToModel(KP_Page page, ScreenSummary screen)
    {
      // These settings are written into KP_Application by SaveToModel() instead of into a page, so
      // the page overload throws NotSupportedException.
      throw new NotSupportedException();
    }

    public override void Dispose()
    {
      // Unhooks the add-selector handler and releases the shared home page property, so
      // OperatingApplicationHomePage returns empty until another instance is constructed.
      _addEventSelector.PropertyChanged -= _addEventSelector_PropertyChanged;
      RemoveItem(_homePageProperty);
      if (_homePageProperty != null)
      {
        _homePageProperty.Dispose();
        _homePageProperty = null;
      }
      base.Dispose();
    }
  }
}
