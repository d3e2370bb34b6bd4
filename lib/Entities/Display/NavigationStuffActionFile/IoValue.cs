using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A PLC input or output.
    /// </summary>
    [Serializable]
    public class IoValue : KP_DataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.IOVariable; }
        }

        /// <summary>
        /// Gets or sets the kind of input or output.
        /// </summary>
        public IOType TypeIO { get; set; }

        /// <summary>
        /// Gets or sets the module index.
        /// </summary>
        public int Module { get; set; }

        /// <summary>
        /// Gets or sets the channel index.
        /// </summary>
        public int Channel { get; set; }

        /// <summary>
        /// Gets or sets whether the value is shown in hexadecimal.
        /// </summary>
        public bool HexFlag { get; set; }

        /// <summary>
        /// Gives the address of the input or output, e.g. "%I0.3" or "%QW1.0".
        /// </summary>
        public override string ToString()
        {
            string prefix;
            switch (TypeIO)
            {
                case IOType.InputDiscrete: prefix = "%I"; break;
                case IOType.InputAnalog: prefix = "%IW"; break;
                case IOType.InputStatus: prefix = "%IWS"; break;
                case IOType.OutputDiscrete: prefix = "%Q"; break;
                case IOType.OutputAnalog: prefix = "%QW"; break;
                case IOType.OutputStatus: prefix = "%QWS"; break;
                default: prefix = string.Empty; break;
            }
            return prefix + Module + "." + Channel;
        }
    }
}
