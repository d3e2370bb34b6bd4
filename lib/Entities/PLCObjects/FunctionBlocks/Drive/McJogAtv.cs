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
    /// Jogs a drive axis.
    /// </summary>
    [Serializable]
    public class McJogAtv : DriveFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<short> _vel;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McJogAtv()
        {
            AddInput("Forward");
            AddInput("Backward");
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
            get { return ProgramElementTypes.McJogAtvFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_JOG_ATV"; }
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
