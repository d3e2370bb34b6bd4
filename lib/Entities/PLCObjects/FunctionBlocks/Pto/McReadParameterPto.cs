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
    /// Reads a parameter of a pulse output axis.
    /// </summary>
    [Serializable]
    public class McReadParameterPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<PtoParameter> _parameterNumber;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McReadParameterPto()
        {
            AddInput("Enable");
            AddOutput("Valid");
            AddOutput("Busy");
            AddOutput("Error");
            _parameterNumber = AddParameter<PtoParameter>("ParameterNumber", "ParameterNumber", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.PtoParameter.CommandedPosition);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McReadParameterPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_READPAR_PTO"; }
        }

        /// <summary>
        /// Gets or sets the parameter number parameter.
        /// </summary>
        public FbParameterElementBase<PtoParameter> ParameterNumber
        {
            get { return _parameterNumber; }
            set { SetParameter(_parameterNumber, value); }
        }

        #endregion
    }
}
