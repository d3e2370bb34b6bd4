using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// Base of the data objects of the navigation model; lists every kind for the serializer.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(BitValue))]
    [XmlInclude(typeof(WordValue))]
    [XmlInclude(typeof(Text))]
    [XmlInclude(typeof(Label))]
    [XmlInclude(typeof(Image))]
    [XmlInclude(typeof(MemoryValue))]
    [XmlInclude(typeof(IoValue))]
    [XmlInclude(typeof(TemporaryVariable))]
    [XmlInclude(typeof(TemporaryStrVariable))]
    [XmlInclude(typeof(PageParameter))]
    [XmlInclude(typeof(DateSystem))]
    [XmlInclude(typeof(NullValue))]
    [XmlInclude(typeof(KP_Function))]
    [XmlInclude(typeof(AllocatedDataObject))]
    public abstract class KP_DataObject : IDataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        [XmlIgnore]
        public abstract DataObjectType Type { get; }
    }
}
