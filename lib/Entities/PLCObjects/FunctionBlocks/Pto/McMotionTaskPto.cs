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
    /// Plays the steps of a motion task table on a pulse output axis.
    /// </summary>
    [Serializable]
    public class McMotionTaskPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<PtoMotionTaskTable> _table;
        private FbParameterElementBase<int> _startStep;
        private FbParameterElementBase<int> _endStep;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McMotionTaskPto()
        {
            AddInput("Execute");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Active");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _table = AddParameter<PtoMotionTaskTable>("Table", "Table", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.PtoMotionTaskTable.Table0);
            _startStep = AddParameter<int>("StartStep", "StartStep", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _endStep = AddParameter<int>("EndStep", "EndStep", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.McMotionTaskPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_MOTIONTASK_PTO"; }
        }

        /// <summary>
        /// Gets or sets the table parameter.
        /// </summary>
        public FbParameterElementBase<PtoMotionTaskTable> Table
        {
            get { return _table; }
            set { SetParameter(_table, value); }
        }

        /// <summary>
        /// Gets or sets the start step parameter.
        /// </summary>
        public FbParameterElementBase<int> StartStep
        {
            get { return _startStep; }
            set { SetParameter(_startStep, value); }
        }

        /// <summary>
        /// Gets or sets the end step parameter.
        /// </summary>
        public FbParameterElementBase<int> EndStep
        {
            get { return _endStep; }
            set { SetParameter(_endStep, value); }
        }

        #endregion
    }
}
