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
    /// Homes a pulse output axis.
    /// </summary>
    [Serializable]
    public class McHomePto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<HomeMode> _mode;
        private FbParameterElementBase<int> _position;
        private FbParameterElementBase<Direction> _direction;
        private FbParameterElementBase<int> _highVelocity;
        private FbParameterElementBase<int> _lowVelocity;
        private FbParameterElementBase<int> _acceleration;
        private FbParameterElementBase<int> _deceleration;
        private FbParameterElementBase<int> _jerkRatio;
        private FbParameterElementBase<int> _offset;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McHomePto()
        {
            AddInput("Execute");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Active");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _mode = AddParameter<HomeMode>("Mode", "Mode", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.HomeMode.PositionSetting);
            _position = AddParameter<int>("Position", "Position", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _direction = AddParameter<Direction>("Direction", "Direction", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.Direction.Positive);
            _highVelocity = AddParameter<int>("HighVelocity", "HighVelocity", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _lowVelocity = AddParameter<int>("LowVelocity", "LowVelocity", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _acceleration = AddParameter<int>("Acceleration", "Acceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _deceleration = AddParameter<int>("Deceleration", "Deceleration", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _jerkRatio = AddParameter<int>("JerkRatio", "JerkRatio", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _offset = AddParameter<int>("Offset", "Offset", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McHomePto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_HOME_PTO"; }
        }

        /// <summary>
        /// Gets or sets the mode parameter.
        /// </summary>
        public FbParameterElementBase<HomeMode> Mode
        {
            get { return _mode; }
            set { SetParameter(_mode, value); }
        }

        /// <summary>
        /// Gets or sets the position parameter.
        /// </summary>
        public FbParameterElementBase<int> Position
        {
            get { return _position; }
            set { SetParameter(_position, value); }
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
        /// Gets or sets the high velocity parameter.
        /// </summary>
        public FbParameterElementBase<int> HighVelocity
        {
            get { return _highVelocity; }
            set { SetParameter(_highVelocity, value); }
        }

        /// <summary>
        /// Gets or sets the low velocity parameter.
        /// </summary>
        public FbParameterElementBase<int> LowVelocity
        {
            get { return _lowVelocity; }
            set { SetParameter(_lowVelocity, value); }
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
        /// Gets or sets the offset parameter.
        /// </summary>
        public FbParameterElementBase<int> Offset
        {
            get { return _offset; }
            set { SetParameter(_offset, value); }
        }

        #endregion
    }
}
