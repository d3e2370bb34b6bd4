using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A call of a terminal function with its parameters; as a data object it stands for the
    /// function's result.
    /// </summary>
    [Serializable]
    public class KP_Function : KP_DataObject, IAction
    {
        private List<IDataObject> _parameters = new List<IDataObject>();

        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.Function; }
        }

        /// <summary>
        /// Gets or sets the function called.
        /// </summary>
        public FunctionType FunctionId { get; set; }

        /// <summary>
        /// Gets the parameters, in order.
        /// </summary>
        [XmlIgnore]
        public List<IDataObject> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Gets or sets the parameters as written in the project file.
        /// </summary>
        [XmlArray("Parameters")]
        public KP_DataObject[] SerializedParameters
        {
            get { return _parameters.OfType<KP_DataObject>().ToArray(); }
            set { _parameters = value == null ? new List<IDataObject>() : value.Cast<IDataObject>().ToList(); }
        }
    }
}
