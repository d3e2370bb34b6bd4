/*
 * Builds and edits a display page whose content is a scroll panel of on/off control rows. Each row
 * ties a bit variable to a ternary function that picks between an "on" text and an "off" text. The
 * template is built empty and filled with rows, either by LoadFromPage from a saved DisplayPage or
 * by the add and insert methods. ConvertToPage turns it back into a DisplayPage. The constructor
 * also registers R1 (Up) and R2 (Down) command events, and AddOrUpdateAlarmAction adds an Alarm
 * GoTo event. Each nested CtrlTableItemTemplate keeps its variable selector, key, texts and
 * write-access flag in sync, reports per-column errors through IDataErrorInfo, and reacts to
 * user-label events by switching between label mnemonics and plain text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// All rows live in the single _scrollPanel, so adding, inserting, deleting and refreshing rows
    /// all go through that panel; IGridTemplate is met by RefreshGrid alone.
    /// </summary>
    public class CtrlTableTemplate : EmptyTemplate, IGridTemplate
    {
        # region members
        /// <summary>
        /// Defaults for the panel made in InitializeScrollPanel: top 25, left 1, width 238, height
        /// 115, five rows shown at once. DefaultHasKey and DefaultComposition are also passed to
        /// new items so their key and layout match the panel.
        /// </summary>
        private const Orientation DefaultOrientation = Orientation.Vertical;
        private const int DefaultTop = 25;
        private const int DefaultHeight = 115;
        private const int DefaultLeft = 1;
        private const int DefaultWidth = 238;
        private const int DefaultNbDisplayedElements = 5;
        private const bool DefaultHasKey = true;
        private const ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.OneTextOrImage;

        /// <summary>
        /// Created once in the constructor and added to the page elements; LoadFromPage fills this
        /// fresh panel with rows rather than reusing the panel object found in the saved page.
        /// </summary>
        private ScrollPanelViewModel _scrollPanel;
        #endregion 

        /// <summary>
        /// Footer labels are set first, then the panel is added as a page element, then the R1 (Up)
        /// and R2 (Down) events go into _events ahead of the free event selector; finally
        /// validation ownership and user-label subscriptions are attached to the finished template.
        /// </summary>
        public CtrlTableTemplate() : base(TemplateType.CtrlTable)
        {
            _footer.LabelR1 = Library.On;
            _footer.LabelR2 = Library.Off;
            InitializeScrollPanel();
            InitializeButtonR1();
            InitializeButtonR2();
            CreateFreeEventSelector(false, false, true, true);
            SetCleanValidatorOwner(this, this, ApplicationOwnerType.Page);
            SubscribeUserLabelsEvents();
        }

        /// <summary>
        /// Load CtrlTableTemplate from the page
        /// </summary>
        /// <param name="page">the page </param>
        /// <returns>template </returns>
        public static CtrlTableTemplate LoadFromPage(DisplayPage page)
        {
            // A page of another template type gives null, so callers must check the result before
            // use.
            if (page.TemplateId != TemplateType.CtrlTable)
            {
                return null;
            }

            // A CtrlTable page with no ScrollPanelViewModel also gives null; only pages holding at
            // least one panel are rebuilt.
            if (!page.Elements.Any(elt => elt is ScrollPanelViewModel))
            {
                return null;
            }

            // The new template already has an empty panel and the default R1/R2 events; the loop
            // below copies only header title, footer texts and rows into it, and element types
            // other than header, footer and panel are ignored.
            CtrlTableTemplate ret = new CtrlTableTemplate();
            ret.LoadFreeEvents(page);
            ret.IsReadOnly = page.IsReadOnly;
            ret.PageName = page.PageName;
            ret.Password = page.Password;
            ret.IsPasswordProtected = page.IsPasswordProtected;

            foreach (DisplayGraphicsBaseViewModel elt in page.Elements)
            {
                if (elt is HeaderViewModel)
                {
                    ret._header.TitleProperty.Value = (elt as HeaderViewModel).TitleProperty.Value;
                }
                else if (elt is FooterViewModel)
                {
                    ret._footer.R3TextProperty.Value = (elt as FooterViewModel).R3TextProperty.Value;
                    // A footer whose R4 button shows exactly this text is treated as the alarm
                    // button and gets the library label back; any other R4 text is copied as a
                    // plain value.
                    if ((elt as FooterViewModel)._r4ButtonViewModel.DisplayedText == "Lbl_X#B_AlmVisu")
                    {
                        ret._footer.LabelR4 = Library.AlarmVisuButton;
                    }
                    else
                    {
                        ret._footer.R4TextProperty.Value = (elt as FooterViewModel).R4TextProperty.Value;
                    }
                }
                else if (elt is ScrollPanelViewModel)
                {
                    ScrollPanelViewModel obj = elt as ScrollPanelViewModel;
                    // Each saved row is wrapped by the conversion constructor with the new
                    // template as its page, in saved order; if a page held several panels, all
                    // their rows would end up appended to the one panel.
                    for (int j = 0; j < obj.ItemsCount; j++)
                    {
                        ScrollPanelObjectViewModel item = obj.ScrollPanelObject(j);
                        ret.AddItem(new CtrlTableItemTemplate(item, ret));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Appends at the end of the panel; see CreateItem for how the values are applied.
        /// </summary>
        public void AddCtrlTableItem(string variableValue, string textOn, string textOff, bool isLabel)
        {
            CtrlTableItemTemplate newItem = CreateItem(variableValue, textOn, textOff, isLabel);
            AddItem(newItem);
        }

        /// <summary>
        /// The index goes straight to the panel, which alone decides what an out-of-range index
        /// does.
        /// </summary>
        public void InsertCtrlTableItem(int index, string variableValue, string textOn, string textOff, bool isLabel)
        {
            CtrlTableItemTemplate item = CreateItem(variableValue, textOn, textOff, isLabel);
            InsertItem(index, item);
        }

        /// <summary>
        /// A null item is ignored without error.
        /// </summary>
        public void DeleteItem(CtrlTableItemTemplate item)
        {
            if (item == null)
            {
                return;
            }
            _scrollPanel.RemoveScrollPanelObject(item);
        }

        /// <summary>
        /// Any existing Alarm event is removed before a new one is added, so repeated calls leave
        /// exactly one. At most one Alarm event may be present on entry, because SingleOrDefault
        /// throws when two match.
        /// </summary>
        public override void AddOrUpdateAlarmAction()
        {
            if (_events.Any(item => item.Event == EventType.Alarm))
            {
                EventSelectorProperty eventSelected = _events.SingleOrDefault(item => item.Event == EventType.Alarm);
                if (eventSelected != null)
                {
                    _events.Remove(eventSelected);
                }
            }

            // The footer label is set before the event is rebuilt.
            _footer.LabelR4 = Library.AlarmVisuButton;
            InitializeButtonR4();
        }

        #region private methods

        /// <summary>
        /// Initialize Scroll Panel
        /// </summary>
        private void InitializeScrollPanel()
        {
            // The panel is vertical, centres its first column and cannot be selected in the
            // editor, so users work on rows through the template rather than on the panel itself.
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
                                   FirstColumnAlignment = AlignmentType.Center,
                                   IsSelectableInEditor = false
                               };
            // The panel subscribes to user-label events before it joins the page elements.
            _scrollPanel.SubscribeUserLabelsEvents();
            AddElement(_scrollPanel);
        }

        /// <summary>
        /// Initialize Button R1
        /// </summary>
        private void InitializeButtonR1()
        {
            // Builds the Up event as a Command action. Action[0] is the function, Action[1] the
            // first parameter (Integer kind, function Constant) and Action[2] the second parameter
            // (a Value of 1). Each step is guarded by an as-cast, so a different property layout
            // silently leaves those defaults untouched, but the event is still added.
            EventSelectorProperty eventItem = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.Up
            };
            ActionSelectorProperty actionpropertyR3 = eventItem.SubProperties[0] as ActionSelectorProperty;
            if (actionpropertyR3 != null)
            {
                actionpropertyR3.TypeAction = ActionType.Command;
                ComboBoxProperty cp = actionpropertyR3.Action[0] as ComboBoxProperty;
                if (cp != null)
                {
                    cp.Value = FunctionType.Increment;
                }
                FunctionParameterSelectorProperty fp = actionpropertyR3.Action[1] as FunctionParameterSelectorProperty;
                if (fp != null)
                {
                    fp.Parameter = ContentType.Integer;
                    ComboBoxProperty cp1 = fp.SubProperties[0] as ComboBoxProperty;
                    if (cp1 != null)
                    {
                        cp1.Value = FunctionType.Constant;
                    }
                }
                FunctionParameterSelectorProperty fp2 = actionpropertyR3.Action[2] as FunctionParameterSelectorProperty;
                if (fp2 != null)
                {
                    fp2.Parameter = ContentType.Value;
                    IntProperty cp2 = fp2.SubProperties[0] as IntProperty;
                    if (cp2 != null)
                    {
                        cp2.Value = 1;
                    }
                }
            }
            _events.Add(eventItem);
        }

        /// <summary>
        /// Initialize Button R2
        /// </summary>
        private void InitializeButtonR2()
        {
            // Same layout as InitializeButtonR1 but for the Down event, and the Value parameter is
            // 0 instead of 1.
            EventSelectorProperty eventItem = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.Down
            };
            ActionSelectorProperty actionpropertyR2 = eventItem.SubProperties[0] as ActionSelectorProperty;
            if (actionpropertyR2 != null)
            {
                actionpropertyR2.TypeAction = ActionType.Command;
                ComboBoxProperty cp = actionpropertyR2.Action[0] as ComboBoxProperty;
                if (cp != null)
                {
                    cp.Value = FunctionType.Increment;
                }
                FunctionParameterSelectorProperty fp = actionpropertyR2.Action[1] as FunctionParameterSelectorProperty;
                if (fp != null)
                {
                    fp.Parameter = ContentType.Integer;
                    ComboBoxProperty cp1 = fp.SubProperties[0] as ComboBoxProperty;
                    if (cp1 != null)
                    {
                        cp1.Value = FunctionType.Constant;
                    }
                }
                FunctionParameterSelectorProperty fp2 = actionpropertyR2.Action[2] as FunctionParameterSelectorProperty;
                if (fp2 != null)
                {
                    fp2.Parameter = ContentType.Value;
                    IntProperty cp2 = fp2.SubProperties[0] as IntProperty;
                    if (cp2 != null)
                    {
                        cp2.Value = 0;
                    }
                }
            }
            _events.Add(eventItem);
        }

        /// <summary>
        /// Initialize Button R4
        /// </summary>
        private void InitializeButtonR4()
        {
            // Builds the Alarm event as a GoTo action whose page selector, Action[1], is set to a
            // fixed page identifier; if the cast fails the event is added with no target page.
            EventSelectorProperty eventItem = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.Alarm
            };
            ActionSelectorProperty actionPropertyR4 = eventItem.SubProperties[0] as ActionSelectorProperty;
            if (actionPropertyR4 != null)
            {
                actionPropertyR4.TypeAction = ActionType.GoTo;
                ComboBoxProperty pageSelectorProperty = actionPropertyR4.Action[1] as ComboBoxProperty;
                if (pageSelectorProperty != null)
                {
                    pageSelectorProperty.Value = "D#AlmV";
                }
            }
            _events.Add(eventItem);
        }

        /// <summary>
        /// Creates a new Ctrl table item
        /// </summary>
        /// <param name="variableValue">variable value</param>
        /// <param name="textOn">text On</param>
        /// <param name="textOff">text Off</param>
        /// <param name="isLabel">is Label</param>
        /// <returns>new item</returns>
        private CtrlTableItemTemplate CreateItem(string variableValue, string textOn, string textOff, bool isLabel)
        {
            // The constructor first builds default ON/OFF data in label or text mode; the
            // initializer then runs, so the variable setter finds _secondElement ready and
            // validates the name. A null variableValue throws in the VariableMonitored setter
            // because it upper-cases the value.
            CtrlTableItemTemplate item = new CtrlTableItemTemplate(this, isLabel)
            {
                VariableMonitored = variableValue,
                TextOnText = textOn,
                TextOffText = textOff
            };
            return item;
        }

        /// <summary>
        /// Adds an item to the scroll panel
        /// </summary>
        /// <param name="obj">item</param>
        private void AddItem(CtrlTableItemTemplate obj)
        {
            _scrollPanel.AddScrollPanelObject(obj);
        }

        /// <summary>
        /// Insert an item into the scroll panel
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="obj">item</param>
        private void InsertItem(int index, CtrlTableItemTemplate obj)
        {
            _scrollPanel.InsertScrollPanelObject(index, obj);
        }

        /// <summary>
        /// Converts the template to DisplayPage
        /// </summary>
        /// <returns>display page</returns>
        public override DisplayPage ConvertToPage()
        {
            // A Stub event is added when the page is converted, unless the template already has
            // one.
            if (!_events.Any(item => item.Event == EventType.Stub))
            {
                // The Stub event stays in _events after conversion, so a later ConvertToPage finds
                // it and does not add a second one.
                AddEventSelector(new KP_Action { Event = EventType.Stub });
            }
            return new DisplayPage(this);
        }

        #endregion
        #region IGridTemplate Members

        /// <summary>
        /// Only raises a VariableMonitored change on each row so bindings re-read it; panel objects
        /// of other types are skipped.
        /// </summary>
        public void RefreshGrid()
        {
            foreach (ScrollPanelObjectViewModel scrollPanelObjectViewModel in _scrollPanel.Objects)
            {
                CtrlTableItemTemplate item = scrollPanelObjectViewModel as CtrlTableItemTemplate;
                if (item != null)
                {
                    item.Refresh();
                }
            }
        }

        #endregion

        /// <summary>
        /// A single row. Its first element shows the ternary function and its second element
        /// selects the controlled variable; the key receives copies of that variable's data object.
        /// </summary>
        public class CtrlTableItemTemplate : ScrollPanelObjectViewModel, IDataErrorInfo
        {
            #region constants
            /// <summary>
            /// Parameter 0 holds a copy of the monitored variable's data, 1 the "on" data object
            /// and 2 the "off" data object; every accessor below reads these slots, and each
            /// constructor assigns it as the first element's data object.
            /// </summary>
            private readonly FunctionViewModel _ternaryFunction;
            #endregion

            #region members
            /// <summary>
            /// Must match the real type of parameters 1 and 2 (LabelTextViewModel when true,
            /// CustomTextViewModel when false); the text accessors cast on this assumption and
            /// would throw if the two disagreed.
            /// </summary>
            private bool _isLabel;
            /// <summary>
            /// The WriteAccess sub-property; its changes are mirrored into _isSelectable by
            /// IsEditable_PropertyChanged.
            /// </summary>
            private BoolProperty _isEditable;
            /// <summary>
            /// Cached upper-case variable name, filled lazily from the second element when first
            /// read while still null.
            /// </summary>
            private string _variableMonitored;
            #endregion

            #region properties
            /// <summary>
            /// Only bit variables pass the type check in the VariableMonitored setter.
            /// </summary>
            public DisplayVariableTypeAllowedEnum VariableTypeAllowed
            {
                get { return DisplayVariableTypeAllowedEnum.bit; }
            }

            /// <summary>
            /// Gets or sets a value indicating whether Label/Text selected
            /// </summary>
            public bool IsLabel
            {
                get
                {
                    return _isLabel;
                }

                set
                {
                    // Only flips which accessor the texts use; the data objects themselves are
                    // replaced in UserLabelMultilingualSupportChanged.
                    if (_isLabel != value)
                    {
                        _isLabel = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("IsLabel"));
                    }
                }
            }

            /// <summary>
            /// Gets the current Language's Value list
            /// </summary>
            public List<KeyValuePair<string, string>> Values
            {
                // Text mode offers no choices (a new empty list each read); label mode returns the
                // current language's mnemonic pairs from the shared manager.
                get { return !IsLabel ? new List<KeyValuePair<string, string>>() : UserLabelManagerViewModel.Instance.CurrentLanguagePairs; }
            }

            /// <summary>
            /// Gets or sets the text for BitOn state
            /// </summary>
            public string TextOnText
            {
                get
                {
                    // Reads the label or the plain text of parameter 1 depending on IsLabel.
                    if (IsLabel)
                    {
                        return BitOnLabel;
                    }
                    return BitOnText;
                }
                set
                {
                    if (IsLabel)
                    {
                        BitOnLabel = value;
                    }
                    else
                    {
                        BitOnText = value;
                    }
                    // Raised on every set, even when the value does not change.
                    OnPropertyChanged(new PropertyChangedEventArgs("TextOnText"));
                }
            }

            /// <summary>
            /// Gets or sets the text for BitOff state
            /// </summary>
            public string TextOffText
            {
                get
                {
                    if (IsLabel)
                    {
                        return BitOffLabel;
                    }
                    return BitOffText;
                }
                set
                {
                    if (IsLabel)
                    {
                        BitOffLabel = value;
                    }
                    else
                    {
                        BitOffText = value;
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs("TextOffText"));
                }
            }

            /// <summary>
            /// Gets or sets data object corresponding to the bit on
            /// </summary>
            private DisplayDataObjectViewModel BitOnDataObject
            {
                // Reading returns the data of ternary slot 1; setting replaces that slot.
                get { return _ternaryFunction[1].DataObject; }
                set { _ternaryFunction.SetParameter(1, value); }
            }

            /// <summary>
            /// Gets or sets label corresponding to the bit on
            /// </summary>
            private string BitOnLabel
            {
                get { return ((LabelTextViewModel)BitOnDataObject).Label; }
                set
                {
                    ((LabelTextViewModel)BitOnDataObject).Label = value; 
                    // Ownership is set again after each change so validation messages for the new
                    // label attach to this row on its page.
                    BitOnDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// Gets or sets text corresponding to the bit on
            /// </summary>
            private string BitOnText
            {
                get { return ((CustomTextViewModel)BitOnDataObject).Text; }
                set
                {
                    ((CustomTextViewModel)BitOnDataObject).Text = value; 
                    BitOnDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// Gets or sets data object corresponding to the bit off
            /// </summary>
            private DisplayDataObjectViewModel BitOffDataObject
            {
                // Slot 2 of the ternary function, the counterpart of BitOnDataObject.
                get { return _ternaryFunction[2].DataObject; }
                set { _ternaryFunction.SetParameter(2, value); }
            }

            /// <summary>
            /// Gets or sets label corresponding to the bit off
            /// </summary>
            private string BitOffLabel
            {
                get { return ((LabelTextViewModel)BitOffDataObject).Label; }
                set
                {
                    ((LabelTextViewModel)BitOffDataObject).Label = value; 
                    BitOffDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// Gets or sets text corresponding to the bit off
            /// </summary>
            private string BitOffText
            {
                get
                {
                    return ((CustomTextViewModel)BitOffDataObject).Text;
                }
                set
                {
                    ((CustomTextViewModel)BitOffDataObject).Text = value; 
                    BitOffDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// Gets or sets variable monitored by the item
            /// </summary>
            public string VariableMonitored
            {
                get
                {
                    // If nothing was set yet, the second element's displayed text is cached on
                    // first read.
                    return _variableMonitored ?? (_variableMonitored = SecondElement.DisplayedText);
                }
                set
                {
                    // Stored upper-cased with the invariant culture, e.g. "%i0.2" becomes "%I0.2";
                    // a null value throws here.
                    _variableMonitored = value.ToUpperInvariant();

                    // Without a second element only the cached name changes and no notification is
                    // raised.
                    if (_secondElement != null)
                    {
                        // A valid bit variable is applied to the selector; anything else is kept
                        // as an ErrorParameterViewModel holding the raw text under the
                        // "DisplayInvalidValue" key, so the typed entry stays visible.
                        if (DisplayValidationHelper.IsValidVariableType(_variableMonitored, VariableTypeAllowed))
                        {
                            DisplayValidationHelper.SetVariableValueComplex(_variableMonitored, _secondElement, "DisplayInvalidValue", false);
                        }
                        else
                        {
                            _secondElement.SetDataObject(new ErrorParameterViewModel
                            {
                                Value = _variableMonitored,
                                ErrorKey = "DisplayInvalidValue"
                            });
                        }
                        // Whichever data object is now in the selector gets this row and page as
                        // validation owner.
                        _secondElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                        OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
                        // Write-access availability depends on the variable prefix, so it is
                        // re-announced with every variable change.
                        OnPropertyChanged(new PropertyChangedEventArgs("IsEnableWriteAccessProperty"));
                    }
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether the write access property is true or not
            /// </summary>
            public bool WriteAccess
            {
                // False while no write-access property exists.
                get { return _isEditable != null && _isEditable.Value; }
                set
                {
                    // A no-op when the property is missing or already holds the value, so no event
                    // is raised then.
                    if (_isEditable != null && _isEditable.Value != value)
                    {
                        _isEditable.Value = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("WriteAccess"));
                    }
                }
            }

            /// <summary>
            /// Gets a value indicating whether the write access property is enable or not
            /// </summary>
            public bool IsEnableWriteAccessProperty
            {
                get
                {
                    // The getter has a side effect: for a name starting with "%I"
                    // (case-insensitive), e.g. "%I0.3", it returns false and clears WriteAccess if
                    // set. With no name yet it returns false.
                    if (_variableMonitored != null)
                    {
                        bool isInputEvent =
                            _variableMonitored.StartsWith("%I",
                                                          true, CultureInfo.InvariantCulture);

                        if (isInputEvent && WriteAccess)
                        {
                            WriteAccess = false;
                        }
                        return !isInputEvent;
                    }
                    return false;
                }
                // Assigned values are ignored; the result is always computed in the getter.
                set { }
            }

            /// <summary>
            /// Gets the events
            /// </summary>
            public ObservableCollection<EventSelectorProperty> Event
            {
                // Exposes the inherited _events collection directly, not a copy of the list.
                get { return _events; }
            }
            #endregion

            #region Event

            /// <summary>
            /// On value changed
            /// </summary>
            /// <param name="sender">object</param>
            /// <param name="e">event arguments</param>
            private void SecondElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only DisplayedText and ControlVariable changes coming from a
                // ContentSelectorProperty matter. Ternary slot 0 and the key each receive their
                // own GetCopy result of the selector's data object, so the three are kept as
                // separate objects.
                switch (e.PropertyName)
                {
                    case "DisplayedText":
                    case "ControlVariable":
                        if (sender is ContentSelectorProperty)
                        {
                            _ternaryFunction.SetParameter(0, _secondElement.DataObject.GetCopy());
                            _key.DataObject = _secondElement.DataObject.GetCopy();
                        }
                        break;
                }
            }

            /// <summary>
            /// Triggered when write access value changed
            /// </summary>
            /// <param name="sender">object</param>
            /// <param name="e">event arguments</param>
            private void IsEditable_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Selectability follows write access, and the incoming event args are forwarded
                // unchanged to this row's listeners.
                _isSelectable = _isEditable.Value;
                OnPropertyChanged(e);
            }

            /// <summary>
            /// Refresh UI
            /// </summary>
            internal void Refresh()
            {
                // Only raises a notification; no value is recomputed here.
                OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
            }

            #endregion

            #region Implementation of UserLabelDependency

            /// <summary>
            /// Nothing happens when the mode already matches. A switch replaces both texts with
            /// empty data objects of the new kind, so existing on/off texts are discarded. Label
            /// objects get the CtrlTable validation context.
            /// </summary>
            public override void UserLabelMultilingualSupportChanged(bool enable)
            {
                if (IsLabel == enable)
                {
                    return;
                }

                IsLabel = enable;

                if (IsLabel)
                {
                    LabelTextViewModel dataOn = new LabelTextViewModel(string.Empty);
                    dataOn.SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    _ternaryFunction.SetParameter(1, dataOn);
                    LabelTextViewModel dataOff = new LabelTextViewModel(string.Empty);
                    dataOff.SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    _ternaryFunction.SetParameter(2, dataOff);
                }
                else
                {
                    _ternaryFunction.SetParameter(1, new CustomTextViewModel(string.Empty, 40));
                    _ternaryFunction.SetParameter(2, new CustomTextViewModel(string.Empty, 40));
                } 
            }

            /// <summary>
            /// On a mnemonic rename, texts equal to the old mnemonic take the new one through the
            /// setters, which also re-own validation. On a value change, only texts that use the
            /// mnemonic re-register their validator owner so their messages are checked again.
            /// </summary>
            public override void UserLabelTranslationChanged(TranslationItemViewModelValueChangedEventArgs e)
            {
                if (e.IsChangingMnemonic)
                {
                    if (TextOnText == e.MnemonicOld)
                    {
                        TextOnText = e.MnemonicNew;
                    }
                    if (TextOffText == e.MnemonicOld)
                    {
                        TextOffText = e.MnemonicNew;
                    }
                }
                else if (e.IsChangingValue)
                {
                    if (TextOnText == e.MnemonicNew)
                    {
                        BitOnDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                    }
                    if (TextOffText == e.MnemonicNew)
                    {
                        BitOffDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                    }
                }
            }

            /// <summary>
            /// A null or empty mnemonic is ignored; otherwise any text equal to it is cleared to
            /// empty.
            /// </summary>
            public override void UserLabelTranslationDeleted(TranslationItemViewModelValueDeletedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.DeletedMnemonic))
                {
                    return;
                }
                if (TextOnText == e.DeletedMnemonic)
                {
                    TextOnText = string.Empty;
                }
                if (TextOffText == e.DeletedMnemonic)
                {
                    TextOffText = string.Empty;
                }
            } 
            #endregion

            #region constructor

            /// <summary>
            /// Constructor used for conversion between ScrollPanelObjectViewModel and CtrlTableItemTemplate
            /// </summary>
            /// <param name="obj">item</param>
            /// <param name="page">page</param>
            public CtrlTableItemTemplate(ScrollPanelObjectViewModel obj, DisplayPage page)
                : base(obj)
            {
                // The page must be set before any SetCleanValidatorOwner call below, since they
                // all pass Page.
                Page = page;
                _hasKey = DefaultHasKey;
                // The saved first-element function is wrapped in a new FunctionViewModel and put
                // back as the first element's data, so later slot edits act on _ternaryFunction.
                _ternaryFunction = new FunctionViewModel(_firstElement.DataObject as FunctionViewModel);
                _firstElement.DataObject = _ternaryFunction;
                // Label mode is inferred from the saved "on" data type, keeping IsLabel in step
                // with the actual slot types.
                IsLabel = BitOnDataObject is LabelTextViewModel;
                if (IsLabel)
                {
                    ((LabelTextViewModel)BitOnDataObject).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    ((LabelTextViewModel)BitOffDataObject).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                }
                BitOnDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                BitOffDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);

                // The selector is rebuilt from ternary slot 0, taking both its parameter kind and
                // its data object from the saved function.
                _secondElement = new ContentSelectorProperty("ControlVariable",
                                                             new List<ContentType>
                                                                 {
                                                                     ContentType.TextVariable,
                                                                     ContentType.BitVariable
                                                                 });
                _secondElement.SetValidatorOwner(page, this);
                _secondElement.Parameter = _ternaryFunction[0].Parameter;
                _secondElement.SetDataObject(_ternaryFunction[0].DataObject);
                _secondElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _secondElement.PropertyChanged += SecondElement_PropertyChanged;
                // Called once by hand so slot 0 and the key start as copies of the selector's
                // data, before any real change event fires.
                SecondElement_PropertyChanged(_secondElement, new PropertyChangedEventArgs("ControlVariable"));

                // Write access starts from the _isSelectable value the base constructor carried
                // over from the saved object.
                _isEditable = new BoolProperty("WriteAccess", _isSelectable);
                _isEditable.PropertyChanged += IsEditable_PropertyChanged;
                AddSubProperty(_isEditable);
            }

            /// <summary>
            /// Simple constructor
            /// </summary>
            /// <param name="page">page</param>
            /// <param name="isLabel">is label selected</param>
            public CtrlTableItemTemplate(DisplayPage page, bool isLabel)
                : base(DefaultComposition, DefaultHasKey)
            {
                // Builds a new row with default texts "ON" and "OFF" in the chosen mode; slot 0
                // starts empty and is filled from the selector by the call below.
                Page = page;
                _isLabel = isLabel;
                DisplayDataObjectViewModel onDataObjectViewModel;
                DisplayDataObjectViewModel offDataObjectViewModel;
                if (isLabel)
                {
                    onDataObjectViewModel = new LabelTextViewModel("ON");
                    ((LabelTextViewModel)onDataObjectViewModel).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    offDataObjectViewModel = new LabelTextViewModel("OFF");
                    ((LabelTextViewModel)offDataObjectViewModel).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                }
                else
                {
                    onDataObjectViewModel = new CustomTextViewModel("ON", 40);
                    offDataObjectViewModel = new CustomTextViewModel("OFF", 40);
                }
                onDataObjectViewModel.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                offDataObjectViewModel.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _ternaryFunction = new FunctionViewModel(FunctionType.TernaryOperator,
                                                         null, onDataObjectViewModel, offDataObjectViewModel);
                _firstElement.DataObject = _ternaryFunction;

                _secondElement = new ContentSelectorProperty("ControlVariable",
                                                             new List<ContentType>
                                                                 {
                                                                     ContentType.TextVariable,
                                                                     ContentType.BitVariable
                                                                 });
                _secondElement.SetValidatorOwner(page, this);
                // The selector starts on the Variable content kind; the variable itself is set
                // later through VariableMonitored.
                _secondElement.Parameter = ContentType.Variable;
                _secondElement.PropertyChanged += SecondElement_PropertyChanged;
                SecondElement_PropertyChanged(_secondElement, new PropertyChangedEventArgs("ControlVariable"));

                // New rows start with write access off and not selectable.
                _isEditable = new BoolProperty("WriteAccess", false);
                _isEditable.PropertyChanged += IsEditable_PropertyChanged;
                _isSelectable = false;
                AddSubProperty(_isEditable);
            }
            #endregion

            #region validation

            /// <summary>
            /// Implementation of the indexer
            /// </summary>
            /// <param name="name">The column name</param>
            /// <returns>The message to display</returns>
            public string this[string name]
            {
                get
                {
                    // An empty string means no error; any column name other than the three below
                    // also gives empty.
                    string result = string.Empty;
                    switch (name)
                    {
                        case "VariableMonitored":
                            {
                                // Reports the first Error-level message of the variable's data
                                // object; warnings and other levels are ignored.
                                if (_secondElement != null && _secondElement.DataObject != null &&
                                    _secondElement.DataObject.Messages.Count > 0)
                                {
                                    DisplayMessage message =
                                        _secondElement.DataObject.Messages.FirstOrDefault(
                                            msg => msg.Level == DeviceMessageLevel.Error);
                                    if (message != null)
                                    {
                                        result = message.MessageContent;
                                    }
                                }
                                break;
                            }
                        case "TextOnText":
                            {
                                if (BitOnDataObject != null)
                                {
                                    // On and off texts take their error text from the validator
                                    // manager for the matching data object.
                                    result = DisplayValidatorManager.FindMessageLevelError(BitOnDataObject);
                                }
                                break;
                            }
                        case "TextOffText":
                            {
                                if (BitOffDataObject != null)
                                {
                                    result = DisplayValidatorManager.FindMessageLevelError(BitOffDataObject);
                                }
                                break;
                            }
                    }

                    return result;
                }
            }

            /// <summary>
            /// Implementation of IDataErrorInfo
            /// </summary>
            public string Error
            {
                // Always empty: errors are reported per column through the indexer only.
                get { return string.Empty; }
            }
            #endregion
        }
    }
}
