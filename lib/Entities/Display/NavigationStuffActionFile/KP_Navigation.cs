using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// Opening of a page, by name, with the parameters handed to it and its effect on the history.
    /// </summary>
    [Serializable]
    public class KP_Navigation : IAction
    {
        private List<IDataObject> _parameters = new List<IDataObject>();

        /// <summary>
        /// Gets the kind of data object (an action, like a function call).
        /// </summary>
        [XmlIgnore]
        public DataObjectType Type
        {
            get { return DataObjectType.Function; }
        }

        /// <summary>
        /// Gets or sets the name of the page opened.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets how the page history changes.
        /// </summary>
        public NavigationHistoryType History { get; set; }

        /// <summary>
        /// Gets the parameters handed to the page.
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
