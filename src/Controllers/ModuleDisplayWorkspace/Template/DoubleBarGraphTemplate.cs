/*
 * Builds a display page with two full-width horizontal bar graphs stacked one above the other.
 * Each graph is set up through its own properties: a value variable, a unit text, a minimum, a
 * maximum and an edit flag. Their PropertyChanged handlers copy the current data object into that
 * graph box's ValueGraphViewModel. The public constructor runs InitOne, then InitTwo, and then
 * adds the default events. LoadFromPage rebuilds a template from a saved DisplayPage. Switching an
 * edit flag on adds an R3 or R4 data-entry event whose parameters follow the value variable, and
 * switching it off removes those events.
 */
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using System;
using System.Collections.Generic;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class DoubleBarGraphTemplate : EmptyTemplate
    {
        /// <summary>
        /// Names given to the property objects created in InitOne and InitTwo. Suffix 1 belongs to
        /// the upper graph and suffix 2 to the lower graph.
        /// </summary>
        public const string Graph1 = "GraphValue1";
        public const string Graph2 = "GraphValue2";

        public const string Unit1 = "Unit1";
        public const string Unit2 = "Unit2";

        public const string Min1 = "Min1";
        public const string Min2 = "Min2";

        public const string Max1 = "Max1";
        public const string Max2 = "Max2";

        public const string Edit1 = "Edit1";
        public const string Edit2 = "Edit2";

        /// <summary>
        /// Prefix removed from a value's displayed text before it is stored in the hidden text
        /// property. Only the first occurrence is removed, so "0x1A" becomes "1A" and text without
        /// the prefix is kept unchanged.
        /// </summary>
        private const string HexFlagStr = "0x";

        // ReSharper disable once FunctionComplexityOverflow
        public DoubleBarGraphTemplate()
            : this(TemplateType.T02DoubleBarGraph)
        {
            // Graph 1 is built and added before graph 2, so the element list holds the upper box
            // first. LoadFromPage relies on that order when it meets the first value graph.
            InitOne();
            InitTwo();

            // you can put your events here
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.R5Long }) { Event = EventType.R5Long, Action = new FunctionViewModel(FunctionType.AlarmView) });

            // Free event selectors are created after the fixed R5Long alarm event, so that event
            // is already in _events by then.
            CreateFreeEventSelector(false, false, true, true);

            SetCleanValidatorOwner(this, this, ApplicationOwnerType.Page);

            ((ValueGraphViewModel)_graphBox1.DataObject).Graph = Entities.Display.NavigationStuffActionFile.Enum.Graph.Horizontal;
            ((ValueGraphViewModel)_graphBox2.DataObject).Graph = Entities.Display.NavigationStuffActionFile.Enum.Graph.Horizontal;

            // Runs last, after both graphs, the events and the validator owner are set up.
            SubscribeUserLabelsEvents();
        }

        /// <summary>
        /// Returns null when the page was saved from another template type. Otherwise it starts
        /// from a freshly built template, with its defaults and default events, and overwrites it
        /// with the page's content.
        /// </summary>
        public static DoubleBarGraphTemplate LoadFromPage(DisplayPage page)
        {
            if (page.TemplateId != TemplateType.T02DoubleBarGraph)
            {
                return null;
            }

            var template = new DoubleBarGraphTemplate();

            // R1 > R1 Access
            template._edit1.Value = false;
            // Edit 1 ends up on exactly when the saved page holds at least one R3 event, because
            // R3 is where the R1 data-entry action is stored. Several R3 events just set true more
            // than once.
            foreach (var evt in page.Events)
            {
                if (evt.Event == EventType.R3)
                {
                    template._edit1.Value = true;
                }
            }

            // R2 > R2 Access
            template._edit2.Value = false;
            // The same rule for edit 2, keyed on R4 events.
            foreach (var evt in page.Events)
            {
                if (evt.Event == EventType.R4)
                {
                    template._edit2.Value = true;
                }
            }

            // Free events are loaded after both edit flags have been set from the saved events.
            template.LoadFreeEvents(page);

            // Page-level settings are copied as they are, with no checks.
            template.IsReadOnly = page.IsReadOnly;
            template.PageName = page.PageName;
            template.Password = page.Password;
            template.IsPasswordProtected = page.IsPasswordProtected;

            ValueGraphViewModel graph;
            var firstValueGraph = false;
            // Elements are handled in saved order, and one element may match more than one of the
            // type tests below.
            foreach (var displayGraphicObject in page.Elements)
            {
                if (displayGraphicObject is HeaderViewModel)
                {
                    template._header.TitleProperty.Value = (displayGraphicObject as HeaderViewModel).TitleProperty.Value;
                }

                if (displayGraphicObject is FooterViewModel)
                {
                    // When the saved R3 text is the alarm view label key, the alarm visu label is
                    // restored. Any other text is copied as plain R3 text.
                    if ((displayGraphicObject as FooterViewModel)._r3ButtonViewModel.DisplayedText == "Lbl_X#B_AlmVisu")
                    {
                        // the default ctor use Edit1, here it's AlarmVisu label
                        template._footer.LabelR3 = Library.AlarmVisuButton;
                    }
                    else
                    {
                        template._footer.R3TextProperty.Value = (displayGraphicObject as FooterViewModel).R3TextProperty.Value;
                    }

                    // The R4 text is always copied from the saved footer, whatever the R3 case
                    // was.
                    template._footer.TextR4 = (displayGraphicObject as FooterViewModel).TextR4;
                }

                // Only content boxes that hold a value graph are used. Headers, footers and other
                // boxes have already been handled above or are ignored.
                if (displayGraphicObject is ContentBoxViewModel
                    &&
                    (displayGraphicObject as ContentBoxViewModel).DataObject is ValueGraphViewModel)
                {
                    graph = (displayGraphicObject as ContentBoxViewModel).DataObject as ValueGraphViewModel;

                    if (graph != null)
                    {
                        // The first value graph fills graph 1, and every later one fills graph 2.
                        // With three saved graphs, graph 2 ends up with the values of the third.
                        if (!firstValueGraph)
                        {
                            #region First graph

                            // The saved Min, Max and Value objects are put straight into the
                            // selectors. Their validator owner is then pointed at the new template
                            // so their errors are reported there.
                            template._minimum1.DataObject = graph.Min;
                            template._minimum1.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                            template._maximum1.DataObject = graph.Max;
                            template._maximum1.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                            template._value1.DataObject = graph.Value;
                            template._value1.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                            // The unit is copied only when both sides are custom text. Otherwise
                            // the selector keeps the default unit built in InitOne.
                            if (graph.Unit is CustomTextViewModel && template._unit1.DataObject is CustomTextViewModel)
                            {
                                (template._unit1.DataObject as CustomTextViewModel).Text = (graph.Unit as CustomTextViewModel).Text;
                                (template._unit1.DataObject as CustomTextViewModel).IsUnitTextField = true;

                                template._unit1.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                                // Raised after Text is set so the unit's displayed text follows
                                // the loaded value.
                                template._unit1.DataObject.OnDisplayedTextChanged();
                            }

                            firstValueGraph = true;

                            #endregion First graph
                        }
                        else
                        {
                            #region Second graph

                            // Mirror of the graph 1 branch, filling the lower graph's selectors.
                            template._minimum2.DataObject = graph.Min;
                            template._minimum2.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                            template._maximum2.DataObject = graph.Max;
                            template._maximum2.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                            template._value2.DataObject = graph.Value;
                            template._value2.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                            if (graph.Unit is CustomTextViewModel && template._unit2.DataObject is CustomTextViewModel)
                            {
                                (template._unit2.DataObject as CustomTextViewModel).Text = (graph.Unit as CustomTextViewModel).Text;
                                (template._unit2.DataObject as CustomTextViewModel).IsUnitTextField = true;

                                template._unit2.DataObject.SetCleanValidatorOwner(template, template, ApplicationOwnerType.Items);

                                template._unit2.DataObject.OnDisplayedTextChanged();
                            }

                            #endregion Second graph
                        }
                    }
                }
            }

            return template;
        }

        /// <summary>
        /// Makes R5 navigate to the alarm view page and gives R3 the alarm visu label. Any existing
        /// R5 event is removed first so only one remains. R5Long, added by the constructor, is a
        /// separate event and is not touched.
        /// </summary>
        public override void AddOrUpdateAlarmAction()
        {
            #region Remove alarmView event

            // At most one R5 event is expected here. With two, SingleOrDefault would throw.
            if (_events.Any(item => item.Event == EventType.R5))
            {
                var item = _events.SingleOrDefault(item1 => item1.Event == EventType.R5);

                if (item != null)
                {
                    _events.Remove(item);
                }
            }

            #endregion

            // label
            _footer.LabelR3 = Library.AlarmVisuButton;
            // Page identifier that the R5 navigation action targets.
            const string AlarmView = "D#AlmV";
            // event
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.R5 })
            {
                Event = EventType.R5,
                Action = new NavigationViewModel(AlarmView, NavigationHistoryType.Standard)
            });
        }

        #region Graph1

        /// <summary>
        /// True only when graph box 1 exists and still holds a ValueGraphViewModel. Every graph 1
        /// handler checks this before writing to GraphBox1ViewModel.
        /// </summary>
        private bool IsGraphBox1Available
        {
            get
            {
                return _graphBox1 != null && _graphBox1.DataObject is ValueGraphViewModel;
            }
        }

        /// <summary>
        /// Typed access to graph box 1's data object, or null when IsGraphBox1Available is false.
        /// </summary>
        private ValueGraphViewModel GraphBox1ViewModel
        {
            get
            {
                if (!IsGraphBox1Available)
                {
                    return null;
                }
                return (ValueGraphViewModel)_graphBox1.DataObject;
            }
        }

        /// <summary>
        /// Copies the maximum selector's current data object into the graph, so the graph reflects
        /// each change to the selector.
        /// </summary>
        private void Maximum1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox1Available)
            {
                GraphBox1ViewModel.Max = _maximum1.DataObject;
            }
        }

        private void Minimum1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox1Available)
            {
                GraphBox1ViewModel.Min = _minimum1.DataObject;
            }
        }

        /// <summary>
        /// Only runs on a later change of the unit selector. Until then the graph keeps the
        /// one-space unit set at the end of InitOne.
        /// </summary>
        private void Unit1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox1Available)
            {
                GraphBox1ViewModel.Unit = _unit1.DataObject;
            }
        }

        /// <summary>
        /// Edit 1 stores its action on the R3 event type, so this tests for any R3 event.
        /// </summary>
        private bool HasR1Event
        {
            get
            {
                return _events.Any(esp => esp.Event == EventType.R3);
            }
        }

        /// <summary>
        /// Switching edit 1 on sets the R1 label and adds an R3 data-entry event unless one already
        /// exists. Switching it off clears the R1 text and removes every R3 event. A sender that is
        /// not a BoolProperty, including null, changes nothing.
        /// </summary>
        private void Edit1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsGraphBox1Available)
            {
                return;
            }

            var prop = sender as BoolProperty;
            if (prop != null)
            {
                // The graph's Edit flag is kept in step with the checkbox before the footer and
                // events are updated.
                GraphBox1ViewModel.Edit = _edit1.Value;

                if (prop.Value)
                {
                    _footer.LabelR1 = Library.Edit1;

                    // Keeps one R3 event. When the flag is set again, or LoadFromPage finds
                    // existing R3 events, nothing more is added.
                    if (HasR1Event)
                    {
                        return;
                    }

                    // Parameter 0 is a copy of the value variable and parameter 1 is a copy of the
                    // hidden text. Value1PropertyChanged later replaces both when the variable
                    // changes.
                    _functionEdit1 = new FunctionViewModel(FunctionType.DataEntry, new[] { _value1.DataObject.GetCopy(), _text1.DataObject.GetCopy() });
                    _functionEdit1.SetParameter(0, _value1.DataObject.GetCopy());

                    _events.Add(new EventSelectorProperty(new List<EventType> { EventType.R3 }) { Event = EventType.R3, Action = _functionEdit1 });

                }
                else
                {
                    _footer.TextR1 = string.Empty;

                    if (!HasR1Event)
                    {
                        return;
                    }

                    // Only reached when at least one R3 event exists.
                    RemoveR1Events();
                }
            }
        }

        /// <summary>
        /// Pushes a copy of the new value into graph 1 and rebuilds the hidden text copy. The
        /// data-entry action and every R3 event then pick up the new parameters. InitOne calls it
        /// once with null arguments.
        /// </summary>
        private void Value1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox1Available)
            {
                GraphBox1ViewModel.Value = _value1.DataObject.GetCopy();
            }
            // A separate copy from the one given to the graph. This copy becomes data-entry
            // parameter 0.
            var second = _value1.DataObject.GetCopy();

            // The text property is removed and added again around the new data object, so the
            // property list holds the rebuilt text.
            RemoveItem(_text1);
            var index = second.DisplayedText.IndexOf(HexFlagStr, StringComparison.Ordinal);
            // For example, the displayed text "0x10" gives a hidden text of "10".
            _text1.DataObject = new CustomTextViewModel(
                index < 0
                    ? second.DisplayedText
                    : second.DisplayedText.Remove(index, HexFlagStr.Length),
                40);
            _text1.IsVisible = false;
            _text1.DataObject.OnDisplayedTextChanged();
            AddAbstractProperty(_text1);

            // Only a real change from the value selector updates the data-entry parameters. The
            // null-sender call from InitOne skips this, as does any call before edit 1 has ever
            // been switched on.
            if (_functionEdit1 != null && sender is ContentSelectorProperty)
            {
                _functionEdit1.SetParameter(0, second);
                _functionEdit1.SetParameter(1, _text1.DataObject.GetCopy());
            }

            // Each R3 slot gets a new EventSelectorProperty that carries the current
            // _functionEdit1. functionChanged is then raised on that new object with the incoming
            // event args.
            if (_events != null && _events.Count != 0)
            {
                for (var i = 0; i <= _events.Count - 1; i++)
                {
                    if (_events[i].Event == EventType.R3)
                    {
                        _events[i].Action = _functionEdit1;

                        _events[i] = new EventSelectorProperty(new List<EventType> { EventType.R3 }) { Event = EventType.R3, Action = _functionEdit1 };
                        _events[i].functionChanged(e);
                    }
                }
            }
        }

        #endregion

        #region Graph2

        /// <summary>
        /// Same availability check as graph 1, for the lower box.
        /// </summary>
        private bool IsGraphBox2Available
        {
            get
            {
                return _graphBox2 != null && _graphBox2.DataObject is ValueGraphViewModel;
            }
        }

        private ValueGraphViewModel GraphBox2ViewModel
        {
            get
            {
                if (!IsGraphBox2Available)
                {
                    return null;
                }
                return (ValueGraphViewModel)_graphBox2.DataObject;
            }
        }

        /// <summary>
        /// Graph 2 handlers mirror graph 1 and write into the lower graph box.
        /// </summary>
        private void Maximum2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox2Available)
            {
                GraphBox2ViewModel.Max = _maximum2.DataObject;
            }
        }

        private void Minimum2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox2Available)
            {
                GraphBox2ViewModel.Min = _minimum2.DataObject;
            }
        }

        private void Unit2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox2Available)
            {
                GraphBox2ViewModel.Unit = _unit2.DataObject;
            }
        }

        /// <summary>
        /// Edit 2 stores its action on the R4 event type.
        /// </summary>
        private bool HasR2Event
        {
            get
            {
                return _events.Any(esp => esp.Event == EventType.R4);
            }
        }

        /// <summary>
        /// Same behaviour as Edit1PropertyChanged, using the R2 label and text and R4 events.
        /// </summary>
        private void Edit2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsGraphBox2Available)
            {
                return;
            }

            var prop = sender as BoolProperty;
            if (prop != null)
            {
                GraphBox2ViewModel.Edit = _edit2.Value;

                if (prop.Value)
                {
                    _footer.LabelR2 = Library.Edit2;

                    if (HasR2Event)
                    {
                        return;
                    }

                    // Parameter 0 is the value 2 copy and parameter 1 is the hidden text 2 copy.
                    _functionEdit2 = new FunctionViewModel(FunctionType.DataEntry, new[] { _value2.DataObject.GetCopy(), _text2.DataObject.GetCopy() });
                    _functionEdit2.SetParameter(0, _value2.DataObject.GetCopy());

                    _events.Add(new EventSelectorProperty(new List<EventType> { EventType.R4 }) { Event = EventType.R4, Action = _functionEdit2 });

                }
                else
                {
                    _footer.TextR2 = string.Empty;

                    if (!HasR2Event)
                    {
                        return;
                    }

                    RemoveR2Events();
                }
            }
        }

        /// <summary>
        /// Same behaviour as Value1PropertyChanged, for value 2, the text 2 property and R4 events.
        /// </summary>
        private void Value2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsGraphBox2Available)
            {
                GraphBox2ViewModel.Value = _value2.DataObject.GetCopy();
            }
            var second = _value2.DataObject.GetCopy();

            RemoveItem(_text2);
            // For example, "0xFF" gives a hidden text of "FF".
            var index = second.DisplayedText.IndexOf(HexFlagStr, StringComparison.Ordinal);
            _text2.DataObject = new CustomTextViewModel(
                index < 0
                    ? second.DisplayedText
                    : second.DisplayedText.Remove(index, HexFlagStr.Length),
                40);
            _text2.IsVisible = false;
            _text2.DataObject.OnDisplayedTextChanged();
            AddAbstractProperty(_text2);

            // Parameters change only on a value selector change after edit 2 has created
            // _functionEdit2.
            if (_functionEdit2 != null && sender is ContentSelectorProperty)
            {
                _functionEdit2.SetParameter(0, second);
                _functionEdit2.SetParameter(1, _text2.DataObject.GetCopy());
            }

            // Each R4 slot is replaced with a fresh event selector that carries _functionEdit2.
            if (_events != null && _events.Count != 0)
            {
                for (var i = 0; i <= _events.Count - 1; i++)
                {
                    if (_events[i].Event == EventType.R4)
                    {
                        _events[i].Action = _functionEdit2;

                        _events[i] = new EventSelectorProperty(new List<EventType> { EventType.R4 }) { Event = EventType.R4, Action = _functionEdit2 };
                        _events[i].functionChanged(e);
                    }
                }
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Only passes the template type to the base. The public constructor chains here before
        /// building both graphs.
        /// </summary>
        private DoubleBarGraphTemplate(TemplateType templateType)
            : base(templateType)
        {
        }

        /// <summary>
        /// Builds graph 1's box and properties, hooks each handler before the property is added,
        /// and then runs the value, minimum and maximum handlers once to fill the graph.
        /// </summary>
        private void InitOne()
        {
            // Full-width box, 240 wide, spanning y 25 to 82. It is not selectable, so the
            // operator edits it only through the properties below.
            _graphBox1 = new ContentBoxViewModel
            {
                Top = 25,
                Height = 57,
                Left = 0,
                Width = 240,
                IsSelectable = false,
                IsSelectableInEditor = false,
                DataObject = new ValueGraphViewModel
                {
                    Graph = Entities.Display.NavigationStuffActionFile.Enum.Graph.Horizontal
                },
                FontSize = FontSize.Large
            };

            AddElement(_graphBox1);

            // Accepts real or integer variables. The value is required, and an empty one reports
            // the invalid value error.
            _value1 = new ContentSelectorProperty(Graph1, new List<ContentType> { ContentType.RealVariable, ContentType.IntegerVariable })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            _value1.SetDataObject(new ErrorParameterViewModel { Value = string.Empty, ParameterKey = "Variable", IsRequired = true, ErrorKey = "DisplayInvalidValue" });
            _value1.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _value1.PropertyChanged += Value1PropertyChanged;
            AddAbstractProperty(_value1);

            // Hidden property that holds the variable's displayed text without its first "0x". It
            // is passed to data entry as parameter 1.
            _text1 = new ContentSelectorProperty("NameEditBarVue");
            var index = _value1.DataObject.DisplayedText.IndexOf(HexFlagStr, StringComparison.Ordinal);
            _text1.DataObject = new CustomTextViewModel(
                index < 0
                    ? _value1.DataObject.DisplayedText
                    : _value1.DataObject.DisplayedText.Remove(index, HexFlagStr.Length),
                40);
            _text1.IsVisible = false;
            AddAbstractProperty(_text1);

            // The unit must be custom text. It is marked required and shows the empty-unit error
            // key when left blank.
            _unit1 = new ContentSelectorProperty(Unit1, new List<ContentType> { ContentType.CustomText })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            {
                // Set only when the selector's default data object is custom text.
                var tmp = _unit1.DataObject as CustomTextViewModel;
                if (tmp != null)
                {
                    tmp.IsRequired = true;
                    tmp.ErrorMessageKey = "DisplayGraphUnitEmpty";
                    tmp.IsUnitTextField = true;
                }
            }
            _unit1.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _unit1.PropertyChanged += Unit1PropertyChanged;
            AddAbstractProperty(_unit1);

            // Minimum and maximum accept numeric values only. Both are required and report the
            // incorrect value error.
            _minimum1 = new ContentSelectorProperty(Min1, new List<ContentType> { ContentType.NumericValue })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            _minimum1.SetDataObject(new ErrorParameterViewModel { Value = string.Empty, ParameterKey = Min1, IsRequired = true, ErrorKey = "DisplayIncorrectValue" });
            _minimum1.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _minimum1.PropertyChanged += Minimum1PropertyChanged;
            AddAbstractProperty(_minimum1);

            _maximum1 = new ContentSelectorProperty(Max1, new List<ContentType> { ContentType.NumericValue })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            _maximum1.SetDataObject(new ErrorParameterViewModel { Value = string.Empty, ParameterKey = Max1, IsRequired = true, ErrorKey = "DisplayIncorrectValue" });
            _maximum1.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _maximum1.PropertyChanged += Maximum1PropertyChanged;
            AddAbstractProperty(_maximum1);

            // Edit starts off, so no R3 event exists until the flag is switched on.
            _edit1 = new BoolProperty(Edit1, false);
            _edit1.PropertyChanged += Edit1PropertyChanged;
            _edit1.IsVisible = true;
            AddAbstractProperty(_edit1);

            // The null arguments mean the value handler skips updating data-entry parameters. Only
            // the graph and the hidden text are set.
            Value1PropertyChanged(null, null);
            Minimum1PropertyChanged(null, null);
            Maximum1PropertyChanged(null, null);

            // Gives the graph a one-space unit. The unit selector's value reaches the graph only
            // on a later change.
            var secondVG = _graphBox1.DataObject as ValueGraphViewModel;
            if (secondVG != null)
            {
                secondVG.Unit = new CustomTextViewModel(" ", 40);
            }
        }

        /// <summary>
        /// Same as InitOne for the lower graph, its properties and R4 editing.
        /// </summary>
        private void InitTwo()
        {
            // Top 82 is graph 1's top 25 plus its height 57, so the lower box starts where the
            // upper one ends.
            _graphBox2 = new ContentBoxViewModel
            {
                Top = 82,
                Height = 57,
                Left = 0,
                Width = 240,
                IsSelectable = false,
                IsSelectableInEditor = false,
                DataObject = new ValueGraphViewModel
                {
                    Graph = Entities.Display.NavigationStuffActionFile.Enum.Graph.Horizontal
                },
                FontSize = FontSize.Large
            };

            AddElement(_graphBox2);

            _value2 = new ContentSelectorProperty(Graph2, new List<ContentType> { ContentType.RealVariable, ContentType.IntegerVariable })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            _value2.SetDataObject(new ErrorParameterViewModel { Value = string.Empty, ParameterKey = "Variable", IsRequired = true, ErrorKey = "DisplayInvalidValue" });
            _value2.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _value2.PropertyChanged += Value2PropertyChanged;
            AddAbstractProperty(_value2);

            _text2 = new ContentSelectorProperty("NameEditBarVue");
            var index = _value2.DataObject.DisplayedText.IndexOf(HexFlagStr, StringComparison.Ordinal);
            _text2.DataObject = new CustomTextViewModel(
                index < 0
                    ? _value2.DataObject.DisplayedText
                    : _value2.DataObject.DisplayedText.Remove(index, HexFlagStr.Length),
                40);
            _text2.IsVisible = false;
            AddAbstractProperty(_text2);

            _unit2 = new ContentSelectorProperty(Unit2, new List<ContentType> { ContentType.CustomText })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            {
                var tmp = _unit2.DataObject as CustomTextViewModel;
                if (tmp != null)
                {
                    tmp.IsRequired = true;
                    tmp.ErrorMessageKey = "DisplayGraphUnitEmpty";
                    tmp.IsUnitTextField = true;
                }
            }
            _unit2.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _unit2.PropertyChanged += Unit2PropertyChanged;
            AddAbstractProperty(_unit2);

            _minimum2 = new ContentSelectorProperty(Min2, new List<ContentType> { ContentType.NumericValue })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            _minimum2.SetDataObject(new ErrorParameterViewModel { Value = string.Empty, ParameterKey = Min2, IsRequired = true, ErrorKey = "DisplayIncorrectValue" });
            _minimum2.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _minimum2.PropertyChanged += Minimum2PropertyChanged;
            AddAbstractProperty(_minimum2);

            _maximum2 = new ContentSelectorProperty(Max2, new List<ContentType> { ContentType.NumericValue })
            {
                OwnerType = ApplicationOwnerType.Items
            };
            _maximum2.SetDataObject(new ErrorParameterViewModel { Value = string.Empty, ParameterKey = Max2, IsRequired = true, ErrorKey = "DisplayIncorrectValue" });
            _maximum2.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);

            _maximum2.PropertyChanged += Maximum2PropertyChanged;
            AddAbstractProperty(_maximum2);

            _edit2 = new BoolProperty(Edit2, false);
            _edit2.PropertyChanged += Edit2PropertyChanged;
            _edit2.IsVisible = true;
            AddAbstractProperty(_edit2);

            // Fills graph 2 from its initial value, minimum and maximum.
            Value2PropertyChanged(null, null);
            Minimum2PropertyChanged(null, null);
            Maximum2PropertyChanged(null, null);

            (_graphBox2.DataObject as ValueGraphViewModel).Unit = new CustomTextViewModel(" ", 40);
        }

        #region Events

        /// <summary>
        /// Walks backwards so removing an entry does not shift indices that are still to be
        /// visited. Every R3 event is removed.
        /// </summary>
        private void RemoveR1Events()
        {
            for (var i = _events.Count - 1; i >= 0; i--)
            {
                if (_events[i].Event == EventType.R3)
                {
                    _events.Remove(_events[i]);
                }
            }
        }

        /// <summary>
        /// Same backward removal for every R4 event.
        /// </summary>
        private void RemoveR2Events()
        {
            for (var i = _events.Count - 1; i >= 0; i--)
            {
                if (_events[i].Event == EventType.R4)
                {
                    _events.Remove(_events[i]);
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Builds the saved page from the current template state.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return new DisplayPage(this);
        }

        /// <summary>
        /// Adds no checks beyond the base template's validation.
        /// </summary>
        protected override void SpecificPageValid()
        {
        }

        #region Members

        #region Graph1

        /// <summary>
        /// Value 1
        /// </summary>
        private ContentBoxViewModel _graphBox1;

        /// <summary>
        /// Unit selector whose data object is copied into graph 1's Unit.
        /// </summary>
        private ContentSelectorProperty _unit1;

        /// <summary>
        /// Minimum 1
        /// </summary>
        private ContentSelectorProperty _minimum1;

        /// <summary>
        /// Maximum1
        /// </summary>
        private ContentSelectorProperty _maximum1;

        /// <summary>
        /// Value 1
        /// </summary>
        private ContentSelectorProperty _value1;

        /// <summary>
        /// Value 1
        /// </summary>
        private ContentSelectorProperty _text1;

        /// <summary>
        /// Edit 1 flag. Its handler adds or removes R3 data-entry events.
        /// </summary>
        private BoolProperty _edit1;
        /// <summary>
        /// Data-entry action shared by the R3 events. It is null until edit 1 is first switched on.
        /// </summary>
        private FunctionViewModel _functionEdit1;

        #endregion

        #region Graph2

        /// <summary>
        /// Value 2
        /// </summary>
        private ContentBoxViewModel _graphBox2;

        private ContentSelectorProperty _unit2;

        /// <summary>
        /// Minimum 2
        /// </summary>
        private ContentSelectorProperty _minimum2;

        /// <summary>
        /// Maximum 2
        /// </summary>
        private ContentSelectorProperty _maximum2;

        /// <summary>
        /// Value 2
        /// </summary>
        private ContentSelectorProperty _value2;

        /// <summary>
        /// Value 2
        /// </summary>
        private ContentSelectorProperty _text2;

        /// <summary>
        /// Edit 2 flag. Its handler adds or removes R4 data-entry events.
        /// </summary>
        private BoolProperty _edit2;
        /// <summary>
        /// Data-entry action shared by the R4 events. It is null until edit 2 is first switched on.
        /// </summary>
        private FunctionViewModel _functionEdit2;

        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// Detaches every PropertyChanged handler attached in InitOne and InitTwo before the base
        /// clean-up runs. The null checks skip fields that were never set.
        /// </summary>
        public override void Dispose()
        {
            if (_value1 != null)
            {
                _value1.PropertyChanged -= Value1PropertyChanged;
            }

            if (_unit1 != null)
            {
                _unit1.PropertyChanged -= Unit1PropertyChanged;
            }

            if (_minimum1 != null)
            {
                _minimum1.PropertyChanged -= Minimum1PropertyChanged;
            }

            if (_maximum1 != null)
            {
                _maximum1.PropertyChanged -= Maximum1PropertyChanged;
            }

            if (_edit1 != null)
            {
                _edit1.PropertyChanged -= Edit1PropertyChanged;
            }

            if (_value2 != null)
            {
                _value2.PropertyChanged -= Value2PropertyChanged;
            }

            if (_unit2 != null)
            {
                _unit2.PropertyChanged -= Unit2PropertyChanged;
            }

            if (_minimum2 != null)
            {
                _minimum2.PropertyChanged -= Minimum2PropertyChanged;
            }

            if (_maximum2 != null)
            {
                _maximum2.PropertyChanged -= Maximum2PropertyChanged;
            }

            if (_edit2 != null)
            {
                _edit2.PropertyChanged -= Edit2PropertyChanged;
            }

            base.Dispose();
        }

        #endregion
    }
}
