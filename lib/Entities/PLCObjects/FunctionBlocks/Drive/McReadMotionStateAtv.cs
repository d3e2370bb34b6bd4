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
    /// Reads the motion state of a drive axis.
    /// </summary>
    [Serializable]
    public class McReadMotionStateAtv : DriveFunctionBlockBase
    {
        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McReadMotionStateAtv()
        {
            AddInput("Enable");
            AddOutput("Valid");
            AddOutput("Busy");
            AddOutput("Error");
            AddOutput("ConstantVelocity");
            AddOutput("Accelerating");
            AddOutput("Decelerating");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.McReadMotionStateAtvFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_READMOTIONSTATE_ATV"; }
        }

        #endregion
    }
}
