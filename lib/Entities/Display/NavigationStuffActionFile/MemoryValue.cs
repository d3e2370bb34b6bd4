using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A PLC memory variable.
    /// </summary>
    [Serializable]
    public class MemoryValue : KP_DataObject
    {
        /// <summary>
        /// Gets the kind of data object.
        /// </summary>
        public override DataObjectType Type
        {
            get { return DataObjectType.MemoryVariable; }
        }

        /// <summary>
        /// Gets or sets the memory area.
        /// </summary>
        public MemoryType TypeMemory { get; set; }

        /// <summary>
        /// Gets or sets the address in the area.
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// Gets or sets whether the value is shown in hexadecimal.
        /// </summary>
        public bool HexFlag { get; set; }

        /// <summary>
        /// Gets or sets whether one bit of the word is used.
        /// </summary>
        public bool IsBit { get; set; }

        /// <summary>
        /// Gets or sets the index of the bit used.
        /// </summary>
        public ushort BitIndex { get; set; }

        /// <summary>
        /// Gives the address of the variable, e.g. "%MW12", "%M3" or "%MW12:X4" for one bit of a word.
        /// </summary>
        public override string ToString()
        {
            if (IsBit)
            {
                return "%MW" + Address + ":X" + BitIndex;
            }
            switch (TypeMemory)
            {
                case MemoryType.ConstantWord: return "%KW" + Address;
                case MemoryType.MemoryBit: return "%M" + Address;
                case MemoryType.MemoryWord: return "%MW" + Address;
                case MemoryType.System: return "%S" + Address;
                case MemoryType.SystemWord: return "%SW" + Address;
                case MemoryType.MemoryDoubleWord: return "%MD" + Address;
                default: return Address.ToString();
            }
        }
    }
}
