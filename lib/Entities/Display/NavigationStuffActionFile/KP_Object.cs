using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// An object of a zone: its attributes, its actions and whether it is visible, selectable and
    /// editable (each a data object, so it may follow a variable).
    /// </summary>
    [Serializable]
    public class KP_Object
    {
        private List<KP_Attribute> _attributes = new List<KP_Attribute>();
        private List<KP_Action> _actions = new List<KP_Action>();

        /// <summary>
        /// Gets or sets the index of the object in its zone.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        public List<KP_Attribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value ?? new List<KP_Attribute>(); }
        }

        /// <summary>
        /// Gets or sets the actions.
        /// </summary>
        public List<KP_Action> Actions
        {
            get { return _actions; }
            set { _actions = value ?? new List<KP_Action>(); }
        }

        /// <summary>
        /// Gets or sets whether the object is visible.
        /// </summary>
        [XmlIgnore]
        public IDataObject IsVisible { get; set; }

        /// <summary>
        /// Gets or sets whether the object can be selected.
        /// </summary>
        [XmlIgnore]
        public IDataObject IsSelectable { get; set; }

        /// <summary>
        /// Gets or sets whether the object can be edited.
        /// </summary>
        [XmlIgnore]
        public IDataObject IsEditable { get; set; }

        /// <summary>
        /// Gets or sets IsVisible as written in the project file.
        /// </summary>
        [XmlElement("IsVisible")]
        public KP_DataObject SerializedIsVisible
        {
            get { return IsVisible as KP_DataObject; }
            set { IsVisible = value; }
        }

        /// <summary>
        /// Gets or sets IsSelectable as written in the project file.
        /// </summary>
        [XmlElement("IsSelectable")]
        public KP_DataObject SerializedIsSelectable
        {
            get { return IsSelectable as KP_DataObject; }
            set { IsSelectable = value; }
        }

        /// <summary>
        /// Gets or sets IsEditable as written in the project file.
        /// </summary>
        [XmlElement("IsEditable")]
        public KP_DataObject SerializedIsEditable
        {
            get { return IsEditable as KP_DataObject; }
            set { IsEditable = value; }
        }
    }
}
