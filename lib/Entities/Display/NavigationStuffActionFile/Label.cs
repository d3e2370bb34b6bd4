using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A label: a text of the terminal's library or a user label, reached by name.
    /// </summary>
    [Serializable]
    public class Label : KP_DataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.LabelText; }
        }

        /// <summary>
        /// Gets or sets the name, prefixed by the kind of label.
        /// </summary>
        public string Name { get; set; }
    }
}
