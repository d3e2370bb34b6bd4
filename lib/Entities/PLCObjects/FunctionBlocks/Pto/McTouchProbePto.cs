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
    /// Records the position of a pulse output axis on a probe event.
    /// </summary>
    [Serializable]
    public class McTouchProbePto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<int> _firstPosition;
        private FbParameterElementBase<int> _lastPosition;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McTouchProbePto()
        {
            AddInput("Execute");
            AddInput("WindowOnly");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("CommandAborted");
            AddOutput("Error");
            _firstPosition = AddParameter<int>("FirstPosition", "FirstPosition", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _lastPosition = AddParameter<int>("LastPosition", "LastPosition", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McTouchProbePto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_TOUCHPROBE_PTO"; }
        }

        /// <summary>
        /// Gets or sets the first position parameter.
        /// </summary>
        public FbParameterElementBase<int> FirstPosition
        {
            get { return _firstPosition; }
            set { SetParameter(_firstPosition, value); }
        }

        /// <summary>
        /// Gets or sets the last position parameter.
        /// </summary>
        public FbParameterElementBase<int> LastPosition
        {
            get { return _lastPosition; }
            set { SetParameter(_lastPosition, value); }
        }

        #endregion
    }
}
