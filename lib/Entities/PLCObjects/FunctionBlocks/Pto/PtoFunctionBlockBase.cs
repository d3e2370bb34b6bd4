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
    /// Base of the motion function blocks of a pulse output axis (PLCopen blocks on a PTO).
    /// </summary>
    [Serializable]
    public abstract class PtoFunctionBlockBase : FunctionBlockBase, IPtoFunctionBlock
    {
        #region Fields

        private FbParameterElementBase<PtoAxis> _axis;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        protected PtoFunctionBlockBase()
        {
            _axis = AddParameter<PtoAxis>("Axis", "Axis", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto.PtoAxis.Pto0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the axis parameter.
        /// </summary>
        public FbParameterElementBase<PtoAxis> Axis
        {
            get { return _axis; }
            set { SetParameter(_axis, value); }
        }

        #endregion
    }
}
