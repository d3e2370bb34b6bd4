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
    /// Brings a pulse output axis to a controlled halt.
    /// </summary>
    [Serializable]
    public class McHaltPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _deceleration;
        private FbParameterElementBase<int> _jerkRatio;
        private FbParameterElementBase<BufferMode> _bufferMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McHaltPto()
        {
            AddInput("Execute");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Active");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _deceleration = AddParameter<int>("Deceleration", "Deceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _jerkRatio = AddParameter<int>("JerkRatio", "JerkRatio", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _bufferMode = AddParameter<BufferMode>("BufferMode", "BufferMode", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.BufferMode.Aborting);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McHaltPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_HALT_PTO"; }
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

        /// <summary>
        /// Gets or sets the buffer mode parameter.
        /// </summary>
        public FbParameterElementBase<BufferMode> BufferMode
        {
            get { return _bufferMode; }
            set { SetParameter(_bufferMode, value); }
        }

        #endregion
    }
}
