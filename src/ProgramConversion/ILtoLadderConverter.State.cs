/*
 * Holds the converter's per-instance working state: a list of stack helpers, a temporary list of
 * ladder entities and a list of debug messages, each created empty with the instance, plus a
 * static test for instruction strings that begin with "BLK".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;



using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;



using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;



namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public partial class ILtoLadderConverter
    {
        #region Attributes

        #region ILtoLadderConverter
        /// <summary>
        /// Readonly fixes only the list reference, so its contents can still change but the list
        /// itself is never replaced.
        /// </summary>
        private readonly List<StackHelper> _stackInstructions = new List<StackHelper>();

        /// <summary>
        /// Not readonly, so unlike the stack list this field can be reassigned to another list.
        /// </summary>
        private List<LadderEntity> _tmpResult = new List<LadderEntity>();

        private List<DebugMessageViewModelBase> _errors = new List<DebugMessageViewModelBase>();
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ILtoLadderConverter()
        {
        }

        #endregion

        #region Methods

        #region Private methods

        /// <summary>
        /// Check if the instruction is a block.
        /// </summary>
        /// <param name="ins">Instruction string.</param>
        private static bool IsTheInstructionBlock(string ins)
        {
            // The match is case-sensitive, so "BLK 1" returns true but "blk 1" returns false; a
            // null string throws instead of returning false.
            return ins.StartsWith("BLK");
        }

        #endregion

        #endregion
    }
}
