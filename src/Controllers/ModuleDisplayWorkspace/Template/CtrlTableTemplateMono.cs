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
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Represent the model of a ctrl table mono template
    /// </summary>
    public class CtrlTableTemplateMono : EmptyTemplate, IGridTemplate
    {
        #region Private const

        private const Orientation DefaultOrientation = Orientation.Vertical;

        private const int DefaultTop = 25;

        private const int DefaultHeight = 115;

        private const int DefaultLeft = 1;

        private const int DefaultWidth = 238;

        private const int DefaultNbDisplayedElements = 5;

        private const bool DefaultHasKey = true;

        private const ScrollPanelViewModel.ScrollComposition DefaultComposition =
            ScrollPanelViewModel.ScrollComposition.OneTextOrImage;

        #endregion Private const

        #region Private var

        /// <summary>
        /// Represents the scroll panel
        /// </summary>
        private ScrollPanelViewModel _scrollPanel;

        #endregion Private var

        #region Public CTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="CtrlTableTemplateMono"/> class.
        /// </summary>
        public CtrlTableTemplateMono()
            : base(TemplateType.eMonochromeCtrlTableTemplate)
        {
            // The footer label is set before the events are built, so the R1 button already shows
            // its toggle text when the masking action is attached.
            _footer.LabelR1 = Business.Resources.Display.Label.Library.ToggleButton;
            InitializeScrollPanel();
            InitializeButtonR1();
            CreateFreeEventSelector(false, true, true, true);
            SetCleanValidatorOwner(this, this, ApplicationOwnerType.Page);
            SubscribeUserLabelsEvents();
        }

        #endregion Public CTOR

        #region Public methods

        /// <summary>
        /// Creates a new instance of a CtrlTableTemplateMono via a displayPage
        /// </summary>
        /// <param name="page">Is Navigation stuff variable</param>
        /// <returns>Returns a new instance of CtrlTableTemplateMono</returns>
        public static CtrlTableTemplateMono LoadFromPage(DisplayPage page)
        {
            // A page of another template type, or one without a scroll panel, gives null instead
            // of a half-built template.
            if (page.TemplateId != TemplateType.eMonochromeCtrlTableTemplate)
            {
                return null;
            }

            if (!page.Elements.Any(elt => elt as ScrollPanelViewModel != null))
            {
                // this is a special case if the user modify the xml file
                return null;
            }

            // The constructor already adds the default scroll panel and the R1 event; loaded rows
            // are appended to that panel, and the page's own scroll panel object is not reused.
            var retVal = new CtrlTableTemplateMono();
            retVal.LoadFreeEvents(page);
            retVal.IsReadOnly = page.IsReadOnly;
            retVal.PageName = page.PageName;
            retVal.Password = page.Password;
            retVal.IsPasswordProtected = page.IsPasswordProtected;

            foreach (var element in page.Elements)
            {
                if (element as HeaderViewModel != null)
                {
                    retVal._header.TitleProperty.Value = (element as HeaderViewModel).TitleProperty.Value;
                }
                else if (element as FooterViewModel != null)
                {
                    retVal._footer.R2TextProperty.Value = (element as FooterViewModel).R2TextProperty.Value;
                    retVal._footer.R3TextProperty.Value = (element as FooterViewModel).R3TextProperty.Value;
                    // A footer whose R4 button shows this fixed label keeps its
                    // alarm-visualisation label instead of copying the R4 text.
                    if ((element as FooterViewModel)._r4ButtonViewModel.DisplayedText == "Lbl_X#B_AlmVisu")
                    {
                        // special case the button is hardcoded with this unique variable
                        retVal._footer.LabelR4 = Business.Resources.Display.Label.Library.AlarmVisuButton;
                    }
                    else
                    {
                        retVal._footer.R4TextProperty.Value = (element as FooterViewModel).R4TextProperty.Value;
                    }
                }
                else if (element as ScrollPanelViewModel != null)
                {
                    var scrollElement = element as ScrollPanelViewModel;
                    // Rows are rebuilt in the panel's order, so each one's index matches the
                    // stored page.
                    for (int i = 0; scrollElement.ItemsCount > i; i++)
                    {
                        ScrollPanelObjectViewModel item = scrollElement.ScrollPanelObject(i);
                        retVal.AddItem(new CtrlTableItemTemplateMono(item, retVal));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Creates a new instance of a <see cref="CtrlTableItemTemplateMono"/> and adds it to the Grid
        /// </summary>
        /// <param name="variableValue">variable monitored</param>
        /// <param name="textOn">text when the variable is on</param>
        /// <param name="textOff">text when the variable is off</param>
        /// <param name="isLabel">determine if this value is a label(multilangue) or else only a value</param>
        public void AddCtrlTableMonoItem(string variableValue, string textOn, string textOff, bool isLabel)
        {
            var item = CreateItem(variableValue, textOn, textOff, isLabel);
            AddItem(item);
        }

        /// <summary>
        /// Creates a new instance of a <see cref="CtrlTableItemTemplateMono"/> and add it to the Grid into the defined index
        /// </summary>
        /// <param name="index">index where you want to set the item</param>
        /// <param name="variableValue">variable monitored</param>
        /// <param name="textOn">text when the variable is on</param>
        /// <param name="textOff">text when the variable is off</param>
        /// <param name="isLabel">determine if this value is a label(multilangue) or else only a value</param>
        public void InsertCtrlTableMonoItem(int index, string variableValue, string textOn, string textOff, bool isLabel)
        {
            var item = CreateItem(variableValue, textOn, textOff, isLabel);
            InsertItem(index, item);
        }



        /// <summary>
        /// Delete the item in the grid
        /// </summary>
        /// <param name="item">item to delete</param>
        public void DeleteItem(CtrlTableItemTemplateMono item)
        {
            // A null item is ignored so callers can pass the grid's current selection without
            // checking it first.
            if (item == null)
            {
                return;
            }

            _scrollPanel.RemoveScrollPanelObject(item);
        }

        /// <summary>
        /// Adds or update buttonR4 action to display Alarm visu
        /// </summary>
        public override void AddOrUpdateAlarmAction()
        {
            // Any existing Released event is removed before the alarm navigation is added again,
            // so repeated calls leave one R4 action. SingleOrDefault throws if more than one
            // Released event is present.
            if (_events.Any(item => item.Event == EventType.eReleased))
            {
                EventSelectorProperty alarmEvent = _events.SingleOrDefault(item => item.Event == EventType.eReleased);
                if (alarmEvent != null)
                {
                    _events.Remove(alarmEvent);
                }
            }

            _footer.LabelR4 = Business.Resources.Display.Label.Library.AlarmVisuButton;
            InitializeButtonR4();
        }

        #endregion Public methods

        #region Private methods

        private void InitializeScrollPanel()
        {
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
                FirstColumnAlignment = AlignmentType.eLeftHorizontal,
                IsSelectableInEditor = false
            };
            // The panel listens for user label changes, so the rows inside it can follow label
            // renames and deletions.
            _scrollPanel.SubscribeUserLabelsEvents();
            AddElement(_scrollPanel);
        }

        /// <summary>
        /// Initialized the eventSelector and the action MaskingAreaONOFF
        /// </summary>
        private void InitializeButtonR1()
        {
            // R1 fires on Opens and runs the masking-area ON/OFF function on the alarm area; the
            // indexed slots rely on the layout the action selector creates for a function.
            var eventR1 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.eOpens };
            var actionR1 = eventR1.SubProperties[0] as ActionSelectorProperty;

            if (actionR1 != null)
            {
                // Sets the function MaskingAreaONOFF
                actionR1.TypeAction = ActionType.eFunction;

                // this value is already set on creation if it is a function
                var comboBoxR1 = actionR1.Action[0] as ComboBoxProperty;
                if (comboBoxR1 != null)
                {
                    comboBoxR1.Value = FunctionType.eMaskingAreaONOFF;
                }

                // this value is already set on creation if it is a function
                var parameterR1 = actionR1.Action[1] as FunctionParameterSelectorProperty;
                if (parameterR1 != null)
                {
                    // The parameter type is set before its sub-property is read, since
                    // sub-property 0 is expected to belong to that parameter type.
                    parameterR1.Parameter = ContentType.eDisplayPageIndex;

                    // this value is already set on creation if it is a function
                    var comboBoxR4 = parameterR1.SubProperties[0] as ComboBoxProperty;
                    if (comboBoxR4 != null)
                    {
                        comboBoxR4.Value = FunctionType.eAlarmArea;
                    }
                }
            }

            _events.Add(eventR1);
        }

        /// <summary>
        /// Initialized the eventSelector and the action Navigation to DisPlayAlarm
        /// </summary>
        private void InitializeButtonR4()
        {
            // R4 fires on Released and navigates with no return to the fixed alarm page.
            var eventR4 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.eReleased };
            var actionR4 = eventR4.SubProperties[0] as ActionSelectorProperty;

            if (actionR4 != null)
            {
                actionR4.TypeAction = ActionType.eNavigateNoReturn;
                var comboBoxR4 = actionR4.Action[1] as ComboBoxProperty;
                if (comboBoxR4 != null)
                {
                    comboBoxR4.Value = "D#AlmV";
                }
            }

            _events.Add(eventR4);
        }

        /// <summary>
        /// Creates a new instance of a CtrlTableMonoItemTemplate
        /// </summary>
        /// <param name="variableValue">variable monitored</param>
        /// <param name="textOn">text when the variable is on</param>
        /// <param name="textOff">text when the variable is off</param>
        /// <param name="isLabel">determine if this value is a label(multilangue) or else only a value</param>
        private CtrlTableItemTemplateMono CreateItem(string variableValue, string textOn, string textOff, bool isLabel)
        {
            var item = new CtrlTableItemTemplateMono(this, isLabel)
            {
                VariableMonitored = variableValue,
                TextOnText = textOn,
                TextOffText = textOff,
            };

            return item;
        }

        /// <summary>
        /// Adds an item to the grid list
        /// </summary>
        /// <param name="obj">item to add</param>
        private void AddItem(CtrlTableItemTemplateMono obj)
        {
            _scrollPanel.AddScrollPanelObject(obj);
        }

        /// <summary>
        /// Adds an item to the grid list in a specific index
        /// </summary>
        /// <param name="index">index where you want to add</param>
        /// <param name="obj">item to add</param>
        private void InsertItem(int index, CtrlTableItemTemplateMono obj)
        {
            _scrollPanel.InsertScrollPanelObject(index, obj);
        }

        /// <summary>
        /// Converts the template into a displayPage
        /// </summary>
        /// <returns>DisplayPage elements</returns>
        public override DisplayPage ConvertToPage()
        {
            // An Appears event is added when the page is converted, unless the template already
            // has one.
            if (!_events.Any(item => item.Event == EventType.eAppears))
            {
                AddEventSelector(new KP_Action { Event = EventType.eAppears });
            }
            return new DisplayPage(this);
        }

        /// <summary>
        /// Forces the refreshing of items in scroll panel
        /// </summary>
        public void RefreshGrid()
        {
            // Raising VariableMonitored on each row makes bound views read it again and show its
            // current error state.
            foreach (ScrollPanelObjectViewModel item in _scrollPanel.Objects)
            {
                var ctrltableItem = item as CtrlTableItemTemplateMono;
                if (ctrltableItem != null)
                {
                    ctrltableItem.Refresh();
                }
            }
        }

        #endregion Private methods

        #region Internal classes

        public class CtrlTableItemTemplateMono : ScrollPanelObjectViewModel, IDataErrorInfo
        {
            #region Private var

            private FunctionViewModel _ternaryFunction;

            private bool _isLabel;

            private BoolProperty _isEditable;

            private string _variableMonitored;

            #endregion Private var

            #region Public Properties

            /// <summary>
            /// Gets the variable type allowed
            /// </summary>
            public DisplayVariableTypeAllowedEnum VariableTypeAllowed
            {
                get { return DisplayVariableTypeAllowedEnum.bit; }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is label
            /// </summary>
            public bool IsLabel
            {
                get
                {
                    return _isLabel;
                }

                set
                {
                    if (_isLabel != value)
                    {
                        _isLabel = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("IsLabel"));
                    }
                }
            }

            /// <summary>
            /// Gets the user label's key value pairs - if any. Otherwise returns an empty list.
            /// </summary>
            public List<KeyValuePair<string, string>> Values
            {
                get
                {
                    // In custom-text mode there are no user labels to offer, so a new empty list
                    // is returned each time.
                    if (!IsLabel)
                    {
                        return new List<KeyValuePair<string, string>>();
                    }

                    return UserLabelManagerViewModel.Instance.CurrentLanguagePairs;
                }
            }

            /// <summary>
            /// Gets or sets the text when is on. Choose between user label and customtext.
            /// </summary>
            public string TextOnText
            {
                get
                {
                    if (!IsLabel)
                    {
                        return BitOnText;
                    }

                    return BitOnLabel;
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

                    OnPropertyChanged(new PropertyChangedEventArgs("TextOnText"));
                }
            }

            /// <summary>
            /// Gets or sets the text when is off. Choose between user label and customtext.
            /// </summary>
            public string TextOffText
            {
                get
                {
                    if (!IsLabel)
                    {
                        return BitOffText;
                    }

                    return BitOffLabel;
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
            /// Gets or sets the data object for the text onLabel
            /// </summary>
            private DisplayDataObjectViewModel BitOnDataObject
            {
                // Slot 1 of the ternary function holds the ON text; it must be a
                // LabelTextViewModel when IsLabel is true and a CustomTextViewModel otherwise, or
                // the casting accessors below throw InvalidCastException.
                get { return _ternaryFunction[1].DataObject; }
                set { _ternaryFunction.SetParameter(1, value); }
            }

            /// <summary>
            /// Gets or sets the user label for text on
            /// </summary>
            private string BitOnLabel
            {
                get { return ((LabelTextViewModel)BitOnDataObject).Label; }
                set
                {
                    ((LabelTextViewModel)BitOnDataObject).Label = value;
                    BitOnDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// Gets or sets the user label for text on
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
            /// Gets or sets the data object for the text offLabel
            /// </summary>
            private DisplayDataObjectViewModel BitOffDataObject
            {
                // Slot 2 of the ternary function holds the OFF text, with the same type rule as
                // slot 1.
                get { return _ternaryFunction[2].DataObject; }
                set { _ternaryFunction.SetParameter(2, value); }
            }

            /// <summary>
            /// Gets or sets the user label for text off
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
            /// Gets or sets the user label for text off
            /// </summary>
            private string BitOffText
            {
                get { return ((CustomTextViewModel)BitOffDataObject).Text; }
                set
                {
                    ((CustomTextViewModel)BitOffDataObject).Text = value;
                    BitOffDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// Gets or sets the variable monitored
            /// </summary>
            public string VariableMonitored
            {
                // Read lazily from the second element the first time and cached; the setter below
                // replaces the cache.
                get { return _variableMonitored ?? (_variableMonitored = SecondElement.DisplayedText); }

                set
                {
                    // always set variable to uppercase
                    _variableMonitored = value.ToUpperInvariant();
                    // When the second element does not exist yet, only the cached name changes: no
                    // validation runs and no change is raised.
                    if (_secondElement != null)
                    {
                        if (DisplayValidationHelper.IsValidVariableType(_variableMonitored, VariableTypeAllowed))
                        {
                            DisplayValidationHelper.SetVariableValueComplex(_variableMonitored, _secondElement, "DisplayInvalidValue", false);
                        }
                        else
                        {
                            // A name that is not a bit variable is kept as an error parameter
                            // holding the raw text, so it can still be edited and the validator
                            // reports it under "DisplayInvalidValue".
                            _secondElement.SetDataObject(new ErrorParameterViewModel { Value = _variableMonitored, ErrorKey = "DisplayInvalidValue" });
                        }

                        _secondElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                        OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
                        // Raised so the binding reads IsEnableWriteAccessProperty again; that
                        // getter may clear WriteAccess when the new name is an input.
                        OnPropertyChanged(new PropertyChangedEventArgs("IsEnableWriteAccessProperty"));
                    }
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether the writing access it is enabled
            /// </summary>
            public bool WriteAccess
            {
                // A missing BoolProperty reads as no write access, and the setter then ignores the
                // value.
                get { return _isEditable != null && _isEditable.Value; }

                set
                {
                    if (_isEditable != null && _isEditable.Value != value)
                    {
                        _isEditable.Value = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("WriteAccess"));
                    }
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether the writeAccess is enabled
            /// </summary>
            public bool IsEnableWriteAccessProperty
            {
                get
                {
                    if (_variableMonitored != null)
                    {
                        // check startswith with invariant culture, case insensitive
                        var start = _variableMonitored.StartsWith("%I", true, CultureInfo.InvariantCulture);
                        if (start)
                        {
                            WriteAccess = false;
                        }

                        return !start;
                    }

                    // No variable name yet means write access stays disabled.
                    return false;
                }

                // The setter is empty on purpose; the property is only raised from
                // VariableMonitored so that the getter runs again.
                set
                {
                    // do nothing this property is only to close the circle when
                    // the user modify _variableMonitored
                }
            }

            #region Events

            /// <summary>
            /// Gets the event property.
            /// </summary>
            public ObservableCollection<EventSelectorProperty> Event
            {
                get { return _events; }
            }

            #endregion Events

            #endregion Public Properties

            #region Public events methods

            /// <summary>
            /// Modify the _ternaryfunction the container into the scroll panel
            /// </summary>
            private void SecondElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "DisplayedText":
                    case "ControlVariable":
                        if (sender is ContentSelectorProperty)
                        {
                            // The condition and the key each get their own copy of the selector's
                            // data object, so later edits to one of them never reach the others
                            // through a shared reference.
                            _ternaryFunction.SetParameter(0, _secondElement.DataObject.GetCopy());
                            _key.DataObject = _secondElement.DataObject.GetCopy();
                        }

                        break;
                }
            }

            /// <summary>
            /// Modify the _isEditable in scroll panel container
            /// </summary>
            private void IsEditable_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Check if the variable can be editble
                _isSelectable = _isEditable.Value;
                OnPropertyChanged(e);
            }

            /// <summary>
            /// Refreshes the grid in scroll panel container
            /// </summary>
            internal void Refresh()
            {
                OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
            }

            /// <summary>
            /// Called when [intl support changed].
            /// </summary>
            /// <param name="enable">if set to <c>true</c> [enable].</param>
            public override void UserLabelMultilingualSupportChanged(bool enable)
            {
                if (IsLabel == enable)
                {
                    // not changing the label type
                    return;
                }

                // IsLabel is switched before the slots are replaced; both texts are reset to
                // empty, so any earlier ON/OFF wording is lost on every switch between labels and
                // custom text.
                IsLabel = enable;
                if (IsLabel)
                {
                    var dataLabelOn = new LabelTextViewModel(string.Empty);
                    dataLabelOn.SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    _ternaryFunction.SetParameter(1, dataLabelOn);
                    var dataLabelOff = new LabelTextViewModel(string.Empty);
                    dataLabelOff.SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    _ternaryFunction.SetParameter(2, dataLabelOff);
                }
                else
                {
                    // Custom texts are limited to 40 characters, the same limit the new-item
                    // constructor uses.
                    _ternaryFunction.SetParameter(1, new CustomTextViewModel(string.Empty, 40));
                    _ternaryFunction.SetParameter(2, new CustomTextViewModel(string.Empty, 40));
                }
            }

            public override void UserLabelTranslationChanged(TranslationItemViewModelValueChangedEventArgs e)
            {
                // When a mnemonic is renamed, only texts that equal the old mnemonic follow it to
                // the new one; in custom-text mode this plain string compare can also match a
                // literal text that happens to be equal.
                if (e.IsChangingMnemonic)
                {
                    // variable changed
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
                    // value changed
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

            public override void UserLabelTranslationDeleted(TranslationItemViewModelValueDeletedEventArgs e)
            {
                // An empty or null deleted mnemonic is ignored, so texts that are already empty
                // are never matched and reset.
                if (string.IsNullOrEmpty(e.DeletedMnemonic))
                {
                    return;
                }

                // A text that uses the deleted mnemonic is cleared so it never points to a label
                // that no longer exists.
                if (TextOnText == e.DeletedMnemonic)
                {
                    TextOnText = string.Empty;
                }

                if (TextOffText == e.DeletedMnemonic)
                {
                    TextOffText = string.Empty;
                }
            }

            #endregion Public events methods

            #region CTOR

            /// <summary>
            /// Initializes a new instance of the <see cref="CtrlTableItemTemplateMono"/> class.
            /// </summary>
            /// <param name="obj">instance of scrollpanelObject</param>
            /// <param name="page">the associated page</param>
            public CtrlTableItemTemplateMono(ScrollPanelObjectViewModel obj, DisplayPage page) : base(obj)
            {
                Page = page;
                _hasKey = true;
                // Wraps the loaded function in a new FunctionViewModel and puts it back as the
                // first element, so all later parameter changes go through _ternaryFunction;
                // parameter 0 is the condition, 1 the ON text and 2 the OFF text.
                _ternaryFunction = new FunctionViewModel(_firstElement.DataObject as FunctionViewModel);
                _firstElement.DataObject = _ternaryFunction;

                // The item's label mode is read from the type stored in the loaded ON slot, not
                // from any flag; the OFF slot is assumed to hold the same type, and a mixed pair
                // would make the casts below throw.
                IsLabel = BitOnDataObject is LabelTextViewModel;
                if (IsLabel)
                {
                    ((LabelTextViewModel)BitOnDataObject).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    ((LabelTextViewModel)BitOffDataObject).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                }

                BitOnDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                BitOffDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _secondElement = new ContentSelectorProperty("ControlVariable", new List<ContentType> { ContentType.eDisplayedVariable, ContentType.eControlVariable });
                _secondElement.SetValidatorOwner(page, this);
                _secondElement.Parameter = _ternaryFunction[0].Parameter;
                _secondElement.SetDataObject(_ternaryFunction[0].DataObject);
                _secondElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _secondElement.PropertyChanged += new PropertyChangedEventHandler(SecondElement_PropertyChanged);
                // Runs the handler once by hand so the ternary condition and the key copy the
                // variable the row was loaded with before any user edit; without it they would
                // keep the stale loaded values until the selector first raises a change.
                SecondElement_PropertyChanged(_secondElement, new PropertyChangedEventArgs("ControlVariable"));
                // A loaded row starts with write access equal to its stored selectable state,
                // which keeps the two in step from the start.
                _isEditable = new BoolProperty("WriteAccess", _isSelectable);
                _isEditable.PropertyChanged += new PropertyChangedEventHandler(IsEditable_PropertyChanged);
                AddSubProperty(_isEditable);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="CtrlTableItemTemplateMono"/> class.
            /// </summary>
            /// <param name="page">page obj</param>
            /// <param name="isLabel">is label user otherwise not multilangue</param>
            public CtrlTableItemTemplateMono(DisplayPage page, bool isLabel) : base(DefaultComposition, true)
            {
                Page = page;
                _isLabel = isLabel;
                DisplayDataObjectViewModel onObject, offObject;
                if (isLabel)
                {
                    onObject = new LabelTextViewModel("ON");
                    ((LabelTextViewModel)onObject).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                    offObject = new LabelTextViewModel("OFF");
                    ((LabelTextViewModel)offObject).SetLabelValidationContext(UserLabelValidationContext.CtrlTable);
                }
                else
                {
                    onObject = new CustomTextViewModel("ON", 40);
                    offObject = new CustomTextViewModel("OFF", 40);
                }

                onObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                offObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _ternaryFunction = new FunctionViewModel(FunctionType.eTernary, null, onObject, offObject);
                _firstElement.DataObject = _ternaryFunction;
                _secondElement = new ContentSelectorProperty("ControlVariable", new List<ContentType> { ContentType.eDisplayedVariable, ContentType.eControlVariable });
                _secondElement.SetValidatorOwner(page, this);
                _secondElement.Parameter = ContentType.eVariable;
                _secondElement.PropertyChanged += new PropertyChangedEventHandler(SecondElement_PropertyChanged);
                // Runs the handler once by hand so the ternary condition and the key start from
                // the selector's initial data object instead of staying unset until the user picks
                // a variable.
                SecondElement_PropertyChanged(_secondElement, new PropertyChangedEventArgs("ControlVariable"));
                // A new row starts read only and not selectable, matching the false given to the
                // BoolProperty.
                _isEditable = new BoolProperty("WriteAccess", false);
                _isEditable.PropertyChanged += new PropertyChangedEventHandler(IsEditable_PropertyChanged);
                _isSelectable = false;
                AddSubProperty(_isEditable);
            }

            public string this[string name]
            {
                get
                {
                    var message = string.Empty;
                    switch (name)
                    {
                        case "VariableMonitored":
                            // Only the first message with error level is shown for the variable;
                            // warnings are ignored.
                            if (_secondElement != null && _secondElement.DataObject != null && _secondElement.DataObject.Messages.Count > 0)
                            {
                                DisplayMessage displayMessage = _secondElement.DataObject.Messages.FirstOrDefault(msg => msg.Level == DeviceMessageLevel.eError);
                                if (displayMessage != null)
                                {
                                    message = displayMessage.MessageContent;
                                }
                            }
                            break;

                        case "TextOnText":
                            if (BitOnDataObject != null)
                            {
                                message = DisplayValidatorManager.FindMessageLevelError(BitOnDataObject);
                            }

                            break;

                        case "TextOffText":
                            if (BitOffDataObject != null)
                            {
                                message = DisplayValidatorManager.FindMessageLevelError(BitOffDataObject);
                            }

                            break;
                    }

                    return message;
                }
            }

            public string Error
            {
                get
                {
                    // No item-level error is reported; errors are only given per property through
                    // the indexer.
                    return string.Empty;
                }
            }

            #endregion CTOR
        }

        #endregion Internal classes
    }
}
