using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A constant bit.
    /// </summary>
    [Serializable]
    public class BitValue : KP_DataObject
    {
        /// <summary>
        /// Creates a false bit.
        /// </summary>
        public BitValue()
        {
        }

        /// <summary>
        /// Creates a bit with its value.
        /// </summary>
        public BitValue(bool value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.BitValue; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public bool Value { get; set; }
    }
}
