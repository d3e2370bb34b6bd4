using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    /// <summary>
    /// Base of the communication block editors (READ_VAR, WRITE_READ_VAR, SEND_RECV_MSG). The
    /// subclasses keep their own editing fields; this base hands them a detached copy of the block
    /// to write those fields into for validation.
    /// </summary>
    public abstract class FbComViewModelBase : FbConfigurationViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Creates the editor of the given communication block.
        /// </summary>
        protected FbComViewModelBase(IFunctionBlock functionBlock)
            : base(functionBlock)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a clone of the associated block; the saved block stays untouched.
        /// </summary>
        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            return (IFunctionBlock)((FunctionBlockBase)AssociatedFunctionBlock).Clone();
        }

        #endregion
    }
}
