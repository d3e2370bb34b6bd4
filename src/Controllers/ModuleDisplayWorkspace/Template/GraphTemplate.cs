/*
 * Builds display-page templates that show one Integer or Float variable as a graph, with a bar
 * graph variant for Graph1 and a VU meter variant for Graph2. The base constructor creates a graph
 * content box plus editable properties for the variable, unit, min, max, an edit flag and a hidden
 * name text, and the change handlers for all but the edit flag push each property's data object,
 * or a copy of it, into the box's ValueGraphViewModel. The edit flag adds or removes F2 and F3 key
 * events that share one EditValue function whose parameters follow the current variable and its
 * name. LoadFromPage rebuilds a template from a saved DisplayPage, and ConvertToPage turns a
 * template back into one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;

using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Abstract GraphTemplate
    /// </summary>
    public abstract class GraphTemplate : EmptyTemplate
    {
        #region Attributes
        /// <summary>
        /// Graph view model
        /// </summary>
        protected ContentBoxViewModel _graphBox;

        /// <summary>
        /// Value of the unit (must not be empty)
        /// </summary>
        private ContentSelectorProperty _unit;

        /// <summary>
        /// Value of the min (must be coherent)
        /// </summary>
        private ContentSelectorProperty _min;

        /// <summary>
        /// Value of the max (must be coherent)
        /// </summary>
        private ContentSelectorProperty _max;

        /// <summary>
        /// Value of the value to access the information
        /// </summary>
        private ContentSelectorProperty _value;

        /// <summary>
        /// Text of the variable to display it (default to hexa address)
        /// </summary>
        private ContentSelectorProperty _text;

        /// <summary>
        /// Value of the edit button
        /// </summary>
        private BoolProperty _edit;

        /// <summary>
        /// Function edit
        /// </summary>
        private FunctionViewModel _functionEdit;
        #endregion

        /// <summary>
        /// GraphTemplate constructor
        /// </summary>
        protected GraphTemplate(TemplateType templateType)
            : base(templateType)
        {
            // The graph fills a 240-wide, 115-high area starting 25 from the top, and cannot be
            // selected in the page or the editor, so its content is driven by the properties
            // below.
            _graphBox = new ContentBoxViewModel
            {
                Top = 25,
                Height = 115,
                Left = 0,
                Width = 240,
                IsSelectable = false,
                IsSelectableInEditor = false,
                DataObject = new ValueGraphViewModel(),
                FontSize = FontSize.Medium
            };

            // _graphBox is set before any handler runs; every handler returns early or skips the
            // graph update while it is null.
            AddElement(_graphBox);

            // The graphed variable may only be Integer or Float content.
            _value = new ContentSelectorProperty("GraphValue", new List<ContentType> { ContentType.Integer, ContentType.Float }) { OwnerType = ApplicationOwnerType.Items };
            // The variable starts empty and marked required, with DisplayInvalidValue as its error
            // key.
            _value.SetDataObject(new ErrorParameterViewModel
            {
                Value = string.Empty,
                ParameterKey = "Variable",
                IsRequired = true,
                ErrorKey = "DisplayInvalidValue"
            });
            _value.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);
            _value.PropertyChanged += _value_PropertyChanged;

            AddAbstractProperty(_value);

            // Holds the variable's displayed text with "0x" removed; it stays hidden and becomes
            // the second parameter of the edit function.
            _text = new ContentSelectorProperty("NameEditBarVue");

            // Only the first "0x" is removed: "0x1A" gives "1A", and text without "0x" is used
            // unchanged.
            int index = _value.DataObject.DisplayedText.IndexOf("0x", StringComparison.Ordinal);
            _text.DataObject = new CustomTextViewModel(index < 0 ? _value.DataObject.DisplayedText : _value.DataObject.DisplayedText.Remove(index, "0x".Length), 40);
            _text.IsVisible = false;
            AddAbstractProperty(_text);

            // The unit accepts only strings; the required flag, DisplayGraphUnitEmpty error key
            // and unit-field flag are set only when its default data object is a
            // CustomTextViewModel.
            _unit = new ContentSelectorProperty("Unit", new List<ContentType> { ContentType.String }) { OwnerType = ApplicationOwnerType.Items };
            var customTextViewModel = _unit.DataObject as CustomTextViewModel;
            if (customTextViewModel != null)
            {
                customTextViewModel.IsRequired = true;
                customTextViewModel.ErrorMessageKey = "DisplayGraphUnitEmpty";
                customTextViewModel.IsUnitTextField = true;
            }
            _unit.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);
            _unit.PropertyChanged += _unit_PropertyChanged;

            AddAbstractProperty(_unit);

            // Min and max accept any content type except strings and, like the variable, start
            // empty and required.
            _min = new ContentSelectorProperty("Min", new List<ContentType> { ContentType.AllExceptString }) { OwnerType = ApplicationOwnerType.Items };
            _min.SetDataObject(new ErrorParameterViewModel
            {
                Value = string.Empty,
                ParameterKey = "Min",
                IsRequired = true,
                ErrorKey = "DisplayIncorrectValue"
            });
            _min.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);
            _min.PropertyChanged += _min_PropertyChanged;

            AddAbstractProperty(_min);

            _max = new ContentSelectorProperty("Max", new List<ContentType> { ContentType.AllExceptString }) { OwnerType = ApplicationOwnerType.Items };
            _max.SetDataObject(new ErrorParameterViewModel
            {
                Value = string.Empty,
                ParameterKey = "Max",
                IsRequired = true,
                ErrorKey = "DisplayIncorrectValue"
            });
            _max.DataObject.SetCleanValidatorOwner(this, this, ApplicationOwnerType.Items);
            _max.PropertyChanged += _max_PropertyChanged;

            AddAbstractProperty(_max);

            // The edit flag starts off, so a new template has no F2 or F3 edit events.
            _edit = new BoolProperty("Edit", false);
            _edit.PropertyChanged += _edit_PropertyChanged;
            _edit.IsVisible = true;
            AddAbstractProperty(_edit);

            // Calling the handlers directly copies the initial variable, min and max into the
            // graph; with a null sender the value handler leaves the edit function untouched, and
            // the unit is not pushed, so the graph gets the single-space placeholder set next.
            _value_PropertyChanged(null, null);
            _min_PropertyChanged(null, null);
            _max_PropertyChanged(null, null);

            ((ValueGraphViewModel)_graphBox.DataObject).Unit = new CustomTextViewModel(" ", 40);

            //events
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.ValidDataManually })
            {
                // Manual data validation runs CheckValue with an empty parameter list.
                Event = EventType.ValidDataManually,
                Action = new FunctionViewModel(FunctionType.CheckValue, new DisplayDataObjectViewModel[] {  })
            });

            CreateFreeEventSelector(false, true, true, true);
            SetCleanValidatorOwner(this, this, ApplicationOwnerType.Page);
        }

        /// <summary>
        /// Load the template from a page
        /// </summary>
        /// <param name="page">Page to use</param>
        /// <returns>New template</returns>
        public static GraphTemplate LoadFromPage(DisplayPage page)
        {
            // Any page whose template is neither Graph1 nor Graph2 gives null.
            if (page.TemplateId != TemplateType.Graph1
                && page.TemplateId != TemplateType.Graph2)
            {
                return null;
            }

            // Graph1 maps to the bar graph and Graph2 to the VU meter.
            GraphTemplate graphTemplate = page.TemplateId == TemplateType.Graph1 ? (GraphTemplate)new BarGraphTemplate() : new VuMeterTemplate();
            // The edit flag is rebuilt from the page: it ends true if any F2 or F3 event exists,
            // otherwise false.
            graphTemplate._edit.Value = false;
            foreach (var @event in page.Events)
            {
                if (@event.Event == EventType.KeyF3 || @event.Event == EventType.KeyF2)
                {
                    graphTemplate._edit.Value = true;
                }
            }

            graphTemplate.LoadFreeEvents(page);
            graphTemplate.IsReadOnly = page.IsReadOnly;
            graphTemplate.PageName = page.PageName;
            graphTemplate.Password = page.Password;
            graphTemplate.IsPasswordProtected = page.IsPasswordProtected;
            // Each page element is cast to DisplayGraphicsBaseViewModel; only headers, footers and
            // graph boxes are read.
            foreach (DisplayGraphicsBaseViewModel element in page.Elements)
            {
                if (element is HeaderViewModel)
                {
                    graphTemplate._header.TitleProperty.Value = (element as HeaderViewModel).TitleProperty.Value;
                }

                if (element is FooterViewModel)
                {
                    // When the saved R2 text equals the alarm label key, the library's alarm
                    // button label is used instead of copying the text.
                    if ((element as FooterViewModel)._r2ButtonViewModel.DisplayedText == "Lbl_X#B_AlmVisu")
                    {
                        graphTemplate._footer.LabelR2 = Library.AlarmVisuButton;
                    }
                    else
                    {
                        graphTemplate._footer.R2TextProperty.Value = (element as FooterViewModel).R2TextProperty.Value;
                    }
                    // TextR3 and TextR4 are copied in every footer case.
                    graphTemplate._footer.TextR3 = (element as FooterViewModel).TextR3;
                    graphTemplate._footer.TextR4 = (element as FooterViewModel).TextR4;
                }

                // Only content boxes whose data object is a ValueGraphViewModel supply min, max,
                // variable and unit.
                if (element is ContentBoxViewModel && (element as ContentBoxViewModel).DataObject is ValueGraphViewModel)
                {
                    ValueGraphViewModel graph = (element as ContentBoxViewModel).DataObject as ValueGraphViewModel;
                    if (graph != null)
                    {
                        // The page's own data objects replace the template's, so each is given the
                        // new template as validator owner right after assignment.
                        graphTemplate._min.DataObject = graph.Min;
                        graphTemplate._min.DataObject.SetCleanValidatorOwner(graphTemplate, graphTemplate, ApplicationOwnerType.Items);
                        graphTemplate._max.DataObject = graph.Max;
                        graphTemplate._max.DataObject.SetCleanValidatorOwner(graphTemplate, graphTemplate, ApplicationOwnerType.Items);
                        graphTemplate._value.DataObject = graph.Value;
                        graphTemplate._value.DataObject.SetCleanValidatorOwner(graphTemplate, graphTemplate, ApplicationOwnerType.Items);

                        // The unit text is copied into the template's existing CustomTextViewModel
                        // rather than replacing the object, and only when both sides are
                        // CustomTextViewModel; OnDisplayedTextChanged then refreshes its displayed
                        // text.
                        if (graph.Unit is CustomTextViewModel && graphTemplate._unit.DataObject is CustomTextViewModel)
                        {
                            (graphTemplate._unit.DataObject as CustomTextViewModel).Text = (graph.Unit as CustomTextViewModel).Text;
                            (graphTemplate._unit.DataObject as CustomTextViewModel).IsUnitTextField = true;
                            graphTemplate._unit.DataObject.SetCleanValidatorOwner(graphTemplate, graphTemplate, ApplicationOwnerType.Items);
                            graphTemplate._unit.DataObject.OnDisplayedTextChanged();
                        }
                    }
                }
            }

            return graphTemplate;
        }

        /// <summary>
        /// Makes sure exactly one VariableHasChanged event exists and that it navigates to the
        /// alarm page.
        /// </summary>
        public override void AddOrUpdateAlarmAction()
        {
            if (_events.Any(item => item.Event == EventType.VariableHasChanged))
            {
                // SingleOrDefault throws if several VariableHasChanged events exist, so this
                // relies on earlier calls leaving at most one.
                EventSelectorProperty changeEvent = _events.SingleOrDefault(item => item.Event == EventType.VariableHasChanged);
                if (changeEvent != null)
                {
                    _events.Remove(changeEvent);
                }
            }

            // The R2 footer label becomes the alarm button before the navigation event to "D#AlmV"
            // with Current history is added, so repeated calls replace the event instead of
            // stacking it.
            _footer.LabelR2 = Library.AlarmVisuButton;
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.VariableHasChanged })
            {
                Event = EventType.VariableHasChanged,
                Action = new NavigationViewModel("D#AlmV", NavigationHistoryType.Current)
            });
        }

        #region Private function
        /// <summary>
        /// Passes the max property's data object to the graph, whereas the value handler passes a
        /// copy.
        /// </summary>
        private void _max_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // No graph view model
            if (_graphBox == null)
            {
                return;
            }

            ((ValueGraphViewModel)_graphBox.DataObject).Max = _max.DataObject;
        }

        /// <summary>
        /// Passes the min property's data object to the graph, whereas the value handler passes a
        /// copy.
        /// </summary>
        private void _min_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // No graph view model
            if (_graphBox == null)
            {
                return;
            }

            ((ValueGraphViewModel)_graphBox.DataObject).Min = _min.DataObject;
        }

        /// <summary>
        /// Passes the unit property's data object to the graph, whereas the value handler passes a
        /// copy.
        /// </summary>
        private void _unit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // No graph view model
            if (_graphBox == null)
            {
                return;
            }

            ((ValueGraphViewModel)_graphBox.DataObject).Unit = _unit.DataObject;
        }

        /// <summary>
        /// Shows or hides the edit feature in the graph and adds or removes the F2 and F3 key
        /// events that start editing.
        /// </summary>
        private void _edit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // No graph view model
            if (_graphBox == null)
            {
                return;
            }

            // Only a BoolProperty sender is handled; any other sender, including null, changes
            // nothing.
            if (sender is BoolProperty)
            {
                ((ValueGraphViewModel)_graphBox.DataObject).Edit = _edit.Value;

                // isEvent is true when at least one F2 or F3 event is already present.
                bool isEvent = false;

                for (int i = 0; i < _events.Count; i++)
                {
                    if (_events[i].Event == EventType.KeyF2 || _events[i].Event == EventType.KeyF3)
                    {
                        isEvent = true;
                        break;
                    }
                }

                // Turning edit on sets the R1 footer label to Edit and, only if no F2 or F3 event
                // exists yet, builds one EditValue function from copies of the variable and its
                // name text.
                if ((sender as BoolProperty).Value)
                {
                    _footer.LabelR1 = Library.Edit;
                    if (!isEvent)    //Si on l'a pas encore en creant le bouton alors on le rajoute
                    {
                        _functionEdit = new FunctionViewModel(FunctionType.EditValue, new DisplayDataObjectViewModel[2]
                        {
                            _value.DataObject.GetCopy(),
                            _text.DataObject.GetCopy()
                        });

                        // Parameter 0 is reset to another fresh copy of the variable after
                        // construction.
                        _functionEdit.SetParameter(0, _value.DataObject.GetCopy());

                        // F3 and F2 share the same function instance, so later parameter updates
                        // reach both keys.
                        _events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyF3 })
                        {
                            Event = EventType.KeyF3,
                            Action = _functionEdit
                        });

                        _events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyF2 })
                        {
                            Event = EventType.KeyF2,
                            Action = _functionEdit
                        });
                    }
                }
                else
                {
                    // Turning edit off clears TextR1, not LabelR1, and leaves _functionEdit in
                    // place for a later re-enable.
                    _footer.TextR1 = "";
                    if (isEvent)     //Si on l'a en cours d'édition alors on le supprime
                    {
                        int o = _events.Count;

                        // Iterating backwards keeps removals from shifting entries not yet
                        // checked, so every F2 and F3 event is removed.
                        for (int i = o - 1; i >= 0; i--)
                        {
                            if (_events[i].Event == EventType.KeyF3 || _events[i].Event == EventType.KeyF2)
                            {
                                _events.Remove(_events[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the variable into the graph, rebuilds the hidden name text from it and refreshes
        /// the F2 and F3 edit events.
        /// </summary>
        private void _value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_graphBox != null)
            {
                ((ValueGraphViewModel)_graphBox.DataObject).Value = _value.DataObject.GetCopy();
            }
            
            // One copy feeds both the name text and parameter 0 of the edit function, so both
            // describe the same variable.
            DisplayDataObjectViewModel displayDataObjectViewModel = _value.DataObject.GetCopy();
            
            // _text is removed before a new CustomTextViewModel is built and added back
            // afterwards.
            RemoveItem(_text);

            int index = displayDataObjectViewModel.DisplayedText.IndexOf("0x", StringComparison.Ordinal);
            _text.DataObject = new CustomTextViewModel(index < 0 ? displayDataObjectViewModel.DisplayedText : displayDataObjectViewModel.DisplayedText.Remove(index, "0x".Length), 40);
            _text.IsVisible = false;
            _text.DataObject.OnDisplayedTextChanged();
            AddAbstractProperty(_text);

            // The edit function is updated only once it exists and only for real property-change
            // events; the constructor's null-sender call skips it.
            if (_functionEdit != null && sender is ContentSelectorProperty)
            {
                _functionEdit.SetParameter(0, displayDataObjectViewModel);
                _functionEdit.SetParameter(1, _text.DataObject.GetCopy());
            }

            //Modify events
            if (_events != null && _events.Count != 0)
            {
                // Each F2 and F3 event is replaced by a new EventSelectorProperty carrying the
                // current edit function, and functionChanged is then called on the new entry with
                // the incoming event arguments.
                for (int i = 0; i < _events.Count; i++)
                {
                    if (_events[i].Event == EventType.KeyF2)
                    {
                        _events[i].Action = _functionEdit;
                        _events[i] = new EventSelectorProperty(new List<EventType> { EventType.KeyF2 })
                                                    {
                                                        Event = EventType.KeyF2,
                                                        Action = _functionEdit
                                                    };
                        _events[i].functionChanged(e);
                    }

                    if (_events[i].Event == EventType.KeyF3)
                    {
                        _events[i].Action = _functionEdit;
                        _events[i] = new EventSelectorProperty(new List<EventType> { EventType.KeyF3 })
                                                    {
                                                        Event = EventType.KeyF3,
                                                        Action = _functionEdit
                                                    };
                        _events[i].functionChanged(e);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        ///  Get a DisplayPage from the data
        /// </summary>
        /// <returns>The conversion</returns>
        public override DisplayPage ConvertToPage()
        {
            // The page is built from this template's current state by the DisplayPage constructor.
            return new DisplayPage(this);
        }

        /// <summary>
        /// Graph templates add no page validation of their own.
        /// </summary>
        protected override void SpecificPageValid()
        {
        }
    }

    /// <summary>
    /// BarGraphTemplate
    /// </summary>
    public class BarGraphTemplate : GraphTemplate
    {
        /// <summary>
        /// BarGraphTemplate constructor
        /// </summary>
        public BarGraphTemplate()
            : base(TemplateType.Graph1)
        {
            // Runs after the base constructor has created the box, so the bar graph kind is set on
            // an existing ValueGraphViewModel before user label events are subscribed.
            if (_graphBox != null)
            {
                ((ValueGraphViewModel)_graphBox.DataObject).Graph = Graph.Bargraph;
            }

            SubscribeUserLabelsEvents();
        }
    }

    /// <summary>
    /// VuMeterTemplate
    /// </summary>
    public class VuMeterTemplate : GraphTemplate
    {
        /// <summary>
        /// VuMeterTemplate constructor
        /// </summary>
        public VuMeterTemplate()
            : base(TemplateType.Graph2)
        {
            // Runs after the base constructor has created the box, so the VU meter kind is set on
            // an existing ValueGraphViewModel before user label events are subscribed.
            if (_graphBox != null)
            {
                ((ValueGraphViewModel)_graphBox.DataObject).Graph = Graph.VuMeter;
            }

            SubscribeUserLabelsEvents();
        }
    }
}
