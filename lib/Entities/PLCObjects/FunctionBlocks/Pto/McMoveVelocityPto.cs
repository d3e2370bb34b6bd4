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
    /// Moves a pulse output axis at a velocity until stopped.
    /// </summary>
    [Serializable]
    public class McMoveVelocityPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _velocity;
        private FbParameterElementBase<int> _acceleration;
        private FbParameterElementBase<int> _deceleration;
        private FbParameterElementBase<int> _jerkRatio;
        private FbParameterElementBase<Direction> _direction;
        private FbParameterElementBase<BufferMode> _bufferMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McMoveVelocityPto()
        {
            AddInput("Execute");
            AddInput("ContinuousUpdate");
            AddOutput("InVelocity");
            AddOutput("Busy");
            AddOutput("Active");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _velocity = AddParameter<int>("Velocity", "Velocity", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _acceleration = AddParameter<int>("Acceleration", "Acceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _deceleration = AddParameter<int>("Deceleration", "Deceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _jerkRatio = AddParameter<int>("JerkRatio", "JerkRatio", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _direction = AddParameter<Direction>("Direction", "Direction", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.Direction.Positive);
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
            get { return ProgramElementTypes.Fb_McMoveVelocityPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_MOVEVEL_PTO"; }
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
        /// Gets or sets the direction parameter.
        /// </summary>
        public FbParameterElementBase<Direction> Direction
        {
            get { return _direction; }
            set { SetParameter(_direction, value); }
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
