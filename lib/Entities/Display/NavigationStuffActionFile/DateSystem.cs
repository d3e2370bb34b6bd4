using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// The date and time of the controller.
    /// </summary>
    [Serializable]
    public class DateSystem : KP_DataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.DateSystem; }
        }

        /// <summary>
        /// Gets or sets the date format (NONE hides the date).
        /// </summary>
        public DateFormat DateFormat { get; set; }

        /// <summary>
        /// Gets or sets the time format (NONE hides the time).
        /// </summary>
        public TimeFormat TimeFormat { get; set; }
    }
}
