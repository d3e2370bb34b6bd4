/*
 * Empty abstract base type with no state or behavior, created only through derived classes.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    public abstract class FunctionBlockInputSubBranch
    {
        #region Constructor

        /// <summary>
        /// Protected, so only subclasses can call it.
        /// </summary>
        protected FunctionBlockInputSubBranch()
        {
        }

        #endregion
    }
}
