/*
 * Holds a graph element for a display page: a graph kind, four content selectors (value, unit,
 * min, max) that each accept a fixed list of content types, and an edit flag, each registered with
 * the base class through AddAbstractProperty. The public setters store the result of GetCopy on
 * the assigned object rather than the object itself. SaveToModel(int) writes the edit flag and the
 * four content objects into a KP_Object, and the static LoadFromModel(KP_Object) fills a fresh
 * instance from one. The parameterless SaveToModel and the KP_DataObject overload of LoadFromModel
 * do not handle this element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    using Enum = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

    /// <summary>
    /// The instance can be enumerated over its registered properties, which
    /// GraphDefinitionProperties filters with Where.
    /// </summary>
    public class ValueGraphViewModel : DisplayDataObjectViewModel
    {
        #region Attributes

        protected ComboBoxProperty _graph;
        protected ContentSelectorProperty _min;
        protected ContentSelectorProperty _max;
        protected ContentSelectorProperty _value;
        protected ContentSelectorProperty _unit;
        protected BoolProperty _edit;

        #endregion

        #region Constructor

        public ValueGraphViewModel()
        {
            // Defaults to BarGraph; DisplayedText prints "BarGraph" for that value and "VuMeter"
            // for any other.
            _graph = new ComboBoxProperty("Graph", Enum.Graph.BarGraph);
            AddAbstractProperty(_graph);

            // Min and Max accept constants but not arrays, while Value below accepts arrays but
            // not constants; Unit accepts plain and localized text.
            _min = new ContentSelectorProperty("Min", new List<Enum.ContentType>() { Enum.ContentType.VARIABLE, Enum.ContentType.RECIPE_VAR, Enum.ContentType.CONSTANT, Enum.ContentType.STRING_VAR, Enum.ContentType.CHAR_VAR, Enum.ContentType.USER_LABEL });
            AddAbstractProperty(_min);

            _max = new ContentSelectorProperty("Max", new List<Enum.ContentType>() { Enum.ContentType.VARIABLE, Enum.ContentType.RECIPE_VAR, Enum.ContentType.CONSTANT, Enum.ContentType.STRING_VAR, Enum.ContentType.CHAR_VAR, Enum.ContentType.USER_LABEL });
            AddAbstractProperty(_max);

            _value = new ContentSelectorProperty("Value", new List<Enum.ContentType>() { Enum.ContentType.VARIABLE, Enum.ContentType.RECIPE_VAR, Enum.ContentType.ARRAY_VAR, Enum.ContentType.STRING_VAR, Enum.ContentType.CHAR_VAR, Enum.ContentType.USER_LABEL });
            AddAbstractProperty(_value);

            _unit = new ContentSelectorProperty("Unit", new List<Enum.ContentType>() { Enum.ContentType.TEXT, Enum.ContentType.LOCALIZED_TEXT, Enum.ContentType.STRING_VAR, Enum.ContentType.CHAR_VAR, Enum.ContentType.USER_LABEL });
            AddAbstractProperty(_unit);

            _edit = new BoolProperty("Edit", false);
            AddAbstractProperty(_edit);
        }

        /// <summary>
        /// Builds each property from the matching property of the source and registers them in the
        /// same order as the default constructor; GetCopy relies on this.
        /// </summary>
        public ValueGraphViewModel(ValueGraphViewModel valueGraph)
        {
            _graph = new ComboBoxProperty(valueGraph._graph);
            AddAbstractProperty(_graph);

            _min = new ContentSelectorProperty(valueGraph._min);
            AddAbstractProperty(_min);

            _max = new ContentSelectorProperty(valueGraph._max);
            AddAbstractProperty(_max);

            _value = new ContentSelectorProperty(valueGraph._value);
            AddAbstractProperty(_value);

            _unit = new ContentSelectorProperty(valueGraph._unit);
            AddAbstractProperty(_unit);

            _edit = new BoolProperty(valueGraph._edit);
            AddAbstractProperty(_edit);
        }
        #endregion

        #region Accessors
        public Enum.Graph Graph
        {
            get
            {
                // The stored object is cast back, so the Graph property must hold an Enum.Graph
                // value or the cast throws.
                return (Enum.Graph)_graph.Value;
            }
            set
            {
                _graph.Value = value;
            }
        }
        public DisplayDataObjectViewModel Min
        {
            get
            {
                return _min.DataObject;
            }
            set
            {
                // Because GetCopy is called on the argument, assigning null raises
                // NullReferenceException; the same holds for Max, Value and Unit.
                _min.DataObject = value.GetCopy();
            }
        }
        public DisplayDataObjectViewModel Max
        {
            get
            {
                return _max.DataObject;
            }
            set
            {
                _max.DataObject = value.GetCopy();
            }
        }
        public DisplayDataObjectViewModel Value
        {
            get
            {
                return _value.DataObject;
            }
            set
            {
                _value.DataObject =value.GetCopy();
            }
        }
        public DisplayDataObjectViewModel Unit
        {
            get
            {
                return _unit.DataObject;
            }
            set
            {
                _unit.DataObject = value.GetCopy();
            }
        }

        public bool Edit
        {
            get
            {
                return _edit.Value;
            }
            set
            {
                _edit.Value = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Does nothing when the argument is not a ValueGraphViewModel; null content on the source
        /// is passed on as null.
        /// </summary>
        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            var varLink = value as ValueGraphViewModel;
            if (varLink != null)
            {
                // Copies into the existing content objects where the content type is the same and
                // takes a copy of the source's content otherwise; Graph is not copied by this method.
                this._value.SetDataObject(varLink.Value == null ? null : varLink.Value.GetCopy());
                this._min.SetDataObject(varLink.Min == null ? null : varLink.Min.GetCopy());
                this._max.SetDataObject(varLink.Max == null ? null : varLink.Max.GetCopy());
                this._unit.SetDataObject(varLink.Unit == null ? null : varLink.Unit.GetCopy());
                this.Edit = varLink.Edit;
            }
        }
        
        #endregion

        #region Internals

        /// <summary>
        /// Keeps the registered properties except those named Top, Width, Left or Height and the
        /// graph-kind property itself, which is matched by reference rather than by name.
        /// </summary>
        internal IEnumerable<JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.AbstractProperty> GraphDefinitionProperties
        {
            get
            {
                return this.Where(p => p.Name!="Top" && p.Name != "Width" && p.Name != "Left" && p.Name != "Height" && p != _graph);
            }
        }


        #endregion
        public override string DisplayedText
        {
            get
            {
                // Example: a BarGraph whose value, unit, min and max texts are "Speed", "rpm", "0"
                // and "100" gives "BarGraph:Speed\nUnit = rpm\nMin = 0\nMax = 100". All four
                // content objects must be non-null.
                return (Graph == Enum.Graph.BarGraph ? "BarGraph" : "VuMeter") + ":" + Value.DisplayedText + "\nUnit = " + Unit.DisplayedText + "\nMin = " + Min.DisplayedText + "\nMax = " + Max.DisplayedText;
            }
        }
        public override Enum.ContentType TypeContent
        {
            get
            {
                return Enum.ContentType.CONTENT_GRAPH;
            }
        }

        /// <summary>
        /// Visibility and selectability are written as true, and editability comes from the edit
        /// flag. Attributes are written in the order VALUE, UNIT, MIN, MAX, and every content
        /// object must be set because SaveToModel is called on each one.
        /// </summary>
        public KP_Object SaveToModel(int id)
        {
            return new KP_Object()
            {
                IsVisible = new BitValue(true),
                IsSelectable = new BitValue(true),
                IsEditable = new BitValue(this._edit.Value),
                Id = id,
                Attributes = 
                {
                    new KP_Attribute(Enum.KP_AttributeTypeEnum.VALUE,_value.DataObject.SaveToModel()),
                    new KP_Attribute(Enum.KP_AttributeTypeEnum.UNIT,_unit.DataObject.SaveToModel()),
                    new KP_Attribute(Enum.KP_AttributeTypeEnum.MIN,_min.DataObject.SaveToModel()),
                    new KP_Attribute(Enum.KP_AttributeTypeEnum.MAX,_max.DataObject.SaveToModel()),
                }
            
            };
        }
        public static ValueGraphViewModel LoadFromModel(KP_Object kpObject)
        {
            // Starts from the default constructor, so a null kpObject, or any attribute it lacks,
            // leaves the default content and an edit flag of false.
            var result = new ValueGraphViewModel();
            if (kpObject != null)
            {
                // If IsEditable is not a BitValue, the edit flag stays false.
                var prop3 = kpObject.IsEditable as BitValue;
                if (prop3 != null)
                {
                    // This sets the value on the registered "Edit" property held in _edit.
                    result._edit.Value = prop3.Value;
                }

                var atts = kpObject.Attributes;
                foreach (var att in atts)
                {
                    // Attribute types other than the four listed are skipped. Attributes are
                    // handled in list order, so a repeated type is loaded into the same selector
                    // again. A data object that is not a KP_DataObject makes the cast throw
                    // InvalidCastException.
                    switch (att.Type)
                    {
                        case Enum.KP_AttributeTypeEnum.VALUE: result._value.LoadFromModel((KP_DataObject)att.DataObject); break;
                        case Enum.KP_AttributeTypeEnum.UNIT: result._unit.LoadFromModel((KP_DataObject)att.DataObject); break;
                        case Enum.KP_AttributeTypeEnum.MIN: result._min.LoadFromModel((KP_DataObject)att.DataObject); break;
                        case Enum.KP_AttributeTypeEnum.MAX: result._max.LoadFromModel((KP_DataObject)att.DataObject); break;


                    }
                }
                //do not need here the Id of the kpobject as it will be resetted by displaygraphics..
            }


            return result;
        }

        /// <summary>
        /// Returns null because this element is saved through SaveToModel(int) as a KP_Object, not
        /// as a single data object.
        /// </summary>
        public override IDataObject SaveToModel()
        {
            return null;
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            // Any call throws; instances are rebuilt with the static LoadFromModel(KP_Object)
            // instead.
            throw new NotSupportedException();
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            // Goes through the copy constructor, which the public content setters also use through
            // GetCopy when this object is assigned to them.
            return new ValueGraphViewModel(this);
        }
    }
}
