using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// An image of the terminal's library.
    /// </summary>
    [Serializable]
    public class Image : KP_DataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.Image; }
        }

        /// <summary>
        /// Gets or sets the image name.
        /// </summary>
        public string Name { get; set; }
    }
}
