using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Shift bit register function block (%SBR).
    /// </summary>
    [Serializable]
    public class ShiftBitRegister : OtherFunctionBlockBase
    {
        #region Constructors

        /// <summary>
        /// Creates the block of index 0.
        /// </summary>
        public ShiftBitRegister()
        {
            Address = "%SBR0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Names of the input pins of the block type.
        /// </summary>
        public static readonly IList<string> ShiftBitRegisterInputs = Names("R", "CU", "CD");

        /// <summary>
        /// Names of the output pins of the block type.
        /// </summary>
        public static readonly IList<string> ShiftBitRegisterOutputs = Names();

        /// <summary>
        /// Names of the word extensions of the block type.
        /// </summary>
        public static readonly IList<string> ShiftBitRegisterExtensionsWord = Names();

        /// <summary>
        /// Names of the double word extensions of the block type.
        /// </summary>
        public static readonly IList<string> ShiftBitRegisterExtensionsDoubleWord = Names();

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.ShiftBitRegister; }
        }

        /// <summary>
        /// Gets or sets the index; the address follows it.
        /// </summary>
        public override int Index
        {
            get { return base.Index; }
            set
            {
                base.Index = value;
                Address = "%SBR" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the names of the input pins.
        /// </summary>
        protected override IList<string> InputNames
        {
            get { return ShiftBitRegisterInputs; }
        }

        /// <summary>
        /// Gets the names of the output pins.
        /// </summary>
        protected override IList<string> OutputNames
        {
            get { return ShiftBitRegisterOutputs; }
        }

        /// <summary>
        /// Gets the names of the extensions.
        /// </summary>
        protected override IList<string> ExtensionNames
        {
            get { return ShiftBitRegisterExtensionsWord.Concat(ShiftBitRegisterExtensionsDoubleWord).ToList(); }
        }

        #endregion
    }
}
