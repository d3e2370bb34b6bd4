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
    /// Moves a pulse output axis by a distance.
    /// </summary>
    [Serializable]
    public class McMoveRelativePto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _distance;
        private FbParameterElementBase<int> _velocity;
        private FbParameterElementBase<int> _acceleration;
        private FbParameterElementBase<int> _deceleration;
        private FbParameterElementBase<int> _jerkRatio;
        private FbParameterElementBase<BufferMode> _bufferMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McMoveRelativePto()
        {
            AddInput("Execute");
            AddInput("ContinuousUpdate");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Active");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _distance = AddParameter<int>("Distance", "Distance", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _velocity = AddParameter<int>("Velocity", "Velocity", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _acceleration = AddParameter<int>("Acceleration", "Acceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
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
            get { return ProgramElementTypes.Fb_McMoveRelativePto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_MOVEREL_PTO"; }
        }

        /// <summary>
        /// Gets or sets the distance parameter.
        /// </summary>
        public FbParameterElementBase<int> Distance
        {
            get { return _distance; }
            set { SetParameter(_distance, value); }
        }

        /// <summary>
        /// Gets or sets the velocity parameter.
        /// </summary>
        public FbParameterElementBase<int> Velocity
        {
            get { return _velocity; }
            set { SetParameter(_velocity, value); }
        }

        /// <summary>
        /// Gets or sets the acceleration parameter.
        /// </summary>
        public FbParameterElementBase<int> Acceleration
        {
            get { return _acceleration; }
            set { SetParameter(_acceleration, value); }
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
