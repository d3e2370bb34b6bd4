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
    /// Base of the function blocks that control a drive axis.
    /// </summary>
    [Serializable]
    public abstract class DriveFunctionBlockBase : FunctionBlockBase, IDriveFunctionBlock
    {
        #region Fields

        private FbParameterElementBase<DriveAxis> _axis;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        protected DriveFunctionBlockBase()
        {
            _axis = AddParameter<DriveAxis>("Axis", "Axis", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive.DriveAxis.None);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the axis parameter.
        /// </summary>
        public FbParameterElementBase<DriveAxis> Axis
        {
            get { return _axis; }
            set { SetParameter(_axis, value); }
        }

        #endregion
    }
}
