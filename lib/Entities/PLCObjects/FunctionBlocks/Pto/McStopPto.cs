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
    /// Stops a pulse output axis and keeps it stopped while executing.
    /// </summary>
    [Serializable]
    public class McStopPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _deceleration;
        private FbParameterElementBase<int> _jerkRatio;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McStopPto()
        {
            AddInput("Execute");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _deceleration = AddParameter<int>("Deceleration", "Deceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _jerkRatio = AddParameter<int>("JerkRatio", "JerkRatio", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McStopPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_STOP_PTO"; }
        }

        /// <summary>
        /// Gets or sets the deceleration parameter.
        /// </summary>
        public FbParameterElementBase<int> Deceleration
        {
            get { return _deceleration; }
            set { SetParameter(_deceleration, value); }
        }

        /// <summary>
        /// Gets or sets the jerk ratio parameter.
        /// </summary>
        public FbParameterElementBase<int> JerkRatio
        {
            get { return _jerkRatio; }
            set { SetParameter(_jerkRatio, value); }
        }

        #endregion
    }
}
