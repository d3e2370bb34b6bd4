/*
 * Builds and edits a monitor display page: a header, a footer and one scroll panel whose rows each
 * show a description, a monitored variable and a display function for that variable. The
 * constructor lays out the panel with fixed geometry and adds identical OnLoaded and OnExit events
 * that call the monitor scroll-panel init function. LoadFromPage rebuilds a template from a saved
 * DisplayPage, and ConvertToPage turns it back into one. Each MonitorItemTemplate row keeps its
 * variable selector, the function parameter and the hex flag in step through property-changed
 * handlers. Rows report validation messages to bindings through IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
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
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Page template whose editable content is the single scroll panel; the header and footer come
    /// from the inherited _header and _footer fields, and events are collected in the inherited
    /// _events list.
    /// </summary>
    public class MonitorTemplate : EmptyTemplate, IGridTemplate
    {
        #region ConstValues [DefaultValues]
        /// <summary>
        /// Fixed layout of the panel: 238 wide from x = 1 and 115 high from y = 25, so it spans y
        /// 25 to 140. The second column starts at x 120 and the third at x 200, both inside the
        /// width, with five rows visible at once.
        /// </summary>
        private const Orientation DefaultOrientation        = Orientation.Vertical;
        private const int         DefaultTop                = 25;
        private const int         DefaultHeight             = 115;
        private const int         DefaultLeft               = 1;
        private const int         DefaultWidth              = 238;
        private const int         DefaultNbDisplayedElements= 5;
        private const bool        DefaultHasKey             = false;
        private const int         DefaultSecondPosition     = 120;
        private const int         DefaultThirdPosition      = 200;
        private const ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage;
        #endregion

        #region fields
        /// <summary>
        /// Holds every MonitorItemTemplate row; all add, insert, delete and refresh calls on rows
        /// go through this panel.
        /// </summary>
        private readonly ScrollPanelViewModel _scrollPanel;
        #endregion

        #region ctor
        public MonitorTemplate() : base(TemplateType.Monitor)
        {
            // Raised for the whole of construction and cleared just before the user-label
            // subscription at the end, so the setup of elements and events happens with the flag
            // set.
            _pageLoading = true;

            // Buttons
            _footer.LabelR1 = Library.Edit;

            // Panel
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
                ThirdElementPosition = DefaultThirdPosition,
                SecondElementPosition = DefaultSecondPosition,
                FirstColumnAlignment = AlignmentType.Left,
                SecondColumnAlignment = AlignmentType.Center,
                ThirdColumnAlignment = AlignmentType.Right,
                IsSelectableInEditor = false,
            };

            // The panel is subscribed to user-label events before it is added to the page, so it
            // receives label changes from the moment it exists.
            _scrollPanel.SubscribeUserLabelsEvents();
            AddElement(_scrollPanel);

            // normal mode
            var onLoaded = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnLoaded };
            // Each cast below uses `as` with a null check; if the property tree does not have the
            // expected shape, the step is skipped and the event is still added with whatever
            // defaults it had.
            var actionSelector = onLoaded.SubProperties[0] as ActionSelectorProperty;
            if (actionSelector != null)
            {
                // The Action slots are read only after TypeAction is set to Function. The code
                // expects a function combo at index 0 and parameter selectors at indexes 1 and 2.
                actionSelector.TypeAction = ActionType.Function;
                var comboBoxFunction = actionSelector.Action[0] as ComboBoxProperty;
                if (comboBoxFunction != null)
                {
                    comboBoxFunction.Value = FunctionType.InitMonitorScrollPanel2;
                }

                // Both parameter slots are turned into nested function calls. The selector at
                // Action[1] reads a variable from the list, and the one at Action[2] refreshes the
                // monitor scroll panel.
                var functionParameter0 = actionSelector.Action[1] as FunctionParameterSelectorProperty;
                if (functionParameter0 != null)
                {
                    functionParameter0.Parameter = ContentType.Function;
                    var comboBoxFunctionParameter0 = functionParameter0.SubProperties[0] as ComboBoxProperty;
                    if (comboBoxFunctionParameter0 != null)
                    {
                        comboBoxFunctionParameter0.Value = FunctionType.ReadVariableFromList;
                    }
                }

                var functionParameter2 = actionSelector.Action[2] as FunctionParameterSelectorProperty;
                if (functionParameter2 != null)
                {
                    functionParameter2.Parameter = ContentType.Function;
                    var comboBoxFunction2 = functionParameter2.SubProperties[0] as ComboBoxProperty;
                    if (comboBoxFunction2 != null)
                    {
                        comboBoxFunction2.Value = FunctionType.RefreshMonitorScrollPanel;
                    }
                }
            }
            // The OnLoaded event is stored before OnExit, which is built the same way just below.
            _events.Add(onLoaded);

            // Configured exactly like OnLoaded: same function and same two nested parameter
            // functions. The two blocks are separate copies, so a change to one call has to be
            // repeated in the other.
            var onExit = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnExit };
            var actionExitSelector = onExit.SubProperties[0] as ActionSelectorProperty;
            if (actionExitSelector != null)
            {
                actionExitSelector.TypeAction = ActionType.Function;
                var comboBoxFunction = actionExitSelector.Action[0] as ComboBoxProperty;
                if (comboBoxFunction != null)
                {
                    comboBoxFunction.Value = FunctionType.InitMonitorScrollPanel2;
                }

                var functionParameter0 = actionExitSelector.Action[1] as FunctionParameterSelectorProperty;
                if (functionParameter0 != null)
                {
                    functionParameter0.Parameter = ContentType.Function;
                    var comboBoxFunctionParameter0 = functionParameter0.SubProperties[0] as ComboBoxProperty;
                    if (comboBoxFunctionParameter0 != null)
                    {
                        comboBoxFunctionParameter0.Value = FunctionType.ReadVariableFromList;
                    }
                }

                var functionParameter2 = actionExitSelector.Action[2] as FunctionParameterSelectorProperty;
                if (functionParameter2 != null)
                {
                    functionParameter2.Parameter = ContentType.Function;
                    var comboBoxFunction2 = functionParameter2.SubProperties[0] as ComboBoxProperty;
                    if (comboBoxFunction2 != null)
                    {
                        comboBoxFunction2.Value = FunctionType.RefreshMonitorScrollPanel;
                    }
                }
            }
            _events.Add(onExit);
            CreateFreeEventSelector(false, true, true, true);
            SetCleanValidatorOwner(this, this, ApplicationOwnerType.Page);

            _pageLoading = false;

            // The page subscribes to user-label events only after the loading flag has been
            // cleared.
            SubscribeUserLabelsEvents();
        }
        #endregion

        #region static methods
        /// <summary>
        /// Returns null unless the page is a Monitor template with exactly three elements, one of
        /// them a scroll panel. A fresh template is built, so its default OnLoaded and OnExit
        /// events are present before the saved free events, name, password and read-only state are
        /// copied onto it.
        /// </summary>
        public static MonitorTemplate LoadFromPage(DisplayPage page)
        {
            if (page.TemplateId != TemplateType.Monitor) return null;
            if (page.CountElements != 3) return null;
            if (!page.Elements.Any(elt => elt is ScrollPanelViewModel)) return null;

            // Load basic data
            var result = new MonitorTemplate();
            result.LoadFreeEvents(page);
            result.IsReadOnly = page.IsReadOnly;
            result.PageName = page.PageName;
            result.Password = page.Password;
            result.IsPasswordProtected = page.IsPasswordProtected;

            // can be Title or ScrollPanel
            foreach (var obj in page.Elements)
            {
                if (obj is HeaderViewModel)
                {
                    result._header.TitleProperty.Value = ((HeaderViewModel)obj).TitleProperty.Value;
                }
                else if (obj is FooterViewModel)
                {
                    // When the saved footer's R2 button shows that fixed text, the localized
                    // alarm-visualisation label is restored instead of copying the R2 text
                    // property. The R3 and R4 texts are copied in both cases.
                    if (((FooterViewModel)obj)._r2ButtonViewModel.DisplayedText == "Lbl_X#B_AlmVisu")
                    {
                        result._footer.LabelR2 = Library.AlarmVisuButton;
                    }
                    else
                    {
                        result._footer.R2TextProperty.Value = ((FooterViewModel)obj).R2TextProperty.Value;
                    }
                    result._footer.TextR3 = ((FooterViewModel)obj).TextR3;
                    result._footer.TextR4 = ((FooterViewModel)obj).TextR4;
                }
                else if (obj is ScrollPanelViewModel)
                {
                    var scroll = (ScrollPanelViewModel)obj;
                    // Each saved row is wrapped with the copy constructor, with the new template
                    // as its page, and appended in index order, so the saved row order is kept.
                    for (int i = 0; i < scroll.ItemsCount; i++)
                    {
                        var item = scroll.ScrollPanelObject(i);
                        result.AddItem(new MonitorItemTemplate(item, result));
                    }
                }
            }

            return result;
        }
        #endregion

        #region Method
        /// <summary>
        /// Creates a new row and appends it at the end of the panel; InsertMonitorItemTemplate
        /// below places it at a given index instead.
        /// </summary>
        public void AddMonitorItemTemplate(string variableValue, string description, bool isLabel)
        {
            var item = CreateItem(variableValue, description, isLabel);

            AddItem(item);
        }

        public void InsertMonitorItemTemplate(int index, string variableValue, string description, bool isLabel)
        {
            var item = CreateItem(variableValue, description, isLabel);

            InsertItem(index, item);
        }

        /// <summary>
        /// The index goes straight to the panel; how an out-of-range index is handled is left to
        /// InsertScrollPanelObject.
        /// </summary>
        public void InsertItem(int index, MonitorItemTemplate obj)
        {
            _scrollPanel.InsertScrollPanelObject(index, obj);
        }

        public void DeleteItem(MonitorItemTemplate item)
        {
            // A null item is ignored rather than passed on to the panel.
            if (item == null) return;

            _scrollPanel.RemoveScrollPanelObject(item);
        }

        /// <summary>
        /// Replaces any existing OnAlarm event with one that navigates to the alarm page and clears
        /// navigation history, and sets the footer's R2 label to the alarm button. Calling it again
        /// replaces the event rather than adding a second one. SingleOrDefault throws if the list
        /// already holds more than one OnAlarm event.
        /// </summary>
        public override void AddOrUpdateAlarmAction()
        {
            if (_events.Any(item => item.Event == EventType.OnAlarm))
            {
                var selectedDescription = _events.SingleOrDefault(item => item.Event == EventType.OnAlarm);
                if (selectedDescription != null)
                {
                    _events.Remove(selectedDescription);
                }
            }

            _footer.LabelR2 = Library.AlarmVisuButton;

            var keyPadNavigation = new KP_Navigation { History = NavigationHistoryType.Clear, Name = "D#AlmV" };

            var action = new EventSelectorProperty(new KP_Action { Event = EventType.OnAlarm, DoAction = keyPadNavigation }, true);
            var actionSelector = action.SubProperties[0] as ActionSelectorProperty;
            if (actionSelector != null)
            {
                // The navigation target combo at Action[1] is given the page name, so the editor
                // shows the same target that the KP_Navigation action carries.
                var doCC = actionSelector.Action[1] as ComboBoxProperty;
                if (doCC != null)
                {
                    doCC.Value = keyPadNavigation.Name;
                }
            }

            _events.Add(action);
        }
        #endregion

        #region Private Method

        private MonitorItemTemplate CreateItem(string variableValue, string description, bool isLabel)
        {
            return new MonitorItemTemplate(this, description, isLabel, variableValue);
        }

        private void AddItem(MonitorItemTemplate obj)
        {
            _scrollPanel.AddScrollPanelObject(obj);
        }
        #endregion

        #region override
        /// <summary>
        /// Adds an event selector for an action with no event before the page is built from this
        /// template's current state.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            AddEventSelector(new KP_Action { Event = EventType.None });
            return new DisplayPage(this);
        }

        /// <summary>
        /// The panel is disposed before the base class, and the null check covers the case where
        /// construction did not get as far as creating it.
        /// </summary>
        public override void Dispose()
        {
            if (_scrollPanel != null)
            {
                _scrollPanel.Dispose();
            }
            base.Dispose();
        }
        #endregion

        #region IGridTemplate implementation

        /// <summary>
        /// Refresh all the description label from user pairs.
        /// </summary>
        public void RefreshGrid()
        {
            // Only MonitorItemTemplate rows are refreshed; any other objects in the panel are
            // skipped. Each refresh re-raises VariableMonitored so that bindings read the value
            // and its validation message again.
            foreach (var obj in _scrollPanel.Objects)
            {
                var monitorItemTemplate = obj as MonitorItemTemplate;

                if (monitorItemTemplate != null)
                {
                    monitorItemTemplate.Refresh();
                }
            }
        }

        #endregion

        /// <summary>
        /// One row of the monitor panel. The first element is the description (plain text or
        /// multilingual label). The second is the monitored variable, restricted to Variable or
        /// HexVariable content. The third is the display function, whose first parameter is kept as
        /// a copy of the variable.
        /// </summary>
        public class MonitorItemTemplate : ScrollPanelObjectViewModel, IDataErrorInfo
        {
            #region fields

            /// <summary>
            /// Backs WriteAccess; every change is mirrored into the inherited _isSelectable by
            /// IsEditable_PropertyChanged.
            /// </summary>
            private BoolProperty _isEditable;
            /// <summary>
            /// Upper-cased variable text. It stays null until the setter runs or the getter derives
            /// it from the second element, and after that it is cached.
            /// </summary>
            private string _variableMonitored;

            #endregion

            #region Ctor

            /// <summary>
            /// Rebuilds a row from a saved panel object. It keeps the saved description and its
            /// content type and wraps the saved variable in a fresh selector. The third element is
            /// forced to the monitor display function, and the saved hex flag is carried into the
            /// copied function parameter. If either hex flag cannot be found, the constructor
            /// returns early and leaves the third element's parameter as copied by the base
            /// constructor.
            /// </summary>
            public MonitorItemTemplate(ScrollPanelObjectViewModel obj, DisplayPage page) : base(obj)
            {
                Page = page;

                _firstElement.Parameter = obj.FirstElement.TypeContent;
                DescriptionDataObject = obj.FirstElement;

                if (obj.FirstElement.TypeContent == ContentType.Text || obj.FirstElement.TypeContent == ContentType.Label)
                {
                    IsLabel = obj.FirstElement.TypeContent == ContentType.Label;

                    if (IsLabel)
                    {
                        ((LabelTextViewModel)DescriptionDataObject).SetLabelValidationContext(UserLabelValidationContext.Monitor);
                    }
                }

                DescriptionDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _secondElement = new ContentSelectorProperty("MonitorVariable", 
                            new List<ContentType> { ContentType.Variable , ContentType.HexVariable });
                _secondElement.SetValidatorOwner(Page, this);
                _secondElement.SetDataObject(obj.SecondElement);
                _secondElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                _secondElement.PropertyChanged += SecondElement_PropertyChanged;

                // The saved selectability, copied by base(obj), becomes the row's initial
                // WriteAccess.
                _isEditable = new BoolProperty("WriteAccess", _isSelectable);
                _isEditable.PropertyChanged += IsEditable_PropertyChanged;
                AddSubProperty(_isEditable);

                _thirdElement.Value = ContentType.Function;

                if (_thirdElement.DataObject is FunctionViewModel)
                {
                    ((FunctionViewModel)_thirdElement.DataObject).Id = FunctionType.MonitorItemScrollPanel;
                    // A copy is used so that the function parameter and the variable selector do
                    // not share one data object; only the copy gets the saved hex flag.
                    var secondElementDataObjectCopy = _secondElement.DataObject.GetCopy();
                    var hexFlagProperty = secondElementDataObjectCopy.FirstOrDefault(p => p.Name == "HexFlag") as BoolProperty;
                    if (hexFlagProperty == null)
                    {
                        return;
                    }
                    var thirdElementFlagProperty = GetHexaFlagBoolProperty(obj.ThirdElement as FunctionViewModel);
                    if (thirdElementFlagProperty == null)
                    {
                        return;
                    }
                    hexFlagProperty.Value = thirdElementFlagProperty.Value;
                    ((FunctionViewModel)_thirdElement.DataObject).SetParameter(0, secondElementDataObjectCopy);
                }
            }

            /// <summary>
            /// Creates a new row from editor input: the description becomes a label or a plain text
            /// according to isLabel, the selector starts as a plain Variable, and WriteAccess
            /// starts off.
            /// </summary>
            public MonitorItemTemplate(DisplayPage page, string text, bool isLabel, string variableValue) : base(ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage, false)
            {
                Page = page;
                IsLabel = isLabel;

                if (IsLabel)
                {
                    _firstElement.Value = ContentType.Label;
                    DescriptionDataObject = new LabelTextViewModel(text);
                    ((LabelTextViewModel)DescriptionDataObject).SetLabelValidationContext(UserLabelValidationContext.Monitor);
                }
                else
                {
                    _firstElement.Value = ContentType.Text;
                    DescriptionDataObject = new CustomTextViewModel(text, 40);
                }

                DescriptionDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);

                _secondElement = new ContentSelectorProperty("MonitorVariable",
                            new List<ContentType> {ContentType.Variable, ContentType.HexVariable});
                _secondElement.SetValidatorOwner(Page, this);
                _secondElement.Parameter = ContentType.Variable;

                _secondElement.PropertyChanged += SecondElement_PropertyChanged;

                _isEditable = new BoolProperty("WriteAccess", false);
                _isEditable.PropertyChanged += IsEditable_PropertyChanged;
                // Kept false to match the initial WriteAccess value of false.
                _isSelectable = false;

                AddSubProperty(_isEditable);

                _thirdElement.Value = ContentType.Function;

                if (_thirdElement.DataObject is FunctionViewModel)
                {
                    ((FunctionViewModel)_thirdElement.DataObject).Id = FunctionType.MonitorItemScrollPanel;

                    ((FunctionViewModel) _thirdElement.DataObject).SetParameter(0, _secondElement.DataObject.GetCopy());
                }

                // Set last, because the setter needs Page and _secondElement to be ready and does
                // nothing to the selector while _secondElement is null.
                VariableMonitored = variableValue;
            }

            #endregion

            #region properties

            public bool IsLabel { get; set; }

            /// <summary>
            /// For label rows, returns the current language's pairs from the user label manager;
            /// text rows get a new empty list on each read.
            /// </summary>
            public List<KeyValuePair<string, string>> Values
            {
                get
                {
                    if (IsLabel)
                    {
                        // Manage multilingual support
                        return UserLabelManagerViewModel.Instance.CurrentLanguagePairs;
                    }

                    return new List<KeyValuePair<string, string>>();
                }
            }            

            /// <summary>
            /// Reads or writes the label mnemonic or the plain text depending on IsLabel; a write
            /// also raises DisplayedName. IsLabel must match the type of the first element's data
            /// object, or the casts in DescriptionLabel and DescriptionText throw
            /// InvalidCastException.
            /// </summary>
            public string Description
            {
                get { return IsLabel ? DescriptionLabel : DescriptionText; }
                set
                {
                    if (IsLabel)
                    {
                        DescriptionLabel = value;
                    }
                    else
                    {
                        DescriptionText = value;
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs("Description"));
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayedName"));

                }
            }

            /// <summary>
            /// Thin alias for the first element's data object, so swapping the description object
            /// goes through SetDataObject.
            /// </summary>
            private DisplayDataObjectViewModel DescriptionDataObject
            {
                get { return _firstElement.DataObject; }
                set { _firstElement.SetDataObject(value); }
            }

            private string DescriptionLabel
            {
                get { return ((LabelTextViewModel)DescriptionDataObject).Label; }
                set
                {
                    ((LabelTextViewModel) DescriptionDataObject).Label = value;
                    // The validator owner is set again after each edit, and the same is done for
                    // plain text below.
                    DescriptionDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);

                }
            }

            private string DescriptionText
            {
                get { return ((CustomTextViewModel)DescriptionDataObject).Text; }
                set { 
                    ((CustomTextViewModel)DescriptionDataObject).Text = value;
                    DescriptionDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            /// <summary>
            /// The first read with no cached value derives the text from the second element's
            /// DisplayedText; in hex mode the first two characters are dropped. The result is then
            /// cached until the setter runs. The setter upper-cases its input, so a null value
            /// throws. Valid variables go through the helper; invalid ones are stored as an error
            /// parameter with the "DisplayInvalidValue" key so the error shows in the row.
            /// </summary>
            public string VariableMonitored
            {
                get
                {
                    return _variableMonitored ?? (_variableMonitored = IsHexa ? SecondElement.DisplayedText.Substring(2) : SecondElement.DisplayedText);
                }

                set
                {
                    _variableMonitored = value.ToUpperInvariant();
                    if (_secondElement != null)
                    {

                        if (DisplayValidationHelper.IsValidVariableType(_variableMonitored, DisplayVariableTypeAllowedEnum.all))
                        {
                            DisplayValidationHelper.SetVariableValueComplex(_variableMonitored, _secondElement, "DisplayInvalidValue", false);
                        }
                        else
                        {
                            _secondElement.SetDataObject(new ErrorParameterViewModel
                            {
                                Value = _variableMonitored,
                                ErrorKey = "DisplayInvalidValue",
                            });
                        }

                        _secondElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                        OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
                        // The enablement of both hex and write access depends on the variable
                        // prefix, so both are re-raised with the variable.
                        OnPropertyChanged(new PropertyChangedEventArgs("IsEnableIsHexaProperty"));
                        OnPropertyChanged(new PropertyChangedEventArgs("IsEnableWriteAccessProperty"));

                    }
                }
            }

            /// <summary>
            /// Reads the HexFlag boolean in the second element's properties; false when the element
            /// or flag is missing. The setter changes the function parameter's flag and raises
            /// IsHexa only when the selector's flag exists and actually changed. This keeps the two
            /// flags equal.
            /// </summary>
            public bool IsHexa
            {
                get
                {
                    if (SecondElement == null) return false;
                    var propertyParameter = SecondElement.FirstOrDefault(p => p.Name == "HexFlag") as BoolProperty;
                    return propertyParameter != null && propertyParameter.Value;
                }
                set
                {
                    if (SecondElement == null)
                    {
                        return;
                    }
                    var secondElementBoolProperty = SecondElement.FirstOrDefault(p => p.Name == "HexFlag") as BoolProperty;
                    if (!TryToSetIsHexaValue(secondElementBoolProperty, value))
                    {
                        return;
                    }
                    var thirdElementBoolProperty = GetHexaFlagBoolProperty(ThirdElement as FunctionViewModel);
                    TryToSetIsHexaValue(thirdElementBoolProperty, value);
                    OnPropertyChanged(new PropertyChangedEventArgs("IsHexa"));
                }
            }

            /// <summary>
            /// False when there is no backing property. A write that matches the current value is
            /// dropped, so no notification is raised.
            /// </summary>
            public bool WriteAccess
            {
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
            
            #endregion

            #region Ihm Hmi properties

            /// <summary>
            /// True only for word or double-word variables: %IW, %QW, %MW, %MD, %KW and %SW,
            /// matched without regard to case. For example, "%MW5" gives true, while "%MW5:X3"
            /// gives false because it contains X (the setter upper-cases, so a lowercase x also
            /// counts). The empty setter exists for two-way bindings.
            /// </summary>
            public bool IsEnableIsHexaProperty
            {
                get
                {
                    if (_variableMonitored != null)
                    {
                        if (_variableMonitored.StartsWith("%IW", true, CultureInfo.InvariantCulture)  
                            || _variableMonitored.StartsWith("%QW", true, CultureInfo.InvariantCulture) 
                            || (_variableMonitored.StartsWith("%MW", true, CultureInfo.InvariantCulture) && !_variableMonitored.Contains("X")) 
                            || _variableMonitored.StartsWith("%MD", true, CultureInfo.InvariantCulture) 
                            || _variableMonitored.StartsWith("%KW", true, CultureInfo.InvariantCulture)  
                            || _variableMonitored.StartsWith("%SW", true, CultureInfo.InvariantCulture))
                        {
                            return true;
                        }
                        return false;
                    }

                    return false;
                }
                set {  }
            }

            /// <summary>
            /// Inputs %IW, constants %KW and %QWS outputs are treated as read-only. For example,
            /// "%KW2" returns false, while "%QW1" returns true because only %QWS is excluded.
            /// Reading the getter also clears WriteAccess for a read-only variable, so it changes
            /// state whenever a binding reads it after VariableMonitored is set.
            /// </summary>
            public bool IsEnableWriteAccessProperty
            {
                get
                {
                    if (_variableMonitored != null)
                    {
                        var old = _variableMonitored.StartsWith("%IW", true, CultureInfo.InvariantCulture)
                             || _variableMonitored.StartsWith("%QWS", true, CultureInfo.InvariantCulture)
                             || _variableMonitored.StartsWith("%KW", true, CultureInfo.InvariantCulture);

                        if (old && WriteAccess)
                        {
                            WriteAccess = false;
                        }

                        return !old;
                    }

                    return false;
                }
                set {  }
            }

            #endregion

            #region Private methods

            /// <summary>
            /// Finds the first parameter selector in the function and returns its data object's
            /// HexFlag; null when the function, the selector or the flag is missing.
            /// </summary>
            private static BoolProperty GetHexaFlagBoolProperty(FunctionViewModel functionViewModel)
            {
                if (functionViewModel == null)
                {
                    return null;
                }
                var functionParameterSelectorProperty = functionViewModel.FirstOrDefault(item => item is FunctionParameterSelectorProperty) as FunctionParameterSelectorProperty;
                if (functionParameterSelectorProperty == null)
                {
                    return null;
                }
                return functionParameterSelectorProperty.DataObject.FirstOrDefault(item => item.Name == "HexFlag") as BoolProperty;
            }

            /// <summary>
            /// Returns true only when the flag exists and its value actually changed; IsHexa relies
            /// on this to skip redundant updates and notifications.
            /// </summary>
            private static bool TryToSetIsHexaValue(BoolProperty hexaFlagBoolProperty, bool value)
            {
                if (hexaFlagBoolProperty == null)
                {
                    return false;
                }
                if (hexaFlagBoolProperty.Value == value)
                {
                    return false;
                }
                hexaFlagBoolProperty.Value = value;
                return true;
            }

            #endregion

            #region Methods
            /// <summary>
            /// Re-raises VariableMonitored only; the cached value itself is not recomputed.
            /// </summary>
            internal void Refresh()
            {
                OnPropertyChanged(new PropertyChangedEventArgs("VariableMonitored"));
            }

            #endregion

            #region UserLabels
            // R11: Multilingual Management

            /// <summary>
            /// Invoked when the value of an UserLabel has changed (property UserLabel.IsEnable).
            /// </summary>
            /// <param name="enable"></param>
            public override void UserLabelMultilingualSupportChanged(bool enable)
            {
                // Does nothing when the row is already in the requested mode. Otherwise it
                // replaces the description with an empty object of the new kind, so the previous
                // text or mnemonic is not carried over.
                if(IsLabel == enable) return;

                IsLabel = enable;

                if (enable)
                {
                    _firstElement.Value = ContentType.Label;
                    DescriptionDataObject = new LabelTextViewModel(string.Empty);
                    ((LabelTextViewModel)DescriptionDataObject).SetLabelValidationContext(UserLabelValidationContext.Monitor);
                }
                else
                {
                    _firstElement.Value = ContentType.Text;
                    DescriptionDataObject = new CustomTextViewModel(string.Empty, 40);
                }

                DescriptionDataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
            }

            /// <summary>
            /// Invoked when one user translation has changed
            /// (property UserLabelTranslationValue.Mnemonic / UserLabelTranslationValue.Value).
            /// </summary>
            /// <param name="e"></param>
            public override void UserLabelTranslationChanged(TranslationItemViewModelValueChangedEventArgs e)
            {
                // A mnemonic rename is followed only when the row's description equals the old
                // mnemonic. A value change for the current mnemonic only re-registers the
                // validator so its message is recomputed.
                if (e.IsChangingMnemonic
                     && Description == e.MnemonicOld)
                {
                    Description = e.MnemonicNew;
                }
                else if (e.IsChangingValue
                         && Description == e.MnemonicNew)
                {
                    _firstElement.DataObject.SetCleanValidatorOwner(Page, this, ApplicationOwnerType.Items);
                }
            }

            public override void UserLabelTranslationDeleted(TranslationItemViewModelValueDeletedEventArgs e)
            {
                // An empty deleted mnemonic is ignored, so rows whose description is already empty
                // are not matched.
                if (string.IsNullOrEmpty(e.DeletedMnemonic)) return;

                if (Description == e.DeletedMnemonic)
                {
                    Description = string.Empty;
                }
            }
            #endregion

            #region private methods
            /// <summary>
            /// When the selector's displayed text or variable changes, the function's first
            /// parameter is replaced with a fresh copy of the selector's data object, or with null
            /// when there is none. The copy keeps the two independent.
            /// </summary>
            void SecondElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "DisplayedText":
                    case "MonitorVariable":
                        if (!(sender is ContentSelectorProperty) || !(_thirdElement.DataObject is FunctionViewModel))
                        {
                            return;
                        }

                        var newItem = _secondElement.DataObject != null ? _secondElement.DataObject.GetCopy() : null;
                        ((FunctionViewModel)_thirdElement.DataObject).SetParameter(0, newItem);
                        break;
                }
            }

            /// <summary>
            /// Mirrors the write-access flag into _isSelectable and forwards the BoolProperty's own
            /// change event to listeners of the row.
            /// </summary>
            void IsEditable_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {

                _isSelectable = _isEditable.Value;
                OnPropertyChanged(e);
            }
            #endregion

            #region IDataErrorInfo

            /// <summary>
            /// Returns the validator message for the VariableMonitored and Description columns from
            /// their data objects. Any other column, or a missing element or data object, gives an
            /// empty string.
            /// </summary>
            public string this[string name]
            {
                get
                {
                    var result = string.Empty;
                    switch (name)
                    {
                        case "VariableMonitored":
                            if (_secondElement != null && _secondElement.DataObject != null)
                            {
                                result = DisplayValidatorManager.FindMessageLevelError(_secondElement.DataObject);
                            }
                            break;
                        case "Description" :
                            if (_firstElement != null && _firstElement.DataObject != null)
                            {
                                result = DisplayValidatorManager.FindMessageLevelError(_firstElement.DataObject);
                            }
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Row-level error is always empty; messages are reported per column through the
            /// indexer.
            /// </summary>
            public string Error { get { return string.Empty; } }

            #endregion
        }
    }
}
