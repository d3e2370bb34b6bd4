using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// What happens on an event: a navigation or a function call.
    /// </summary>
    [Serializable]
    public class KP_Action
    {
        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        public EventType Event { get; set; }

        /// <summary>
        /// Gets or sets the action run.
        /// </summary>
        [XmlIgnore]
        public IAction DoAction { get; set; }

        /// <summary>
        /// Gets or sets the action as written in the project file.
        /// </summary>
        [XmlElement("Navigation", typeof(KP_Navigation))]
        [XmlElement("Function", typeof(KP_Function))]
        public object SerializedAction
        {
            get { return DoAction; }
            set { DoAction = value as IAction; }
        }
    }
}
