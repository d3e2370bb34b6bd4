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
    /// Writes a parameter of a pulse output axis.
    /// </summary>
    [Serializable]
    public class McWriteParameterPto : PtoFunctionBlockBase
    {
        #region Fields

        private FbParameterElementBase<PtoParameter> _parameterNumber;
        private FbParameterElementBase<int> _parameterValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public McWriteParameterPto()
        {
            AddInput("Execute");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Error");
            _parameterNumber = AddParameter<PtoParameter>("ParameterNumber", "ParameterNumber", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.PtoParameter.CommandedPosition);
            _parameterValue = AddParameter<int>("ParameterValue", "ParameterValue", TypeClass.Dword, AccessRight.ReadWrite, 0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.Fb_McWriteParameterPto; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "MC_WRITEPAR_PTO"; }
        }

        /// <summary>
        /// Gets or sets the parameter number parameter.
        /// </summary>
        public FbParameterElementBase<PtoParameter> ParameterNumber
        {
            get { return _parameterNumber; }
            set { SetParameter(_parameterNumber, value); }
        }

        /// <summary>
        /// Gets or sets the parameter value parameter.
        /// </summary>
        public FbParameterElementBase<int> ParameterValue
        {
            get { return _parameterValue; }
            set { SetParameter(_parameterValue, value); }
        }

        #endregion
    }
}
