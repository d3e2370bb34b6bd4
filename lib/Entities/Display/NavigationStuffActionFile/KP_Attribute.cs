using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// One value of a display object, with its role (value shown, key, unit...).
    /// </summary>
    [Serializable]
    public class KP_Attribute
    {
        /// <summary>
        /// Creates an empty attribute (used by the serializer).
        /// </summary>
        public KP_Attribute()
        {
        }

        /// <summary>
        /// Creates an attribute.
        /// </summary>
        public KP_Attribute(KP_AttributeTypeEnum type, IDataObject dataObject)
        {
            Type = type;
            DataObject = dataObject;
        }

        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        public KP_AttributeTypeEnum Type { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [XmlIgnore]
        public IDataObject DataObject { get; set; }

        /// <summary>
        /// Gets or sets the value as written in the project file.
        /// </summary>
        [XmlElement("DataObject")]
        public KP_DataObject SerializedDataObject
        {
            get { return DataObject as KP_DataObject; }
            set { DataObject = value; }
        }
    }
}
