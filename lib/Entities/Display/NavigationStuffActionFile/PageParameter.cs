using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A parameter handed to the page when it is opened.
    /// </summary>
    [Serializable]
    public class PageParameter : KP_DataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.PageParameter; }
        }

        /// <summary>
        /// Gets or sets the index of the parameter, from 0.
        /// </summary>
        public int Index { get; set; }
    }
}
