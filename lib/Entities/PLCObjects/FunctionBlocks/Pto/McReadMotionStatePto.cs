using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Reads the motion state of a pulse output axis.
    /// </summary>
    [Serializable]
    public class McReadMotionStatePto : PtoFunctionBlockBase
    {
        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McReadMotionStatePto()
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
            get { return ProgramElementTypes.Fb_McReadMotionStatePto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_READMOTIONSTATE_PTO"; }
        }

        #endregion
    }
}
