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
    /// Sets the position of a pulse output axis.
    /// </summary>
    [Serializable]
    public class McSetPositionPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _position;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McSetPositionPto()
        {
            AddInput("Execute");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Error");
            _position = AddParameter<int>("Position", "Position", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McSetPositionPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_SETPOS_PTO"; }
        }

        /// <summary>
        /// Gets or sets the position parameter.
        /// </summary>
        public FbParameterElementBase<int> Position
        {
            get { return _position; }
            set { SetParameter(_position, value); }
        }

        #endregion
    }
}
