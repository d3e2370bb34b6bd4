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
    /// Resets the errors of a pulse output axis.
    /// </summary>
    [Serializable]
    public class McResetPto : PtoFunctionBlockBase
    {
        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McResetPto()
        {
            AddInput("Execute");
            AddOutput("Done");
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
            get { return ProgramElementTypes.Fb_McResetPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_RESET_PTO"; }
        }

        #endregion
    }
}
