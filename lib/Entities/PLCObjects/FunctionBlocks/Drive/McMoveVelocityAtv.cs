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
    /// Moves a drive axis at a velocity.
    /// </summary>
    [Serializable]
    public class McMoveVelocityAtv : DriveFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<short> _vel;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McMoveVelocityAtv()
        {
            AddInput("Execute");
            AddInput("ContinuousUpdate");
            AddOutput("InVel");
            AddOutput("Busy");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _vel = AddParameter<short>("Vel", "Vel", TypeClass.Int, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.McMoveVelAtvFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_MOVEVEL_ATV"; }
        }

        /// <summary>
        /// Gets or sets the vel parameter.
        /// </summary>
        public FbParameterElementBase<short> Vel
        {
            get { return _vel; }
            set { SetParameter(_vel, value); }
        }

        #endregion
    }
}
