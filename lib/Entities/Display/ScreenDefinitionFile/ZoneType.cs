using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// The kind of a zone (a combination of AttributeTypeEnum flags).
    /// </summary>
    [Serializable]
    public class ZoneType
    {
        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        public AttributeTypeEnum TypeAttribute { get; set; }
    }
}
