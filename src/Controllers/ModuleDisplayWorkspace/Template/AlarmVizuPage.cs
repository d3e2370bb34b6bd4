/*
 * Models an editable alarm-visualization page: a scroll panel of 40 pre-built text slots, and a
 * list of alarm items. Each alarm item is bound by its index to one slot. Alarms come in through
 * LoadAlarmList from stored models or through AddAlarmItem from editor input. Each AlarmItem keeps
 * its bit variable and message in step with its own AlarmViewModel and shows both in its slot as
 * "bit:message". Deleting an item raises its Delete event; the page then removes it, shifts later
 * items down one slot and renumbers positions. GetAlarmModel and SaveElementsToModel write the
 * state back, and items follow user-label events published through the Prism event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using Zone = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Zone;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    ///     Alarm Visu page
    ///     - Loaded from "AlarmHistory" set-up App page
    /// </summary>
    public class AlarmVizuPage : EmptyTemplate, IGridTemplate
    {
        /// <summary>
        ///     Page name.
        /// </summary>
        public const string SetupAppPageName = "D#AlmV";

        /// <summary>
        /// Scroll panel geometry and layout used by the constructor: a vertical list showing 5 rows
        /// inside a 238 by 115 area placed at left 1, top 25.
        /// </summary>
        private const Orientation DefaultOrientation =Orientation.Vertical;

        private const int DefaultTop = 25;

        private const int DefaultHeight = 115;

        private const int DefaultLeft = 1;

        private const int DefaultWidth = 238;

        private const int DefaultNbDisplayedElements = 5;

        private const bool DefaultHasKey = false;

        /// <summary>
        /// Each row holds a single text element, which matches the composition every
        /// AlarmPanelObject passes to its base constructor.
        /// </summary>
        private const ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.OneTextOrImage;

        /// <summary>
        /// Raised by the page after AddAlarmItem and after a deletion. Handlers take no arguments,
        /// so they must re-read AlarmItems to see what changed.
        /// </summary>
        public event AlarmEventHandler AlarmChanged;

        /// <summary>
        /// Raised from SaveElementsToModel with the alarm zone after its memory space has been set
        /// to data memory.
        /// </summary>
        public event AlarmZoneChangedHandler AlarmZoneChangedEvent;

        /// <summary>
        /// Holds the 40 AlarmPanelObject slots created in the constructor. The item at index i of
        /// _alarmItems is shown in the slot at index i.
        /// </summary>
        private readonly ScrollPanelViewModel _scrollPanel;

        /// <summary>
        /// Kept in slot order. AddItem appends and numbers positions from 1; DeleteObjectClick
        /// renumbers after a removal.
        /// </summary>
        private ObservableCollection<AlarmItem> _alarmItems;


        /// <summary>
        /// Builds the fixed layout and its navigation events. IsLoading reports true only while
        /// this constructor runs.
        /// </summary>
        public AlarmVizuPage()
            : base(TemplateType.AlarmsVisualization)
        {
            _pageLoading = true;
            _alarmItems = new ObservableCollection<AlarmItem>();

            PageName = SetupAppPageName;

            // Owner has to be SetupAppliction (move from Items to SetupApp)
            ApplicationOwner = ApplicationOwnerType.SetupApplication;

            IsReadOnly = false;

            _header.IsSelectableInEditor = false;
            _header.IsLabel = true;
            _header.Title = Library.AlarmVisuTitle;

            Footer.LabelR1 = Library.AlarmHistoryButton;
            Footer.LabelR4 = Library.Back;

            _name.IsVisible = false;

            // Help text visibility
            if (DisplayHelper.CurrentFunctionalLevel.SupportsDisplayStep3())
            {
                _helpText.IsVisible = true;
                AddAbstractProperty(_helpText);
            }
            else
            {
                _helpText.IsVisible = false;
            }

            _isPasswordProtected.IsVisible = false;
            _header.TitleProperty.IsVisible = false;

            // The panel is not selectable in the editor, so users edit alarms through the item
            // list rather than by clicking rows.
            _scrollPanel = new ScrollPanelViewModel
                                {
                                    Orientation = DefaultOrientation,
                                    Top = DefaultTop,
                                    Height = DefaultHeight,
                                    NbDisplayedElements = DefaultNbDisplayedElements,
                                    Left = DefaultLeft,
                                    Width = DefaultWidth,
                                    Composition = DefaultComposition,
                                    HasKey = DefaultHasKey,
                                    FirstColumnAlignment = AlignmentType.Left,
                                    IsSelectableInEditor = false
                                };
            // Every slot is created up front with a back-reference to this page. Alarm items later
            // borrow these slots by index instead of creating panel objects, and SpecificPageValid
            // checks the panel against the same count of 40.
            for (int i = 0; i < 40; i++)
            {
                _scrollPanel.AddScrollPanelObject(new AlarmPanelObject { Page = this });
            }

            AddElement(_scrollPanel);

            // When the page closes, the display navigates to the alarm history page and replaces
            // the current history entry.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.IsClosed })
                            {
                                Event = EventType.IsClosed,
                                Action = new NavigationViewModel(
                                          AlarmHistoryPage.SetupAppPageName,
                                          NavigationHistoryType.Replace)
                            });
            // Function key 6 navigates with a cleared history.
            _events.Add(new EventSelectorProperty(
                            new KP_Action
                            {
                                Event = EventType.KFT_Func6,
                                DoAction = new KP_Navigation { History = NavigationHistoryType.Clear }
                            },
                            true));
            CreateFreeEventSelector(false, true, true, false);

            _pageLoading = false;
        }



        /// <summary>
        /// True only during construction; either side can also set it through this property.
        /// </summary>
        public bool IsLoading
        {
            get { return _pageLoading; }
            set { _pageLoading = value; }
        }
        /// <summary>
        /// Assigning a new collection bypasses AddItem, so items in it get no Delete handler and
        /// keep whatever ObjectPosition they already had.
        /// </summary>
        public ObservableCollection<AlarmItem> AlarmItems
        {
            get { return _alarmItems; }
            set { _alarmItems = value; }
        }

        /// <summary>
        /// Ignores the given page and always returns a fresh page with the default layout and no
        /// alarms.
        /// </summary>
        public static AlarmVizuPage LoadFromPage(DisplayPage page)
        {
            return new AlarmVizuPage();
        }




        /// <summary>
        /// Binds each stored alarm that converts to a view model to the next free slot. The slot
        /// index advances only for alarms that convert, so a skipped model leaves no gap. Example:
        /// models A, B, C where B converts to null put A in slot 0 and C in slot 1. AlarmChanged is
        /// not raised here.
        /// </summary>
        public void LoadAlarmList(ObservableCollection<KP_Alarm> alarmList)
        {
            int i = 0;
            foreach (KP_Alarm model in alarmList)
            {
                var alarm = AlarmViewModel.LoadFromModel(model);
                if (alarm != null)
                {
                    var associatedPanelObject = ((AlarmPanelObject)_scrollPanel.ScrollPanelObject(i++));
                    var alarmItem = new AlarmItem(associatedPanelObject, alarm);
                    AddItem(alarmItem);
                }
            }
        }



        /// <summary>
        /// Binds a new editor-created alarm to the slot just past the last item; with 3 items it
        /// uses slot 3. If that slot is not an AlarmPanelObject, nothing is added and no event
        /// fires. The variable is set before the text, and AlarmChanged fires once after the item
        /// is in the list.
        /// </summary>
        public void AddAlarmItem(string variableValue, string textAlarmOn, bool isLabel)
        {
            ScrollPanelObjectViewModel emptyPanelObject = _scrollPanel.ScrollPanelObject(_alarmItems.Count);
            if (emptyPanelObject is AlarmPanelObject)
            {
                var alarmItem = new AlarmItem((AlarmPanelObject)(emptyPanelObject), isLabel)
                    {VariableMonitored = variableValue, TextOnText = textAlarmOn};
                AddItem(alarmItem);
                alarmItem_AlarmChanged();
            }
        }

        /// <summary>
        /// Items that are null or have no view model are skipped, as are models that SaveToModel
        /// returns as null. The remaining models keep slot order, and IsLabel tells SaveToModel
        /// whether the message is a user label.
        /// </summary>
        public List<KP_Alarm> GetAlarmModel()
        {
            var listModel = new List<KP_Alarm>();
            foreach (AlarmItem alarmItem in _alarmItems.Where(alm => alm != null && null != alm.ViewModel))
            {
                KP_Alarm model = alarmItem.ViewModel.SaveToModel(alarmItem.IsLabel);
                if (model != null)
                {
                    listModel.Add(model);
                }
            }
            return listModel;
        }

        /// <summary>
        /// Removes only Timer1 and Timer2 events. The loop walks backwards so RemoveAt does not
        /// shift an entry that has not been checked yet.
        /// </summary>
        public void RemoveCustomEvent()
        {
            for (int i = _events.Count - 1; i >= 0; i--)
            {
                if (_events[i].Event == EventType.Timer1 || _events[i].Event == EventType.Timer2)
                {
                    _events.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Copies only the Timer1 and Timer2 actions of the page model into the event list. Each
        /// one is wired to EventChanged and shares the add-selector's available items. Entries are
        /// appended without checking for timers already present, so calling this twice for one page
        /// lists each timer twice; RemoveCustomEvent clears them again.
        /// </summary>
        public void AddCustomEvent(KP_Page kpPage)
        {
            foreach (KP_Action kpAction in kpPage.Actions)
            {
                var action = new EventSelectorProperty(kpAction, true);
                if (kpAction.Event == EventType.Timer1 || kpAction.Event == EventType.Timer2)
                {
                    action.SetValidatorOwner(Page, this);
                    action.AvailableItems = _addEventSelector.AvailableItems;
                    action.PropertyChanged += EventChanged;
                    // Positions are 1-based: with 3 events present, the new one gets position 4
                    // and becomes the fourth entry.
                    action.EventPosition = _events.Count + 1;
                    _events.Add(action);
                    action.SetCleanValidatorOwner(null, this);
                    AddAbstractProperty(action);
                }
            }
        }



        /// <summary>
        /// The Delete handler is attached before the item joins the list. The position is read
        /// after the add, so the first item gets 1.
        /// </summary>
        private void AddItem(AlarmItem alarmItem)
        {
            initEventsHandlerForItem(alarmItem);
            _alarmItems.Add(alarmItem);
            alarmItem.ObjectPosition = _alarmItems.Count();
        }

        private void initEventsHandlerForItem(AlarmItem newItem)
        {
            newItem.Delete += DeleteObjectClick;
        }



        /// <summary>
        /// Copies the delegate to a local before the null check so that a handler removed in
        /// between cannot cause a null call.
        /// </summary>
        private void alarmItem_AlarmChanged()
        {
            var alarmItem_AlarmChangedLoc = AlarmChanged;

            if (alarmItem_AlarmChangedLoc != null)
            {
                Console.WriteLine("AlarmVizuPage.alarmItem_AlarmChanged()");
                alarmItem_AlarmChangedLoc();
            }
        }

        /// <summary>
        /// Handles an item's Delete event. Items other than AlarmItem are ignored. The handler is
        /// detached first so the item cannot trigger another removal.
        /// </summary>
        private void DeleteObjectClick(object sender, EventArgs e)
        {
            var alarmItem = sender as AlarmItem;
            if (alarmItem == null)
            {
                return;
            }

            alarmItem.Delete -= DeleteObjectClick;
            _alarmItems.Remove(alarmItem);
            int currentIndex = 0;

            // renumber all items
            foreach (AlarmItem item in _alarmItems)
            {
                var tmpObject = ((AlarmPanelObject)_scrollPanel.ScrollPanelObject(currentIndex));
                if (tmpObject != item.AssociatedPanelObject)
                {
                    item.AssociatedPanelObject.AlarmBit = "";
                    item.AssociatedPanelObject.AlarmMessage = "";
                    item.AssociatedPanelObject = tmpObject;
                }

                item.ObjectPosition = ++currentIndex;
            }

            // Unlinking before Dispose keeps the item from disposing its slot, which stays in the
            // scroll panel for reuse. With the link null, the bit and text updates fired by the
            // setter are not shown in any slot.
            alarmItem.AssociatedPanelObject = null;
            alarmItem.Dispose();
            alarmItem_AlarmChanged();
        }


        public override string LocalizedPageName
        {
            get
            {
                return LocalizationResources.SetupAppAlarmVizu;
            }
        }



        /// <summary>
        /// The page is already a DisplayPage, so it returns itself with no conversion.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// Checks the first ScrollPanelViewModel in Elements against a limit of 40, the number of
        /// slots the constructor creates. Any message returned becomes a page error; an empty
        /// message means the panel passed.
        /// </summary>
        protected override void SpecificPageValid()
        {
            if (base.Elements != null)
            {
                if (Elements.Any(elt => elt is ScrollPanelViewModel))
                {
                    var localScrollPanel = Elements.First(sc => sc is ScrollPanelViewModel) as ScrollPanelViewModel;
                    if (localScrollPanel != null)
                    {
                        string msg;
                        DisplayValidationHelper.IsValidScrollPanel(localScrollPanel, 40, out msg);
                        if (!String.IsNullOrEmpty(msg))
                        {
                            AddError(msg);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Does nothing when there is no screen definition. Otherwise it saves the other elements
        /// through the base, then marks the alarm zone.
        /// </summary>
        protected override void SaveElementsToModel()
        {
            if (_screen == null)
            {
                return;
            }

            // Elements (except ICanSave one's)
            base.SaveElementsToModel();

            // Warning & alarm zones attributes
            int zoneIndex = _screen.Screen.ScrollBars[0].AttachedZoneId;
            KP_Zone tmpZone = _kpPage.Zones[zoneIndex];
            // The memory space is set before the event fires, so AlarmZoneChangedEvent subscribers
            // receive the zone already in data memory.
            tmpZone.Memory = MemorySpace.DataMemory;

            var handler = AlarmZoneChangedEvent;
            if (handler != null)
            {
                handler(tmpZone);
            }

            Zone tmpScreenZone = _screen.Screen.Zones[zoneIndex];
            tmpScreenZone.Attributes.Type.TypeAttribute = AttributeTypeEnum.TableInfinite;
        }

        /// <summary>
        /// Disposes the scroll panel, then every alarm item, then drops all subscribers to both
        /// page events before the base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (_scrollPanel != null)
            {
                _scrollPanel.Dispose();
            }

            foreach (AlarmItem alarm in AlarmItems)
            {
                alarm.Dispose();
            }

            AlarmChanged = null;
            AlarmZoneChangedEvent = null;
            base.Dispose();
        }

        /// <summary>
        /// Each item drops its cached variable text and raises PropertyChanged. Bindings then
        /// re-read VariableMonitored, which rebuilds it from the bit selector's displayed text.
        /// </summary>
        public void RefreshGrid()
        {
            foreach (AlarmItem alarmItem in _alarmItems)
            {
                alarmItem.Refresh();
            }
        }

        #region AlarmPanelObject Classes

        /// <summary>
        /// One row of the scroll panel. It shows the alarm bit and message of the item linked to
        /// it. Both properties are write-only, and each write rebuilds the row text at once.
        /// </summary>
        public class AlarmPanelObject : ScrollPanelObjectViewModel
        {
            #region fields



            private string _alarmMessage;

            private string _alarmBit;
            #endregion



            #region Constructors

            /// <summary>
            /// The row's single element is a custom text with a 40-character limit, and it starts
            /// empty.
            /// </summary>
            public AlarmPanelObject()
                : base(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false)
            {
                _firstElement.DataObject = new CustomTextViewModel("", 40);
                _alarmMessage = "";
                _alarmBit = "";
            }
            #endregion



            #region Properties

            public string AlarmMessage
            {
                set
                {
                    _alarmMessage = value;
                    UpdateDescription();
                }
            }

            public string AlarmBit
            {
                set
                {
                    _alarmBit = value;
                    UpdateDescription();
                }
            }
            #endregion



            #region Methods

            /// <summary>
            /// Shows an empty row only when both bit and message are empty. Otherwise the two are
            /// joined with a colon. Example: bit "%M1" with message "Alarm ON" gives "%M1:Alarm
            /// ON", and an empty bit with message "Alarm ON" gives ":Alarm ON".
            /// </summary>
            private void UpdateDescription()
            {
                if (string.IsNullOrEmpty(_alarmBit) && string.IsNullOrEmpty(_alarmMessage))
                {
                    ((CustomTextViewModel) _firstElement.DataObject).Text = "";
                }
                else
                {
                    ((CustomTextViewModel) _firstElement.DataObject).Text = _alarmBit + ":" + _alarmMessage;
                }
            }

            /// <summary>
            /// Saves the row as a non-selectable, visible object with one Zone attribute: a direct
            /// data object in data memory with the constant 0u. No alarm bit or message text is
            /// written into this object.
            /// </summary>
            public override KP_Object SaveToModel()
            {
                var tmpObject = new KP_Object
                    {
                        IsSelectable = new BitValue(false),
                        IsVisible = new BitValue(true)
                    };
                tmpObject.Attributes.Add(
                    new KP_Attribute(
                        KP_AttributeTypeEnum.Zone,
                        new AllocatedDataObject(
                            DataObjectType.Direct,
                            MemorySpace.DataMemory,
                            MemorySpace.DataMemory,
                            0u)));
                return tmpObject;
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// Parameterless signature used by the page's AlarmChanged event.
        /// </summary>
        public delegate void AlarmEventHandler();


        #region AlarmItem Class

        /// <summary>
        /// One alarm row in the editor. It owns a bit-variable selector and a message text, mirrors
        /// both into ViewModel, and shows them in its linked panel slot. It reports validation
        /// errors through IDataErrorInfo and follows multilingual and translation changes from the
        /// event aggregator.
        /// </summary>
        public class AlarmItem : INotifyPropertyChanged, IDataErrorInfo, IDisposable

        {
            #region events

            public delegate void DeleteHandler(object sender, EventArgs e);

            public delegate void AlarmEventHandler();

            /// <summary>
            /// Raised by DeleteItem with null event arguments; the page removes the item in its
            /// handler.
            /// </summary>
            public event DeleteHandler Delete;

            /// <summary>
            /// Raised whenever the bit or the message is pushed to the view model, including during
            /// construction. Dispose clears it.
            /// </summary>
            public event AlarmEventHandler AlarmChanged;

            /// <summary>
            /// Raised only from Refresh, with the property name "VariableMonitored".
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            #endregion



            #region fields

            /// <summary>
            /// Accepts bit and I/O bit variables. Its data object is the source for
            /// ViewModel.BitVariable and for the slot's bit text.
            /// </summary>
            private readonly ContentSelectorProperty _alarmBit;

            private AlarmPanelObject _associatedPanelObject;

            /// <summary>
            /// Holds a label view model when IsLabel is true and a 40-character custom text
            /// otherwise. The getters and setters cast according to IsLabel.
            /// </summary>
            private DisplayDataObjectViewModel _textOn;


            /// <summary>
            /// Cache of the variable text the user entered. When null, the getter refills it from
            /// the selector's displayed text.
            /// </summary>
            private string _variableMonitored;

            #endregion



            #region Properties



            /// <summary>
            /// Chooses which kind of text _textOn holds. It is set by the constructors and by the
            /// multilingual switch; changing it directly does not replace _textOn.
            /// </summary>
            public bool IsLabel { get; set; }

            /// <summary>
            /// Offers label pairs of the current language only for label items; plain-text items
            /// get an empty list.
            /// </summary>
            public List<KeyValuePair<string, string>> Values
            {
                get {
                    if (!IsLabel)
                    {
                        return new List<KeyValuePair<string, string>>();
                    }

                    return UserLabelManagerViewModel.Instance.CurrentLanguagePairs;
                }
            }

            /// <summary>
            /// A mismatch between IsLabel and the actual type of _textOn makes the getter return an
            /// empty string and the setter do nothing.
            /// </summary>
            public string TextOnText
            {
                get
                {
                    if (_textOn != null)
                    {
                        if (IsLabel)
                        {
                            var alarmText = _textOn as LabelTextViewModel;
                            if (alarmText != null)
                            {
                                return alarmText.Label;
                            }
                        }
                        else
                        {
                            var alarmText = _textOn as CustomTextViewModel;
                            if (alarmText != null)
                            {
                                return alarmText.Text;
                            }
                        }
                    }
                    return string.Empty;
                }
                // The setter returns early when there is no text, when the type does not match, or
                // when the value is unchanged. In those cases no validation or sync happens. A
                // real change needs a linked panel slot, because the validator owner is taken from
                // its page.
                set
                {
                    if (_textOn == null)
                    {
                        return;
                    }
                    if (IsLabel)
                    {
                        var alarmText = _textOn as LabelTextViewModel;
                        if (alarmText == null)
                        {
                            return;
                        }

                        if (alarmText.Label == value)
                        {
                            return;
                        }

                        alarmText.Label = value;
                    }
                    else
                    {
                        var alarmText = _textOn as CustomTextViewModel;
                        if (alarmText == null)
                        {
                            return;
                        }

                        if (alarmText.Text == value)
                        {
                            return;
                        }

                        alarmText.Text = value;
                    }

                    // After each change the validator owner is reset, so the new text is checked
                    // against the page, and then pushed to the view model and slot.
                    _textOn.SetCleanValidatorOwner(
                        _associatedPanelObject.Page,
                        _associatedPanelObject.Page,
                        ApplicationOwnerType.Items);
                    TextOnChanged();
                    OnPropertyChanged(new PropertyChangedEventArgs("TextOnText"));
                }
            }

            /// <summary>
            /// The value must not be null, since it is upper-cased first: "%m0" becomes "%M0". A
            /// valid bit reference is written into the selector. Any other text is stored as an
            /// error parameter with key "DisplayInvalidValue", so the editor keeps the raw entry
            /// and shows it as invalid.
            /// </summary>
            public string VariableMonitored
            {
                get {return _variableMonitored ?? (_variableMonitored = _alarmBit.DataObject.DisplayedText);}
                set
                {
                    _variableMonitored = value.ToUpperInvariant();
                    if (DisplayValidationHelper.IsValidVariableType(_variableMonitored, DisplayVariableTypeAllowedEnum.bit))
                    {
                        DisplayValidationHelper.SetVariableValueComplex(
                            _variableMonitored,
                            _alarmBit,
                            "DisplayInvalidValue",
                            false);
                    }
                    else
                    {
                        _alarmBit.SetDataObject(
                            new ErrorParameterViewModel
                                {
                                    Value = _variableMonitored,
                                    ErrorKey = "DisplayInvalidValue"
                                });
                    }

                    // Update the validator owner
                    ApplicationOwnerType owner = DisplayHelper.CurrentFunctionalLevel.SupportsDisplayStep3()
                                                     ? ApplicationOwnerType.SetupApplication
                                                     : ApplicationOwnerType.Items;
                    _alarmBit.DataObject.SetCleanValidatorOwner(_associatedPanelObject.Page, _associatedPanelObject.Page, owner);
                    OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
                }
            }

            /// <summary>
            /// Setting a new slot re-sends the current bit and message to it right away. Setting
            /// null only updates the view model and raises AlarmChanged.
            /// </summary>
            public AlarmPanelObject AssociatedPanelObject
            {
                get {return _associatedPanelObject;}
                set
                {
                    _associatedPanelObject = value;
                    _alarmBit_PropertyChanged(null, null);
                    TextOnChanged();
                }
            }

            public AlarmViewModel ViewModel { get; set; }

            /// <summary>
            /// Always true; there is no state that hides an item.
            /// </summary>
            public bool IsVisible
            {
                get { return true; }
            }

            /// <summary>
            /// 1-based place in the page list, kept up to date by the page on add and delete.
            /// </summary>
            public int ObjectPosition { get; set; }

            #endregion



            #region Constructors
            /// <summary>
            /// Creates a new item with the default message "Alarm ON", stored as a label or as a
            /// plain 40-character text. The text is validated under the items application owner.
            /// </summary>
            public AlarmItem(AlarmPanelObject associatedPanelObject, bool isLabel)
            {
                ViewModel = new AlarmViewModel();

                _associatedPanelObject = associatedPanelObject;

                IsLabel = isLabel;
                if (IsLabel)
                {
                    _textOn = new LabelTextViewModel("Alarm ON");

                    var label = _textOn as LabelTextViewModel;
                    if (label != null)
                    {
                        label.SetLabelValidationContext(UserLabelValidationContext.Alarm);
                    }
                }
                else
                {
                    _textOn = new CustomTextViewModel("Alarm ON", 40);
                }

                _textOn.SetCleanValidatorOwner(
                    associatedPanelObject.Page,
                    associatedPanelObject.Page,
                    ApplicationOwnerType.Items);

                _alarmBit = new ContentSelectorProperty("AlarmVariable",
                                                        new List<ContentType> { ContentType.BitVariable, ContentType.IOBitVariable });
                _alarmBit.SetValidatorOwner(associatedPanelObject.Page, _associatedPanelObject);
                _alarmBit.PropertyChanged += _alarmBit_PropertyChanged;
                // Called directly so the view model and the slot get the selector's starting value
                // before any change event arrives. The handler ignores its arguments, so passing
                // nulls is allowed.
                _alarmBit_PropertyChanged(null, null);

                TextOnChanged();

                // Subscribes to the three user-label events; Dispose unsubscribes them.
                HandleUserLabelsChanges();
            }

            /// <summary>
            /// Rebuilds an item from a stored alarm. The item keeps a new AlarmViewModel, not the
            /// one passed in; its fields are filled from the copied bit and message.
            /// </summary>
            public AlarmItem(AlarmPanelObject associatedPanelObject, AlarmViewModel alarmModel)
            {
                ViewModel = new AlarmViewModel();

                _associatedPanelObject = associatedPanelObject;

                // The prefix test upper-cases with the current culture, so "c#Msg" also counts as
                // a label. Two characters are then dropped, leaving the label "Msg". Any other
                // message is kept whole as plain text.
                IsLabel = alarmModel.Message.ToUpper(CultureInfo.CurrentCulture).StartsWith("C#");
                if (IsLabel)
                {
                    _textOn = new LabelTextViewModel(alarmModel.Message.Substring(2));

                    var label = _textOn as LabelTextViewModel;
                    if (label != null)
                    {
                        label.SetLabelValidationContext(UserLabelValidationContext.Alarm);
                    }
                }
                else
                {
                    _textOn = new CustomTextViewModel(alarmModel.Message, 40);
                }

                _textOn.SetCleanValidatorOwner(
                    associatedPanelObject.Page,
                    associatedPanelObject.Page,
                    ApplicationOwnerType.Items);

                _alarmBit = new ContentSelectorProperty("AlarmVariable",
                                                        new List<ContentType> { ContentType.BitVariable, ContentType.IOBitVariable });
                _alarmBit.SetValidatorOwner(associatedPanelObject.Page, _associatedPanelObject);

                // The stored bit is copied by its concrete type: I/O bit, memory bit, or error
                // parameter, checked in that order. Any other type leaves the selector's own data
                // object.
                var iobVar = alarmModel.BitVariable as IOBitVariableViewModel;
                if (iobVar != null)
                {
                    _alarmBit.SetDataObject(new IOBitVariableViewModel(iobVar));
                }
                else
                {
                    var mbVar = alarmModel.BitVariable as MemoryBitVariableViewModel;
                    if (mbVar != null)
                    {
                        _alarmBit.SetDataObject(new MemoryBitVariableViewModel(mbVar));
                    }
                    else
                    {
                        var ev = alarmModel.BitVariable as ErrorParameterViewModel;
                        if (ev != null)
                        {
                            _alarmBit.SetDataObject(new ErrorParameterViewModel(ev));
                        }
                    }
                }

                // A restored bit is validated under the setup application owner, with the slot as
                // its owner object, whatever the functional level.
                _alarmBit.DataObject.SetCleanValidatorOwner(
                    _associatedPanelObject.Page,
                    _associatedPanelObject,
                    ApplicationOwnerType.SetupApplication);

                _alarmBit.PropertyChanged += _alarmBit_PropertyChanged;
                _alarmBit_PropertyChanged(null, null);

                TextOnChanged();

                HandleUserLabelsChanges();
            }

            /// <summary>
            /// Pushes the selector's current data object into the view model, shows its text in the
            /// slot when one is linked, and raises AlarmChanged.
            /// </summary>
            private void _alarmBit_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                ViewModel.BitVariable = _alarmBit.DataObject;

                if (_associatedPanelObject != null)
                {
                    _associatedPanelObject.AlarmBit = _alarmBit.DataObject.DisplayedText;
                }
                var handler = AlarmChanged;
                if (handler != null)
                {
                    handler();
                }
            }

            /// <summary>
            /// Pushes the label or plain text, depending on IsLabel, into the view model and the
            /// slot. AlarmChanged fires even when the text type did not match and nothing was
            /// copied.
            /// </summary>
            private void TextOnChanged()
            {
                if (IsLabel)
                {
                    var text = _textOn as LabelTextViewModel;
                    if (text != null)
                    {
                        ViewModel.Message = text.Label;
                        if (_associatedPanelObject != null)
                        {
                            _associatedPanelObject.AlarmMessage = text.Label;
                        }
                    }
                }
                else
                {
                    var text = _textOn as CustomTextViewModel;
                    if (text != null)
                    {
                        ViewModel.Message = text.Text;
                        if (_associatedPanelObject != null)
                        {
                            _associatedPanelObject.AlarmMessage = text.Text;
                        }
                    }
                }

                var handler = AlarmChanged;
                if (handler != null)
                {
                    handler();
                }
            }
            #endregion



            #region Methods

            protected void OnPropertyChanged(PropertyChangedEventArgs e)
            {
            }

            /// <summary>
            /// Forgets the cached variable text so the next read of VariableMonitored rebuilds it
            /// from the selector, and tells bindings to read it again.
            /// </summary>
            internal void Refresh()
            {
                _variableMonitored = null;
                var propertyChangedLoc = PropertyChanged;
                if (propertyChangedLoc != null)
                {
                    propertyChangedLoc(this, new PropertyChangedEventArgs("VariableMonitored"));
                }
            }

            /// <summary>
            /// Does nothing when the item already has the requested mode. Otherwise the message is
            /// replaced by an empty text of the other kind. Example: turning multilingual support
            /// on makes a plain "Alarm ON" item an empty label, and its slot shows only the bit
            /// followed by a colon.
            /// </summary>
            private void OnMultilingualSupportEnabledChanged(MultilingualSupportEnabledChangedEventArgs eventArgs)
            {
                if (IsLabel == eventArgs.MultilingualSupportEnabled)
                {
                    return;
                }

                IsLabel = eventArgs.MultilingualSupportEnabled;

                if (IsLabel)
                {
                    _textOn = new LabelTextViewModel(string.Empty);

                    var label = _textOn as LabelTextViewModel;
                    if (label != null)
                    {
                        label.SetLabelValidationContext(UserLabelValidationContext.Alarm);
                    }
                }
                else
                {
                    _textOn = new CustomTextViewModel(string.Empty, 40);
                }

                _textOn.SetCleanValidatorOwner(
                    _associatedPanelObject.Page,
                    _associatedPanelObject.Page,
                    ApplicationOwnerType.Items);
                TextOnChanged();
            }

            /// <summary>
            /// When a mnemonic is renamed, an item showing the old mnemonic takes the new one
            /// through the TextOnText setter. When only a mnemonic's value changes, an item using
            /// it has its validation owner reset so the text is checked again.
            /// </summary>
            private void OnTranslationItemGridViewModelValueChanged(TranslationItemViewModelValueChangedEventArgs eventArgs)
            {
                if (eventArgs.IsChangingMnemonic && TextOnText == eventArgs.MnemonicOld)
                {
                    TextOnText = eventArgs.MnemonicNew;
                }
                else if (eventArgs.IsChangingValue && TextOnText == eventArgs.MnemonicNew)
                {
                    _textOn.SetCleanValidatorOwner(
                        _associatedPanelObject.Page,
                        _associatedPanelObject.Page,
                        ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// An empty deleted mnemonic is ignored. An item whose text equals the deleted mnemonic
            /// has its text cleared.
            /// </summary>
            private void OnTranslationItemGridViewModelValueDeleted(TranslationItemViewModelValueDeletedEventArgs eventArgs)
            {
                if (string.IsNullOrEmpty(eventArgs.DeletedMnemonic))
                {
                    return;
                }

                if (TextOnText == eventArgs.DeletedMnemonic)
                {
                    TextOnText = string.Empty;
                }
            }

            /// <summary>
            /// Subscribes by default and unsubscribes when passed false. Each call resolves the
            /// aggregator through the service locator, which must be configured before any item is
            /// built or disposed.
            /// </summary>
            private void HandleUserLabelsChanges(bool subscribe = true)
            {
                if (subscribe)
                {
                    ServiceLocator.Current.GetInstance<IEventAggregator>()
                                  .GetEvent<MultilingualSupportEnabledChanged>()
                                  .Subscribe(OnMultilingualSupportEnabledChanged);
                    ServiceLocator.Current.GetInstance<IEventAggregator>()
                                  .GetEvent<TranslationItemViewModelValueChanged>()
                                  .Subscribe(OnTranslationItemGridViewModelValueChanged);
                    ServiceLocator.Current.GetInstance<IEventAggregator>()
                                  .GetEvent<TranslationItemViewModelValueDeleted>()
                                  .Subscribe(OnTranslationItemGridViewModelValueDeleted);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IEventAggregator>()
                                  .GetEvent<MultilingualSupportEnabledChanged>()
                                  .Unsubscribe(OnMultilingualSupportEnabledChanged);
                    ServiceLocator.Current.GetInstance<IEventAggregator>()
                                  .GetEvent<TranslationItemViewModelValueChanged>()
                                  .Unsubscribe(OnTranslationItemGridViewModelValueChanged);
                    ServiceLocator.Current.GetInstance<IEventAggregator>()
                                  .GetEvent<TranslationItemViewModelValueDeleted>()
                                  .Unsubscribe(OnTranslationItemGridViewModelValueDeleted);
                }
            }

            /// <summary>
            /// Blanks the slot before raising Delete. The page's handler then removes the item,
            /// moves later items up and disposes this one. Needs a linked slot.
            /// </summary>
            public void DeleteItem()
            {
                _associatedPanelObject.AlarmBit = "";
                _associatedPanelObject.AlarmMessage = "";
                var handler = Delete;
                if (handler != null)
                {
                    handler(this, null);
                }
            }

            /// <summary>
            /// Detaches from the bit selector before disposing it, so a change during disposal
            /// cannot call back into this item. A slot still linked is disposed with the item; the
            /// page unlinks the slot first when deleting.
            /// </summary>
            public void Dispose()
            {
                AlarmChanged = null;
                if (_alarmBit != null)
                {
                    _alarmBit.PropertyChanged -= _alarmBit_PropertyChanged;
                    _alarmBit.Dispose();
                }

                if (_associatedPanelObject != null)
                {
                    _associatedPanelObject.Dispose();
                }

                if (_textOn != null)
                {
                    _textOn.Dispose();
                }

                HandleUserLabelsChanges(false);
            }

            /// <summary>
            /// IDataErrorInfo lookup: the two bound properties return the validator's error message
            /// for their data object, and any other name returns an empty string.
            /// </summary>
            public string this[string name]
            {
                get
                {
                    var result = string.Empty;
                    switch (name)
                    {
                        case "VariableMonitored":
                            if (_alarmBit != null)
                            {
                                if (_alarmBit.DataObject != null)
                                {
                                    result = DisplayValidatorManager.FindMessageLevelError(_alarmBit.DataObject);
                                }
                            }
                            break;

                        case "TextOnText":
                            if (_textOn != null)
                            {
                                result = DisplayValidatorManager.FindMessageLevelError(_textOn);
                            }
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Always empty; errors are reported only per property through the indexer.
            /// </summary>
            public string Error
            {
                get { return string.Empty; }
            }
            #endregion
        }

        #endregion
        /// <summary>
        /// Signature of AlarmZoneChangedEvent; it receives the page-model zone that holds the alarm
        /// list.
        /// </summary>
        public delegate void AlarmZoneChangedHandler(KP_Zone alarmZone);
    }
}
