using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive
{
    /// <summary>
    /// Reads the status of a drive axis.
    /// </summary>
    [Serializable]
    public class McReadStatusAtv : DriveFunctionBlockBase
    {
        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McReadStatusAtv()
        {
            AddInput("Enable");
            AddOutput("Valid");
            AddOutput("Busy");
            AddOutput("Error");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.McReadStatusAtvFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_READSTATUS_ATV"; }
        }

        #endregion
    }
}
